/*
 * CreateParser maps each ParserKind to a new installer instance and returns it as an IHandParser,
 * so every call yields a fresh object.
 */
using AutoImport;
using HandHistoryPlugin;
using System;
using System.Runtime.CompilerServices;
using Resources;

namespace ParserFactories
{
    internal class ParserFactory : ParserFactoryBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IHandParser CreateParser(ParserKind kind)
        {
            switch (kind)
            {
                case ParserKind.Disabled:
                    return new DisabledInstaller();
                case ParserKind.Enabled:
                    return new AutoImportInstaller();
                case ParserKind.SilentMode:
                    return new HandHistoryInstaller();
                default:
                    // Any kind other than the three handled values throws an ArgumentException.
                    throw new ArgumentException(StringTable.GetString(53788));
            }
        }
    }
}
