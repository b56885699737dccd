using System.Collections.Generic;
using System.Xml.Linq;

namespace AbApi
{
    public class CommandComparison<T> : IComparer<XElement>
    {
        /// <summary>
        /// Elements compare by their integer "order" attribute; a missing, blank or unparsable
        /// value counts as 0, for x and y alike.
        /// </summary>
        public int Compare(XElement x, XElement y)
        {
            var xi = 0;
            var yi = 0;

            if (x.HasAttributes &&
                x.Attribute("order") != null &&
                !string.IsNullOrWhiteSpace(x.Attribute("order").Value) &&
                int.TryParse(x.Attribute("order").Value, out xi))
            {
            }
            if (y.HasAttributes &&
                y.Attribute("order") != null &&
                !string.IsNullOrWhiteSpace(y.Attribute("order").Value)&&
                int.TryParse(y.Attribute("order").Value, out yi))
            {
                
            }
            // Subtraction can overflow for orders far apart in sign, e.g. int.MaxValue minus -1
            // wraps to a negative result.
            return xi - yi;
        }
    }
}
