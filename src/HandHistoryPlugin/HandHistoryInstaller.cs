using System;
using AutoImport;
using Diagnostics2;
using Errors;

namespace HandHistoryPlugin
{
    /// <summary>
    /// The installer of ParserKind.SilentMode; the same installation, but a failure is
    /// logged instead of stopping the program's start.
    /// </summary>
    internal class HandHistoryInstaller : AutoImportInstaller
    {
        public override void Install()
        {
            try
            {
                base.Install();
            }
            catch (Exception ex)
            {
                Log2.Error(LogSource.GetCurrentMethod(), this, "Auto-import installation failed.", ex);
            }
        }
    }
}
