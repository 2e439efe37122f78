namespace ParserFactories
{
    /// <summary>
    /// How the program installs its folders into the tracker's auto-import (setting AutoImport).
    /// </summary>
    internal enum ParserKind
    {
        Disabled,
        Enabled,
        SilentMode
    }
}
