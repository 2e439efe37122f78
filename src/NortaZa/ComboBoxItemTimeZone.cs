using System;

namespace NortaZa
{
    /// <summary>
    /// A time-zone choice: the offset that is added to the hands' start times.
    /// </summary>
    internal class ComboBoxItemTimeZone
    {
        public TimeSpan Value { get; set; }
    }
}
