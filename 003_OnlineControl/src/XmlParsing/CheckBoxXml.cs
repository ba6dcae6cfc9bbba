/*
 * Reads a checkbox entry's name and caption attributes and its get and set commands, taken from
 * the first and second command children; a checkbox with a single command gets an empty
 * SetCommand.
 */
using System.Xml.Linq;


namespace OnlineControl.XmlParsing
{
    public class CheckBoxXml : IXmlObj
    {

        public string Name { get; private set; }
        public string Caption { get; private set; }
        public string GetCommand { get; private set; }
        public string SetCommand { get; private set; }

        public CheckBoxXml(string xml) : this(XElement.Parse(xml))
        {
        }

        public CheckBoxXml(XElement xml)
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
            // At least one command child is required, because GetCommand calls First on them.
            GetCommand = xml.GetCommand();
            SetCommand = xml.GetCommand(true);
        }
    }
}
