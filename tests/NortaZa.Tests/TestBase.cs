using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using log4net.Appender;
using log4net.Config;
using NortaZa;
using Persistence2;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace NortaZa.Tests
{
    /// <summary>
    /// Each test starts with the program's registrations, the settings of App.config, an empty
    /// log and a working and application-data folder of its own.
    /// </summary>
    public abstract class TestBase : IDisposable
    {
        private static readonly MemoryAppender Memory = new MemoryAppender();
        private static readonly string[][] Defaults = ConfigurationManager.AppSettings.AllKeys.Select(key => new[] { key, ConfigurationManager.AppSettings[key] }).ToArray();
        private readonly string previousDirectory = Environment.CurrentDirectory;
        private readonly string previousConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        internal readonly Program.Registry Registry;

        static TestBase()
        {
            BasicConfigurator.Configure(Memory);
        }

        protected TestBase()
        {
            foreach (string[] setting in Defaults)
            {
                Setting(setting[0], setting[1]);
            }
            Registry = Program.ConfigureServices();
            Directory.CreateDirectory(Folder);
            Environment.CurrentDirectory = Folder;
            // Mono's application-data folder, where the tracker's settings are looked for.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Folder);
            PageCache.ClearCache();
            Memory.Clear();
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = previousDirectory;
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", previousConfigHome);
            Directory.Delete(Folder, true);
        }

        protected static void Setting(string key, string value)
        {
            ((NameValueCollection)typeof(AppSettings).GetField("Settings", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))[key] = value;
        }

        /// <summary>Waits up to ten seconds for the condition, then half a second more for stragglers.</summary>
        protected static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Thread.Sleep(100);
            }
            Thread.Sleep(500);
        }

        /// <summary>How many log lines hold the text.</summary>
        protected static int Logged(string text)
        {
            return Memory.GetEvents().Count(e => e.RenderedMessage.Contains(text));
        }
    }
}
