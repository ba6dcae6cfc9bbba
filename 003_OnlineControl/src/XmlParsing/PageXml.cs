/*
 * Reads a chart page's name and caption and builds its axes from the axisx and axisy children; the
 * x axis uses AxisXXml, which also reads constants and a command.
 */
using System;
using System.Xml.Linq;

namespace OnlineControl.XmlParsing
{
    public class PageXml : IXmlObj
    {
        public string Name { get; private set; }
        public string Caption { get; private set; }
        public AxisXml AxisY { get; private set; }
        public AxisXXml AxisX { get; private set; }

        public PageXml(string xml) : this(XElement.Parse(xml))
        {
        }

        public PageXml(XElement xml)
        {
            Parse(xml);
        }

        public XElement GetXml()
        {
            throw new NotImplementedException();
        }

        public void Parse(XElement xml)
        {
            Name = xml.Attribute(Syntax.name).Value;
            Caption = xml.Attribute(Syntax.caption).Value;

            // A missing axis child passes null, and the axis constructor then throws
            // NullReferenceException on its first attribute read.
            AxisX = new AxisXXml(xml.Element(Syntax.axisx));
            AxisY = new AxisXml(xml.Element(Syntax.axisy));


        }
    }
}
