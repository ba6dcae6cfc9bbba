/*
 * Returns the text of the first command child, or with set true the second, giving empty when
 * there is no second; with set false and no command child, First throws InvalidOperationException.
 */
using System.Linq;
using System.Xml.Linq;

namespace OnlineControl.XmlParsing
{
    public static class XElementOCExtensions 
    {
        public static string GetCommand(this XElement el, bool set = false)
        {
            string retCommand = string.Empty;
            if(set == false)
            { retCommand = el.Elements("command").First().Value; }
            else
            {
                if(el.Elements("command").Count() > 1)
                {
                    retCommand = el.Elements("command").ElementAt(1).Value;
                }
            }
            return retCommand;
        }
        
    }
}
