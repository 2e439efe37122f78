using System.Collections.Generic;
using System.Xml.Serialization;

namespace NortaZa.iPoker.Model
{
    /// <summary>
    /// An iPoker hand-history document: one session with its games.
    /// </summary>
    [XmlRoot("session")]
    public class HandHistory
    {
        [XmlAttribute("sessioncode")]
        public string SessionCode { get; set; }

        [XmlElement("general")]
        public General General { get; set; }

        [XmlElement("game")]
        public List<Game> Games { get; set; }
    }
}
