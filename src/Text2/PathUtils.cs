using System;

namespace Text2
{
    internal static class PathUtils
    {
        /// <summary>
        /// Whether the entry holds the part, ignoring case as paths do.
        /// </summary>
        public static bool Contains(string entry, string part)
        {
            return entry.IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// Replaces the occurrences of oldValue under the comparison: the first one only, or every
        /// one; the result is trimmed when asked. A null or empty text, or an empty oldValue, gives the text back.
        /// </summary>
        public static string Replace(string text, string oldValue, string newValue, bool firstOnly, bool trim, StringComparison comparison)
        {
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(oldValue))
            {
                return text;
            }
            int index = text.IndexOf(oldValue, comparison);
            while (index >= 0)
            {
                text = text.Substring(0, index) + newValue + text.Substring(index + oldValue.Length);
                index = firstOnly ? -1 : text.IndexOf(oldValue, index + newValue.Length, comparison);
            }
            return trim ? text.Trim() : text;
        }
    }
}
