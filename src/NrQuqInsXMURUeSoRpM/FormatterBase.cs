namespace NrQuqInsXMURUeSoRpM
{
    /// <summary>
    /// Base of the program's formatters.
    /// </summary>
    internal abstract class FormatterBase
    {
    }
}
