/*
 * Holds the element and attribute names the parsers look up, so the XML vocabulary is spelled in
 * one place. LINQ to XML matches names case-sensitively, so "groupBox" does not match a groupbox
 * element.
 */
namespace OnlineControl.XmlParsing
{
    public class Syntax
    {
        /// <summary>
        /// tabpage is all lowercase while groupBox, checkBoxParam and trackBarParam are camel case;
        /// the XML has to match each exactly.
        /// </summary>
        public const string tabPage = "tabpage";
        public const string caption = "caption";
        public const string online = "online";
        public const string width = "width";
        public const string height = "height";
        public const string constants = "constants";
        public const string command = "command";
        public const string control = "control";
        /// <summary>
        /// The graph element is spelled graf in the XML.
        /// </summary>
        public const string graph = "graf";
        public const string x = "x";
        public const string y = "y";
        public const string page = "page";
        public const string name = "name";
        public const string axisx = "axisx";
        public const string axisy = "axisy";
        public const string type = "type";
        public const string saveMeasure = "saveMeasure";
        public const string timer = "timer";
        public const string groupBox = "groupBox";
        public const string checkBoxParam = "checkBoxParam";
        public const string trackBarParam = "trackBarParam";
        public const string min = "min";
        public const string max = "max";
        public const string dataType = "dataType";
        public const string orientation = "orientation";
        public const string button = "button";
    }
}
