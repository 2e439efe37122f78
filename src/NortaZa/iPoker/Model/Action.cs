using System.Xml.Serialization;

namespace NortaZa.iPoker.Model
{
    public class Action
    {
        [XmlAttribute("no")]
        public int No { get; set; }

        [XmlAttribute("type")]
        public ActionType Type { get; set; }

        [XmlIgnore]
        public int SeatNumber { get; set; }

        [XmlAttribute("player")]
        public string Player { get; set; }

        [XmlAttribute("sum")]
        public decimal Sum { get; set; }

        /// <summary>The dead part of a post, kept apart only while the hand is converted.</summary>
        [XmlIgnore]
        public decimal Dead { get; set; }
    }
}
