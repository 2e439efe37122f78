using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Resources;

namespace NortaZa
{
    /// <summary>
    /// Keeps the tournament elements that the tournament feed's screen-name messages carry, one per
    /// tournament name and id, and finds them by the attributes that the hand converter reads under
    /// the same ids: name, id and buy-in.
    /// </summary>
    internal class TournamentCache : CacheBase
    {
        private const int NameId = 30116;
        private const int IdId = 32326;
        private const int BuyInId = 32348;

        private readonly List<XElement> tournaments = new List<XElement>();

        public override void Update(string message)
        {
            XElement[] received = XElement.Parse(message).Elements().ToArray();
            lock (tournaments)
            {
                foreach (XElement tournament in received)
                {
                    tournaments.RemoveAll(x => Attribute(x, NameId) == Attribute(tournament, NameId) && Attribute(x, IdId) == Attribute(tournament, IdId));
                    tournaments.Add(tournament);
                }
            }
        }

        public override XElement FindTournament(string name, string id, string buyIn)
        {
            lock (tournaments)
            {
                return tournaments.FirstOrDefault(x => Matches(x, NameId, name) && Matches(x, IdId, id) && Matches(x, BuyInId, buyIn));
            }
        }

        private static bool Matches(XElement tournament, int attributeId, string value)
        {
            return value == null || Attribute(tournament, attributeId) == value;
        }

        private static string Attribute(XElement tournament, int attributeId)
        {
            return (string)tournament.Attribute(StringTable.GetString(attributeId));
        }
    }
}
