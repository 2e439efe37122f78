/*
 * Checks the auto-import installer against a settings file in the test folder. Most tests write
 * settings XML, run the nested Installer with its two default folders under /app, and compare the
 * rewritten file with values built by Entries. RunProgram instead starts the built program under
 * Mono to see both pipe feeds open and close. The factory test covers what each ParserKind yields
 * and how installer failures surface.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using ParserFactories;
using Xunit;
using static NortaZa.Tests.Feed;

namespace NortaZa.Tests
{
    /// <summary>
    /// The tracker's settings file and its nodes have hidden names: the file is s27836/s42978
    /// under the application-data folder, an XPath such as "s54092" selects the root of that
    /// name, every new entry is the format's placeholder s53836, and entries are joined with s54346.
    /// </summary>
    public class AutoImportTests : TestBase
    {
        /// <summary>
        /// Full path of the settings file the installer reads and rewrites; every test writes it
        /// first except the one checking that a missing file is logged.
        /// </summary>
        private readonly string settingsFile;
        private const string Root = "/app";

        /// <summary>
        /// Creates the settings file's folder so that writing the file in the tests and in Install
        /// does not fail on a missing directory.
        /// </summary>
        public AutoImportTests()
        {
            settingsFile = Path.Combine(Folder, S(27836), S(42978));
            Directory.CreateDirectory(Path.GetDirectoryName(settingsFile));
        }

        /// <summary>The installation with the program's folders placed under /app.</summary>
        private string Install(object settings)
        {
            // Writes the settings, runs the installer on them and returns the file's new text, so
            // a test sees exactly what was written back; settings may be an XElement or a plain
            // string.
            File.WriteAllText(settingsFile, settings.ToString());
            new Installer().Install();
            return File.ReadAllText(settingsFile);
        }

        /// <summary>
        /// Expected filter value: the kept entries joined by the separator, a separator after them
        /// if there are any, then two new entries. Entries("other") gives "other", separator, new
        /// entry, separator, new entry, while Entries() gives only the two new entries.
        /// </summary>
        private static string Entries(params string[] kept) => string.Join(S(54346), kept) + (kept.Length > 0 ? S(54346) : "") + S(53836) + S(54346) + S(53836);

        /// <summary>
        /// Starts the program as the README does, waits for both feeds to listen, enters a line
        /// and returns what it logged.
        /// </summary>
        private string RunProgram()
        {
            // Runs the built NortaZa.exe through mono; the path is quoted so that a base directory
            // containing spaces stays one argument.
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NortaZa.exe") + "\"")
            {
                WorkingDirectory = Folder,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            // Mono takes the application-data folder from XDG_CONFIG_HOME, so the program reads
            // the same settings file this class writes under Folder.
            start.EnvironmentVariables["XDG_CONFIG_HOME"] = Folder;
            using (Process program = Process.Start(start))
            {
                var log = new StringBuilder();
                // Reads output until "Listening on pipe" has appeared twice, once per feed. The
                // count is checked before each read, so the loop stops right after the second
                // line, and a null from ReadLine ends it if the program exits early.
                for (string line; Regex.Matches(log.ToString(), "Listening on pipe").Count < 2 && (line = program.StandardOutput.ReadLine()) != null;)
                {
                    log.AppendLine(line);
                }
                // The empty line is the input the program waits for before it stops serving;
                // without it ReadToEnd would block.
                program.StandardInput.WriteLine();
                log.Append(program.StandardOutput.ReadToEnd());
                // A hung program fails here after ten seconds instead of stalling the run.
                Assert.True(program.WaitForExit(10000));
                return log.ToString();
            }
        }

        [Fact]
        public void StartInstallsTheFoldersOfTheConfiguredKindAndServesBothFeedsUntilALineIsEntered()
        {
            File.WriteAllText(settingsFile, E(54092, A(41268, "other")).ToString());
            string log = RunProgram();

            // The existing entry "other" is kept and two new entries follow it.
            Assert.Equal(Entries("other"), XElement.Load(settingsFile).Attribute(S(41268)).Value);
            Assert.Contains(S(42314) + S(54482), log);
            // Both feeds must have started and stopped, so the one entered line shut down both
            // pipes.
            Assert.Contains("Listening on pipe " + Constants.CashPipeName, log);
            Assert.Contains("Listening on pipe " + Constants.TournamentPipeName, log);
            Assert.Contains("Stopped serving pipe " + Constants.CashPipeName, log);
            Assert.Contains("Stopped serving pipe " + Constants.TournamentPipeName, log);
        }

        [Fact]
        public void EachKindMakesItsInstaller()
        {
            // A disabled parser reports itself not enabled, and a ParserKind value outside the
            // enum raises ArgumentException instead of falling back to a default.
            var factory = new ParserFactories.ParserFactory();
            Assert.False(factory.CreateParser(ParserKind.Disabled).IsEnabled());
            Assert.Throws<ArgumentException>(() => factory.CreateParser((ParserKind)7));

            // Installer.Install throws on this same broken file in
            // MalformedSettingsThrowBeforeAnythingIsWritten, but the installer made for SilentMode
            // returns normally and logs the failure exactly once.
            File.WriteAllText(settingsFile, "<broken");
            factory.CreateParser(ParserKind.SilentMode).Install();
            Assert.Equal(1, Logged("Auto-import installation failed."));
        }

        [Fact]
        public void MissingFilterAndDownloadsNodesAreCreated()
        {
            // With no filter node present, the installer adds a downloads element with its
            // S(54280) attribute. Inside it goes an S(41306) element with its own S(54280) value
            // and a filter holding only the new entries.
            XElement installed = XElement.Parse(Install(new XElement("settings", new XElement("other"))));
            XElement downloads = installed.Element(S(54262));
            Assert.Equal(S(54292), downloads.Attribute(S(54280)).Value);
            Assert.Equal(S(54308), downloads.Element(S(41306)).Attribute(S(54280)).Value);
            Assert.Equal(Entries(), downloads.Element(S(41306)).Attribute(S(41268)).Value);

            // The created S(41306) node goes in as the first child, ahead of the existing "first"
            // element.
            installed = XElement.Parse(Install(E(54208, new XElement("first"))));
            Assert.Equal(S(41306), ((XElement)installed.FirstNode).Name.LocalName);
        }

        [Fact]
        public void BlankFilterValueGivesNoEmptyEntry()
        {
            // A filter of only spaces counts as empty, so no blank entry precedes the new ones.
            Assert.Equal(Entries(), XElement.Parse(Install(E(54092, A(41268, "  ")))).Attribute(S(41268)).Value);
        }

        [Fact]
        public void StaleEntriesHoldingBothFolderAndNumberAreDroppedAndOthersKept()
        {
            // Input entries are split on "|". The first holds both the folder (upper-cased, so
            // matching ignores case) and 16, that folder's Timestamp in the Installer below, so it
            // is dropped. Entries with only one of the two, and "other", are kept.
            string folder = Path.Combine(Root, S(34598));
            string value = $"{folder.ToUpperInvariant()} 16 old|{folder} only|16 only|other";
            Assert.Equal(Entries(folder + " only", "16 only", "other"), XElement.Parse(Install(E(54092, A(41268, value)))).Attribute(S(41268)).Value);
        }

        [Fact]
        public void ExclusionsAreRemovedOnlyOnAnExactMatchIgnoringCase()
        {
            // On the exclusion root S(54352), only an entry equal to the folder ignoring case
            // goes. The same folder with a trailing separator differs, so it stays, and no new
            // entries are appended here.
            string folder = Path.Combine(Root, S(34628));
            XElement installed = XElement.Parse(Install(E(54352, A(41268, $"{folder.ToUpperInvariant()}|{folder}{Path.DirectorySeparatorChar}|other"))));
            Assert.Equal($"{folder}{Path.DirectorySeparatorChar}{S(54346)}other", installed.Attribute(S(41268)).Value);
        }

        [Fact]
        public void MalformedSettingsThrowBeforeAnythingIsWritten()
        {
            // The XmlException comes before any write, so the file still holds exactly the broken
            // text.
            Assert.Throws<XmlException>(() => Install("<broken"));
            Assert.Equal("<broken", File.ReadAllText(settingsFile));
        }

        [Fact]
        public void MissingSettingsFileIsLogged()
        {
            // With no settings file, Install logs the path between S(53968) and S(54010) once
            // instead of throwing.
            new Installer().Install();
            Assert.Equal(1, Logged(S(53968) + settingsFile + S(54010)));
        }

        /// <summary>
        /// The test host has no entry assembly, so the program's folders are placed under /app.
        /// </summary>
        private sealed class Installer : AutoImport.AutoImportInstaller
        {
            /// <summary>
            /// The first folder's Timestamp 16 is the number the stale-entry test matches, and the
            /// second folder is the one the exclusion test removes. Both titles are built from Root
            /// the way the tests build their expected paths.
            /// </summary>
            protected override RecordModels.RecordMetadata[] GetDefaultFolders() => new[]
            {
                new RecordModels.RecordMetadata { Timestamp = 16L, Title = Path.Combine(Root, S(34598)) },
                new RecordModels.RecordMetadata { Timestamp = 33554432L, Title = Path.Combine(Root, S(34628)) }
            };
        }
    }
}
