/*
 * Builds a control description from its element: name, caption, position and size, type, the
 * optional saveMeasure and timer attributes, its commands, and any group boxes, track bars and
 * button inside it. Group boxes and track bars are searched through all descendants, so ones
 * nested at any depth land in the same flat lists, in document order. The lists are created in the
 * constructor before Parse runs, so Parse only appends to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace OnlineControl.XmlParsing
{
    public class ControlXml : IXmlObj
    {
        public string Caption { get; private set; }
        public string Name { get; private set; }
        public int X { get; private set; }
        public int Y { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public string Type { get; private set; }
        public string SaveMeasure { get; private set; }
        public bool Timer { get; private set; }
        public string GetCommand { get; private set; }
        public string SetCommand { get; private set; }
        

        public ButtonXml Button{ get; private set; }
        public List<TrackBarXml> TrackBars { get; private set; }
        public List<GroupBoxXml> GroupBoxes { get; private set;}
        public ControlXml(string xml) : this (XElement.Parse(xml))
        {
        }
        public ControlXml(XElement xml)
        {
            TrackBars = new List<TrackBarXml>();
            GroupBoxes = new List<GroupBoxXml>();
            Parse(xml);
        }

        public XElement GetXml()
        {
            throw new System.NotImplementedException();
        }

        public void Parse(XElement xml)
        {
            Name = xml.Attribute("name").Value;
            Caption = xml.Attribute("caption").Value;
            // Convert.ToInt32 throws FormatException on non-integer text such as "10.5"; a missing
            // attribute throws NullReferenceException on .Value first.
            Width = Convert.ToInt32(xml.Attribute(Syntax.width).Value);
            Height = Convert.ToInt32(xml.Attribute(Syntax.height).Value);
            X = Convert.ToInt32(xml.Attribute(Syntax.x).Value);
            Y = Convert.ToInt32(xml.Attribute(Syntax.y).Value);
            Type = xml.Attribute(Syntax.type).Value;
            SaveMeasure = (xml.Attribute(Syntax.saveMeasure)==null)? string.Empty : xml.Attribute(Syntax.saveMeasure).Value;
            // True whenever the attribute is present, even when written as timer="false".
            Timer = xml.Attribute(Syntax.timer) != null;

            // With two command children the first is the get command and the second the set
            // command; with one, only GetCommand is set; with none, both stay empty instead of
            // throwing.
            SetCommand = (xml.Elements("command").Count() > 1) ? xml.GetCommand(true) : string.Empty;
            GetCommand = (xml.Elements("command").Count() > 0) ? xml.GetCommand() : string.Empty;

            //groupBoxes
            foreach (var item in xml.Descendants(Syntax.groupBox))
            {
                var groupBox = new GroupBoxXml(item);
                GroupBoxes.Add(groupBox);
            }
            
            foreach (var item in xml.Descendants(Syntax.trackBarParam))
            {
                var trackBar = new TrackBarXml(item);
                TrackBars.Add(trackBar);
            }

            //Button
            if(xml.Element(Syntax.button) != null)
            {
                // Only the first button child is read; Button stays null when there is none.
                Button = new ButtonXml(xml.Element(Syntax.button));
            }
        }
    }
}
