using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Errors
{
    /// <summary>
    /// Names the source of a log line: the method that called into this class.
    /// </summary>
    internal static class LogSource
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MethodBase GetCurrentMethod()
        {
            return new StackTrace().GetFrames().Select(frame => frame.GetMethod()).FirstOrDefault(method => method.DeclaringType != typeof(LogSource));
        }
    }
}
