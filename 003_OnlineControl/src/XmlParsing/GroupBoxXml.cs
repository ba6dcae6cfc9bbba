/*
 * Reads a group box's name, caption and orientation attributes and collects a CheckBoxXml for
 * every checkBoxParam element beneath it, in document order.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace OnlineControl.XmlParsing
{
    public class GroupBoxXml : IXmlObj
    {

        public string Name { get; private set; }
        public string Caption { get; private set; }
        public string Orientation { get; private set; }

        public List<CheckBoxXml> CheckBoxes { get; private set; }
        public GroupBoxXml(string xml) : this(XElement.Parse(xml))
        {
        }

        public GroupBoxXml(XElement xml)
        {
            CheckBoxes = new List<CheckBoxXml>();
            Parse(xml);
        }

        public XElement GetXml()
        {
            throw new System.NotImplementedException();
        }

        public void Parse(XElement xml)
        {
            // All three attributes are required; a missing one throws NullReferenceException
            // before any checkbox is read.
            Name = xml.Attribute(Syntax.name).Value;
            Caption = xml.Attribute(Syntax.caption).Value;
            Orientation = xml.Attribute(Syntax.orientation).Value;

            //checkbox
            foreach (var item in xml.Descendants(Syntax.checkBoxParam))
            {
                // Each checkBoxParam needs a command child, or this constructor throws and the
                // whole group box fails to parse.
                var checkBox = new CheckBoxXml(item);
                CheckBoxes.Add(checkBox);
            }
        }
    }
}
