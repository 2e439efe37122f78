using System;
using System.Reflection;
using log4net;
using log4net.Core;

namespace Diagnostics2
{
    /// <summary>
    /// Writes the program's log through log4net. The logger is named after the owner (an object or
    /// a Type), else after the source method's class; each line starts with the source method.
    /// </summary>
    internal static class Log2
    {
        public static void Error(MethodBase source, object owner, string message, Exception exception) => Write(source, owner, Level.Error, message, exception);

        public static void Error(MethodBase source, object owner, string message) => Write(source, owner, Level.Error, message, null);

        public static void Error(MethodBase source, string message) => Write(source, null, Level.Error, message, null);

        public static void Debug(MethodBase source, string message) => Write(source, null, Level.Debug, message, null);

        /// <summary>Information, such as "installed" or "saved".</summary>
        public static void Info(MethodBase source, object owner, string message) => Write(source, owner, Level.Info, message, null);

        /// <summary>Warning, such as a missing file or an unexpected value.</summary>
        public static void Warn(MethodBase source, object owner, string message) => Write(source, owner, Level.Warn, message, null);

        /// <summary>Information without an owner.</summary>
        public static void Info(MethodBase source, string message) => Write(source, null, Level.Info, message, null);

        /// <summary>Warning without an owner, such as a product that is not registered.</summary>
        public static void Warn(MethodBase source, string message) => Write(source, null, Level.Warn, message, null);

        /// <summary>The licence check's name for Warn; the licence check is left as it stands.</summary>
        public static void C0qgCNU00B(MethodBase source, string message) => Warn(source, message);

        private static void Write(MethodBase source, object owner, Level level, string message, Exception exception)
        {
            Type type = owner as Type ?? owner?.GetType() ?? source?.DeclaringType ?? typeof(Log2);
            LogManager.GetLogger(type).Logger.Log(typeof(Log2), level, source?.Name + ": " + message, exception);
        }
    }
}
