using Diagnostics2;
using Errors;
using ParserFactories;

namespace AutoImport
{
    /// <summary>
    /// The installer of ParserKind.Disabled; it is never enabled and installs nothing.
    /// </summary>
    internal class DisabledInstaller : IHandParser
    {
        public bool IsEnabled()
        {
            return false;
        }

        public void Install()
        {
            Log2.Info(LogSource.GetCurrentMethod(), "Auto-import is disabled; nothing is installed.");
        }
    }
}
