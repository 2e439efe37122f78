/*
 * One seat in a game, written as attributes of a player element; IsHero stays out, so the hero
 * shows only through the general nickname.
 */
using System.Xml.Serialization;

namespace NortaZa.iPoker.Model
{
    public class Player
    {
        [XmlAttribute("seat")]
        public int Seat { get; set; }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("chips")]
        public decimal Chips { get; set; }

        /// <summary>
        /// Written as true or false on every player, since the serializer does not leave out
        /// value-type attributes.
        /// </summary>
        [XmlAttribute("dealer")]
        public bool Dealer { get; set; }

        /// <summary>The document names the hero in its general nickname.</summary>
        [XmlIgnore]
        public bool IsHero { get; set; }

        [XmlAttribute("win")]
        public decimal Win { get; set; }

        [XmlAttribute("bet")]
        public decimal Bet { get; set; }
    }
}
