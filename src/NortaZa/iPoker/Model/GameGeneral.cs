/*
 * Per-game general data: the start date, and the players inside a players element with one player
 * element each.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace NortaZa.iPoker.Model
{
    public class GameGeneral
    {
        [XmlElement("startdate")]
        public DateTime StartDate { get; set; }

        [XmlArray("players")]
        [XmlArrayItem("player")]
        public List<Player> Players { get; set; }
    }
}
