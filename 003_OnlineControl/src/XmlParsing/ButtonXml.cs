/*
 * Reads a button element's name and caption attributes and its command children through
 * GetCommand: the first command child becomes GetCommand, the second becomes SetCommand, or empty
 * when there is only one.
 */
using System.Xml.Linq;

namespace OnlineControl.XmlParsing
{
    public class ButtonXml : IXmlObj
    {
        public string Name { get; private set; }
        public string Caption { get; private set; }

        public string GetCommand { get; private set; }
        public string SetCommand { get; private set; }

        public ButtonXml(string xml) : this(XElement.Parse(xml))
        {
        }

        public ButtonXml(XElement xml)  
        {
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

            // Throws InvalidOperationException when the element has no command child at all, since
            // GetCommand calls First.
            GetCommand = xml.GetCommand();
            SetCommand = xml.GetCommand(true);
        }
    }
}
