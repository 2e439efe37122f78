using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace NortaZa.Helpers
{
    internal static class HandHistorySerializer
    {
        /// <summary>
        /// The object's XmlSerializer text, declared and encoded in the given encoding, without a
        /// byte-order mark and without namespace declarations.
        /// </summary>
        public static string Serialize<T>(T value, Encoding encoding)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = encoding, Indent = true }))
                {
                    XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
                    namespaces.Add(string.Empty, string.Empty);
                    new XmlSerializer(typeof(T)).Serialize(writer, value, namespaces);
                }
                byte[] bytes = stream.ToArray();
                int preamble = encoding.GetPreamble().Length;
                return encoding.GetString(bytes, preamble, bytes.Length - preamble);
            }
        }
    }
}
