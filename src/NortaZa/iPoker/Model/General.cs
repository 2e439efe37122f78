/*
 * The session's general element: table, game and tournament details, the hero's nickname and the
 * start date. Each property is written as a child element; strings left null are left out, while
 * the bool, DateTime and Currency values are always written.
 */
using System;
using System.Xml.Serialization;

namespace NortaZa.iPoker.Model
{
    public class General
    {
        [XmlElement("uncalled_bet_enabled")]
        public bool UncalledBetEnabled { get; set; }

        [XmlElement("mode")]
        public string Mode { get; set; }

        [XmlElement("gametype")]
        public string GameType { get; set; }

        [XmlElement("tablename")]
        public string TableName { get; set; }

        /// <summary>
        /// Written in the serializer's xs:dateTime form.
        /// </summary>
        [XmlElement("startdate")]
        public DateTime StartDate { get; set; }

        [XmlElement("duration")]
        public string Duration { get; set; }

        [XmlElement("nickname")]
        public string Nickname { get; set; }

        [XmlElement("currency")]
        public Currency Currency { get; set; }

        [XmlElement("buyin")]
        public string BuyIn { get; set; }

        [XmlElement("totalbuyin")]
        public string TotalBuyIn { get; set; }

        [XmlElement("tournamentname")]
        public string TournamentName { get; set; }

        [XmlElement("tournamentcode")]
        public string TournamentCode { get; set; }

        /// <summary>
        /// Written as true or false, like uncalled_bet_enabled.
        /// </summary>
        [XmlElement("windfall")]
        public bool IsWindfall { get; set; }

        [XmlElement("totalprizepool")]
        public string TotalPrizePool { get; set; }
    }
}
