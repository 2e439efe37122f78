using System.Linq;
using System.Xml.Linq;

namespace NortaZa.Helpers
{
    internal static class XmlHelpers
    {
        /// <summary>The first element of that name anywhere in the document, or null.</summary>
        public static XElement iQl9zjEgUl(XDocument document, string name)
        {
            return document.Descendants(name).FirstOrDefault();
        }

        /// <summary>The first descendant of that name; throws when there is none.</summary>
        public static XElement cUv2CWkF8m(XElement element, string name)
        {
            return element.Descendants(name).First();
        }

        /// <summary>The first descendant of that name, or null.</summary>
        public static XElement Rw62GTwvkE(XElement element, string name)
        {
            return element.Descendants(name).FirstOrDefault();
        }

        /// <summary>Whether a descendant of that name exists.</summary>
        public static bool TWk2R4YpWs(XElement element, string name)
        {
            return element.Descendants(name).Any();
        }
    }
}
