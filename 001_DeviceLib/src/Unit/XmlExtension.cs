/*
 * Wraps a parsed online-control XML document and answers questions about its nodes: tab pages,
 * commands, positions, sizes, constants and control attributes. Every query goes through three
 * helpers: Children picks direct child elements with an exact, case-sensitive name, Attribute
 * returns an attribute value or null, and Int parses an attribute as an invariant-culture integer,
 * counting a missing one as 0. The caller walks the tree with the returned XmlNode objects and
 * passes them back into the other methods.
 */
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace DeviceLib.Unit
{
    /// <summary>
    /// Reads the device's online-control XML: an "online" root with width and height, "tabpage"
    /// elements holding "control" and "graf" elements, and "command" children (get first, set
    /// second). A missing optional attribute reads as null.
    /// </summary>
    public class XmlExtension
    {
        private readonly XmlElement root;

        public XmlExtension(string xml)
        {
            // With no resolver, external DTDs or entities named by the XML are not fetched while
            // loading.
            var doc = new XmlDocument { XmlResolver = null };
            // Malformed XML makes LoadXml throw XmlException here, so no instance exists without a
            // root.
            doc.LoadXml(xml);
            root = doc.DocumentElement;
        }

        /// <summary>
        /// A missing width or height attribute reads as 0.
        /// </summary>
        public int controlWidth => Int(root, "width");

        public int controlHeight => Int(root, "height");

        public XmlNode[] GetTabPages() => Children(root, "tabpage");

        public bool ChildTabPage(XmlNode n) => CountOfChildTabPage(n) > 0;

        public int CountOfChildTabPage(XmlNode n) => Children(n, "tabpage").Length;

        public string GetName(XmlNode n) => Attribute(n, "name");

        public string GetCaption(XmlNode n) => Attribute(n, "caption");

        public string GetType(XmlNode n) => Attribute(n, "type");

        /// <summary>
        /// The index-th command child (0 get, 1 set), or "" when there is none. A command element
        /// itself gives its own text.
        /// </summary>
        public string GetCommand(XmlNode n, int index)
        {
            if (n.Name == "command")
                return n.InnerText.Trim();
            var commands = Children(n, "command");
            // An index past the last command child, such as 1 for a control with only a get
            // command, gives an empty string.
            return index < commands.Length ? commands[index].InnerText.Trim() : string.Empty;
        }

        public Point GetPosition(XmlNode n) => new Point(Int(n, "x"), Int(n, "y"));

        public Size GetSize(XmlNode n) => new Size(Int(n, "width"), Int(n, "height"));

        /// <summary>
        /// The "constants" attribute, numbers separated by ';'.
        /// </summary>
        public double[] GetConstants(XmlNode n)
        {
            // Empty pieces are dropped, so "1.5;;2" gives [1.5, 2] and a missing attribute gives
            // an empty array; a non-numeric piece throws FormatException.
            return (Attribute(n, "constants") ?? string.Empty)
                .Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries)
                .Select(c => double.Parse(c, CultureInfo.InvariantCulture)).ToArray();
        }

        public string Timer(XmlNode n) => Attribute(n, "timer");

        public string SaveMeasure(XmlNode n) => Attribute(n, "saveMeasure");

        /// <summary>
        /// Matches exactly, so "True" or "TRUE" reads as false; IsVertical compares the same way.
        /// </summary>
        public bool IsReadOnly(XmlNode n) => Attribute(n, "readonly") == "true";

        public XmlNode[] GetGroupBoxes(XmlNode n) => Children(n, "groupBox");

        public bool IsVertical(XmlNode n) => Attribute(n, "orientation") == "vertical";

        public XmlNode[] GetTrackBars(XmlNode n) => Children(n, "trackBarParam");

        public bool ContainsButton(XmlNode n) => GetButton(n) != null;

        public XmlNode GetButton(XmlNode n) => Children(n, "button").FirstOrDefault();

        /// <summary>
        /// The int is cast to byte without a range check, so 300 becomes 44.
        /// </summary>
        public byte GetDataType(XmlNode n) => (byte)Int(n, "dataType");

        public int GetMin(XmlNode n) => Int(n, "min");

        public int GetMax(XmlNode n) => Int(n, "max");

        public string GetControlAtribut(XmlNode n) => Attribute(n, "control");

        private static XmlNode[] Children(XmlNode n, string name)
        {
            return n.ChildNodes.OfType<XmlElement>().Where(e => e.Name == name).ToArray<XmlNode>();
        }

        private static string Attribute(XmlNode n, string name)
        {
            // Non-element nodes have null Attributes, and the null checks turn that, like a
            // missing attribute, into a null result.
            return n.Attributes?[name]?.Value;
        }

        private static int Int(XmlNode n, string name)
        {
            // A present but non-numeric value makes int.Parse throw FormatException.
            return int.Parse(Attribute(n, name) ?? "0", CultureInfo.InvariantCulture);
        }
    }
}
