namespace ParserFactories
{
    /// <summary>
    /// Base of the factory that makes the auto-import installer for a kind.
    /// </summary>
    internal abstract class ParserFactoryBase
    {
    }
}
