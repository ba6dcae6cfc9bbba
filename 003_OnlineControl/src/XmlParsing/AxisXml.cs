/*
 * Reads an axis element's caption attribute. The constructor calls the virtual Parse, so a
 * subclass override runs before that subclass's own constructor body and must set up its own state
 * inside Parse.
 */
using System.Xml.Linq;

namespace OnlineControl.XmlParsing
{
    public class AxisXml : IXmlObj
    {
        public string Caption { get; private set; }

        public AxisXml(string xml) : this(XElement.Parse(xml))
        {
            
        }
        public AxisXml(XElement xml)
        {
            Parse(xml);
        }

        public XElement GetXml()
        {
            throw new System.NotImplementedException();
        }

        public virtual void Parse(XElement xml)
        {
            Caption = xml.Attribute("caption").Value;
        }
    }
}
