/*
 * A cards element: the cards as its text, with player and type attributes; Seat stays out of the
 * XML.
 */
using System.Xml.Serialization;

namespace NortaZa.iPoker.Model
{
    public class Cards
    {
        [XmlAttribute("player")]
        public string Player { get; set; }

        [XmlIgnore]
        public int Seat { get; set; }

        [XmlAttribute("type")]
        public CardsType Type { get; set; }

        [XmlText]
        public string Value { get; set; }
    }
}
