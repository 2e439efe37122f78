using System.Xml.Linq;

namespace NortaZa
{
    /// <summary>
    /// The tournament cache: filled by the tournament feed, read by the hand converter.
    /// </summary>
    internal abstract class CacheBase
    {
        public abstract void Update(string message);

        /// <summary>
        /// The tournament element that matches every non-null argument, or null.
        /// </summary>
        public abstract XElement FindTournament(string name, string id, string buyIn);
    }
}
