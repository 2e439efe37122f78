namespace NortaZa
{
    /// <summary>
    /// Keys under which services are registered besides their default registration.
    /// </summary>
    internal enum ServiceKeys
    {
        Tournament
    }
}
