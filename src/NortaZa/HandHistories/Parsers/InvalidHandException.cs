using System;

namespace NortaZa.HandHistories.Parsers
{
    /// <summary>
    /// A hand that cannot be completed; HandText holds its text where it is known.
    /// </summary>
    public class InvalidHandException : Exception
    {
        public InvalidHandException(string handText, string message) : base(message)
        {
            HandText = handText;
        }

        public string HandText { get; }
    }
}
