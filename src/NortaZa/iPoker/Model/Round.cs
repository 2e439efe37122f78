using System.Collections.Generic;
using System.Xml.Serialization;

namespace NortaZa.iPoker.Model
{
    /// <summary>
    /// Round 0 holds the posts before the pocket cards, 1 the pocket cards and the first betting
    /// round, 2 to 4 the flop, turn and river.
    /// </summary>
    public class Round
    {
        [XmlAttribute("no")]
        public int No { get; set; }

        [XmlElement("cards")]
        public List<Cards> Cards { get; set; }

        [XmlElement("action")]
        public List<Action> Actions { get; set; }
    }
}
