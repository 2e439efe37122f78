namespace kd1Vh9f45CsdpqwHqeN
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
