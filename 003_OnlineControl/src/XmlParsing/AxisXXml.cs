using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace OnlineControl.XmlParsing
{
    public class AxisXXml : AxisXml
    {

        public List <double> Constants { get; private set; }
        public string Command { get; private set; }

        public AxisXXml(string xml) : base(xml)
        {
        }
        public AxisXXml(XElement xml) : base(xml)
        {

        }

        public override void Parse(XElement xml)
        {
            // Constants is created before base.Parse runs, because the base constructor calls this
            // override before this class's constructor body.
            Constants = new List<double>();
            base.Parse(xml);
            // Entries that fail to parse are dropped, so "1;x;;2.5" yields [1, 2.5]. The numbers
            // are written with a dot, whatever the culture. A missing constants attribute throws
            // NullReferenceException.
            foreach (var item in xml.Attribute("constants").Value.Split(';'))
            {
                if (double.TryParse(item, NumberStyles.Float, CultureInfo.InvariantCulture, out double output))
                {
                    Constants.Add(output);
                }
            }

            // This throws if the axisx element has no command child.
            Command = xml.Element("command").Value;
        }
    }
}
