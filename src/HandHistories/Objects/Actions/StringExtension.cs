/*
 * Extension methods that find the position of the first ASCII digit in a string, either from the
 * start or from a given index.
 */
using System.Runtime.CompilerServices;

namespace HandHistories.Objects.Actions
{
    public static class StringExtension
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int IndexOfDigit(this string text)
        {
            // Returns -1 when the string has no digit; other Unicode digits are not matched.
            return text.IndexOfAny( new char[] {'1', '2', '3', '4', '5', '6', '7', '8', '9', '0' });
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int IndexOfDigit(this string text, int startingIndex)
        {
            // startingIndex must lie between 0 and the string's length, or IndexOfAny throws.
            return text.IndexOfAny(new char[] { '1', '2', '3', '4', '5', '6', '7', '8', '9', '0' }, startingIndex);
        }
    }
}
