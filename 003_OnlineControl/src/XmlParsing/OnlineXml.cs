/*
 * Root of the layout description: Load reads a file's text, the string constructor parses it into
 * the root width, height and top-level tab pages, and GetXml rebuilds an online element from
 * Width, Height and each tab page's GetXml in order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace OnlineControl.XmlParsing
{
    public class OnlineXml : IXmlObj
    {
        public int Width { get; private set;}
        public int Height { get; private set; }

        public List<TabPageXml> TabPages { get; private set; }

        public OnlineXml(string xml)
        {
            TabPages = new List<TabPageXml>();
            Parse(xml);
        }

        public void Parse(string xml)
        {
            // Clearing first lets Parse be called again to replace the content instead of doubling
            // the list; Width and Height are simply overwritten.
            TabPages.Clear();
            var parsing = XElement.Parse(xml);
            Width = Convert.ToInt32(parsing.Attribute(Syntax.width).Value);
            Height = Convert.ToInt32(parsing.Attribute(Syntax.height).Value);

            // Only top-level pages; pages nested inside them are listed in their parent's TabPages.
            foreach (var item in parsing.Elements(Syntax.tabPage))
            {
                var tabpage = new TabPageXml(item);
                TabPages.Add(tabpage);
            }
        }

        public XElement GetXml()
        {
            // For example, Width 800 and Height 600 give <online width="800" height="600">, with
            // the tab page elements appended as children.
            XElement rootElement = new XElement(Syntax.online, new XAttribute(Syntax.width, Width), new XAttribute(Syntax.height, Height));
            foreach (var item in TabPages)
            {
                rootElement.Add(item.GetXml());
            }

            return rootElement;
        }

        public static OnlineXml Load(string path)
        {
          return  new OnlineXml(File.ReadAllText(path));
        }

        public void Parse(XElement xml)
        {
            throw new NotImplementedException();
        }
    }
}
