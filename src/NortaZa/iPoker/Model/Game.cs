/*
 * One game element with a gamecode attribute, a general element, and one round element per round,
 * with no wrapper element around them.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace NortaZa.iPoker.Model
{
    public class Game
    {
        [XmlAttribute("gamecode")]
        public ulong GameCode { get; set; }

        [XmlElement("general")]
        public GameGeneral General { get; set; }

        [XmlElement("round")]
        public List<Round> Rounds { get; set; }
    }
}
