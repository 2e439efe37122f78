using System.Collections.Generic;

namespace HandHistories.Objects.Players
{
    /// <summary>
    /// The players in seat order; a name that is not seated gives null.
    /// </summary>
    public class PlayerList : List<Player>
    {
        public PlayerList(IEnumerable<Player> players) : base(players)
        {
        }

        public Player this[string playerName] => Find(player => player.PlayerName == playerName);
    }
}
