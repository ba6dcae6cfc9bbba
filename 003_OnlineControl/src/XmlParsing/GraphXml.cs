/*
 * Reads a graph element's position and size as integers and builds one PageXml for each page
 * element found anywhere beneath it, in document order.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace OnlineControl.XmlParsing
{
    public class GraphXml : IXmlObj
    {
        public int X { get; private set; }
        public int Y { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }

        public List<PageXml> Pages { get; private  set; }

        public GraphXml(string xml) : this(XElement.Parse(xml))
        {

        }
        public GraphXml(XElement xml)
        {
            Pages = new List<PageXml>();
            Parse(xml);
        }

        public XElement GetXml()
        {
            throw new System.NotImplementedException();
        }

        public void  Parse(XElement xml)
        {
            Width = Convert.ToInt32(xml.Attribute(Syntax.width).Value);
            Height = Convert.ToInt32(xml.Attribute(Syntax.height).Value);
            X = Convert.ToInt32(xml.Attribute(Syntax.x).Value);
            Y = Convert.ToInt32(xml.Attribute(Syntax.y).Value);
            // Descendants rather than Elements, so pages inside wrapper elements are collected
            // too; Pages is created in the constructor, so a second Parse call appends to the
            // existing entries.
            foreach (var item in xml.Descendants(Syntax.page))
            {
                var pageXml = new PageXml(item);
                Pages.Add(pageXml);
            }

        }
    }
}
