using System.Linq;
using System.Xml.Linq;

namespace NortaZa.Helpers
{
    internal static class XmlHelpers
    {
        /// <summary>The first element of that name anywhere in the document, or null.</summary>
        public static XElement FindElement(XDocument document, string name)
        {
            return document.Descendants(name).FirstOrDefault();
        }

        /// <summary>The first descendant of that name; throws when there is none.</summary>
        public static XElement GetDescendant(XElement element, string name)
        {
            return element.Descendants(name).First();
        }

        /// <summary>The first descendant of that name, or null.</summary>
        public static XElement FindDescendant(XElement element, string name)
        {
            return element.Descendants(name).FirstOrDefault();
        }

        /// <summary>Whether a descendant of that name exists.</summary>
        public static bool HasDescendant(XElement element, string name)
        {
            return element.Descendants(name).Any();
        }
    }
}
