using System.Globalization;
using System.Linq;
using Diagnostics2;
using Errors;
using NortaZa.iPoker.Model;

namespace HandHistoryImport
{
    /// <summary>
    /// Writes a fast-fold game, as it stands once a hero fold may have been added, to the
    /// debug log (code, limit, and each round's actions), so the completed hand can be traced.
    /// </summary>
    internal class HandWriter
    {
        public void Write(Game game, string limitType)
        {
            var actions = game.Rounds.SelectMany(round => round.Actions.Select(action => string.Format(CultureInfo.InvariantCulture, "{0}.{1} {2} {3} {4}", round.No, action.No, action.Player, action.Type, action.Sum)));
            Log2.Debug(LogSource.GetCurrentMethod(), "Fast-fold game " + game.GameCode + " (" + limitType + "): " + string.Join("; ", actions));
        }
    }
}
