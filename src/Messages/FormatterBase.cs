namespace Messages
{
    /// <summary>
    /// Base of the program's formatters.
    /// </summary>
    internal abstract class FormatterBase
    {
    }
}
