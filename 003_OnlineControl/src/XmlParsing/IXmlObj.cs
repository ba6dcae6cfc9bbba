/*
 * Contract for objects that serialise to and parse from an XElement.
 */
using System.Xml.Linq;

namespace OnlineControl.XmlParsing {

  interface IXmlObj {
    XElement GetXml();
    void Parse(XElement xml);
  }
}
