/*
 * Reads one promotion entry from an XML element: a target link, an image link, a button label and
 * an optional validity window. Each child element is optional; a missing one leaves its field null
 * or that end of the window open. The target value doubles as the ignore key and, prefixed, as the
 * shown-count key.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace AbApi
{
    class Promotion
    {
        public const String KEY_LASTPROMOTIONSHOWN = "key_lastpromoshowndate_";
        public const String KEYPROMOSHOWNTIMES = "key_promoshowntimes_";
        public String targetUrl;
        public String imageUrl;
        public String buttonText;
        public String IgnoreKey
        {
            get { return targetUrl; }
        }
        public String ShownTimesKeyString
        {
            // If targetUrl is null, the concatenation yields the prefix alone.
            get { return KEYPROMOSHOWNTIMES + targetUrl; }
        }
        /// <summary>
        /// MinValue and MaxValue leave the window unbounded at that end when the element is absent.
        /// </summary>
        public DateTime from = DateTime.MinValue;
        public DateTime until = DateTime.MaxValue;

        public Promotion(XElement xElement)
        {
            if (xElement.Element("target") != null)
                this.targetUrl = xElement.Element("target").Value;
            if (xElement.Element("image") != null)
                this.imageUrl = xElement.Element("image").Value;
            if (xElement.Element("buttontext") != null)
                this.buttonText = xElement.Element("buttontext").Value;
            // ParseExact throws FormatException unless the text is exactly two-digit day,
            // two-digit month and four-digit year, separated by dots.
            if (xElement.Element("from") != null)
                this.from = DateTime.ParseExact(xElement.Element("from").Value, "dd.MM.yyyy", CultureInfo.InvariantCulture);
            // The end is set to 23:59:59 so the whole last day still lies inside the window.
            if (xElement.Element("until") != null)
                this.until = DateTime.ParseExact(xElement.Element("until").Value + " 23:59:59", "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture);
        }
    }
}
