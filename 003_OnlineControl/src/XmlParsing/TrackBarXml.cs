/*
 * Builds a track bar description from an XML element, reading name, caption, integer range, data
 * type, an optional control and get/set command strings. Both constructors parse at once, so every
 * property is set when construction ends.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace OnlineControl.XmlParsing
{
    public class TrackBarXml : IXmlObj
    {
        public string Name { get; private set; }
        public string Caption { get; private set; }
        public int Min { get; private set; }
        public int Max { get; private set; }
        public int DataType { get; private set; }
        public string Control { get; private set; }

        public string GetCommand { get; private set; }
        public string SetCommand { get; private set; }

        /// <summary>
        /// A string is first parsed into an element, so malformed XML throws before any property is
        /// set.
        /// </summary>
        public TrackBarXml(string xml) : this(XElement.Parse(xml)) { }

        public TrackBarXml(XElement xml)
        {
            Parse(xml);
        }

        public XElement GetXml()
        {
            throw new NotImplementedException();
        }

        public void Parse(XElement xml)
        {
            // A missing name, caption, min, max or dataType attribute makes Value throw, and
            // non-integer min, max or dataType text makes Convert.ToInt32 throw.
            Name = xml.Attribute("name").Value;
            Caption = xml.Attribute("caption").Value;
            Min = Convert.ToInt32(xml.Attribute("min").Value);
            // Min and Max are stored as read, with no check that Min is at most Max.
            Max = Convert.ToInt32(xml.Attribute("max").Value);

            // The first command element is the get command and the second the set command; with
            // none, both stay empty.
            GetCommand = xml.Elements("command").Count() > 0 ? xml.GetCommand(false) : string.Empty;
            SetCommand = xml.Elements("command").Count() > 1 ? xml.GetCommand(true) : string.Empty;

            DataType = Convert.ToInt32(xml.Attribute("dataType").Value);
            // Only control is optional: when absent it becomes an empty string instead of
            // throwing.
            Control = xml.Attribute("control") != null ? xml.Attribute("control").Value : string.Empty;
        }

    }
}
