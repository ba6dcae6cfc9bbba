/*
 * Reads a tab page's caption, its direct child tab pages (each parsed recursively through this
 * same constructor), and the controls and graphs found beneath it. Child pages come only from
 * direct children, while controls and graphs are searched through all descendants.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace OnlineControl.XmlParsing
{
    public class TabPageXml : IXmlObj
    {
        public string Caption { get; private set; }
        
        public List<ControlXml> Controls { get; private set; }
        public List<GraphXml> Graphs { get; private set; }
        public List<TabPageXml> TabPages { get; private set; }
        

        public TabPageXml(string xml) : this(XElement.Parse(xml))
        {
        }
        public TabPageXml(XElement xml)
        {
            Controls = new List<ControlXml>();
            Graphs = new List<GraphXml>();
            TabPages = new List<TabPageXml>();
            Parse(xml);
        }
        public void Parse(XElement xml)
        {
            Caption = xml.Attribute("caption").Value;

            // Only direct child pages; each lists its own children in turn.
            foreach (var item in xml.Elements(Syntax.tabPage))
            {
                var page = new TabPageXml(item);
                TabPages.Add(page);
            }

            // Descendants also reaches into nested tab pages, so a control inside a child page is
            // listed both here and in that child's Controls.
            foreach (var item in xml.Descendants(Syntax.control))
            {
                var control = new ControlXml(item);
                Controls.Add(control);
            }

            // The same holds for graf elements: a nested page's graphs also appear in every
            // ancestor's Graphs.
            foreach (var item in xml.Descendants(Syntax.graph))
            {
                var graph = new GraphXml(item);
                Graphs.Add(graph);
            }

        }


        public XElement GetXml()
        {
            throw new System.NotImplementedException();
        }
    }
}
