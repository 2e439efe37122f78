namespace ParserFactories
{
    /// <summary>
    /// Installs the program's hand-history folders into the tracker's auto-import.
    /// </summary>
    internal interface IHandParser
    {
        bool IsEnabled();

        void Install();
    }
}
