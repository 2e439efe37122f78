namespace NortaZa
{
    /// <summary>
    /// The tracker database that the hands are written for.
    /// </summary>
    internal enum DataBase
    {
        PT4,
        HM3,
        HM2
    }
}
