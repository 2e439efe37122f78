/*
 * Starts the program: configures logging, registers the services, prepares the result directories
 * and installs auto-import when the setting enables it. It then starts the cash and tournament
 * feeds as one component group and stops them once the wait below ends. ConfigureServices runs
 * first, so the registry is the locator's provider before the later steps can resolve anything
 * through ServiceLocator.Current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using App;
using App.Feeds.Async;
using App.Feeds.Cash;
using App.Feeds.NullHandling;
using App.Feeds.Tournament;
using App.Hands.Receiving;
using CommonServiceLocator;
using Formatting;
using IdentityCaching;
using Revisions;
using Lifecycle;
using Messages;
using Persistence;
using Persistence2;
using PipeTransport;
using ResultExport;

namespace NortaZa
{
    internal static class Program
    {
        private static void Main()
        {
            log4net.Config.XmlConfigurator.Configure();
            ConfigureServices();
            PageCache.EnsureDirectories();
            var parser = new ParserFactories.ParserFactory().CreateParser(AppSettings.GetAutoImport());
            if (parser.IsEnabled())
            {
                parser.Install();
            }
            var group = new ComponentGroup().Configure<ICashFeedService>().Configure<ITournamentFeedService>();
            group.Start();

            // Runs until a line is entered or the program is interrupted (Ctrl+C).
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                // Cancelling the default termination lets Main go on to group.Stop instead of the
                // process ending at once.
                e.Cancel = true;
                stop.Set();
            };
            // A background thread, so a ReadLine still blocked here does not keep the process
            // alive after Main returns.
            new Thread(() =>
            {
                // ReadLine returns null at end of input, such as closed redirected input; the
                // thread then ends without setting the event, and only Ctrl+C stops the program.
                if (Console.ReadLine() != null)
                {
                    stop.Set();
                }
            }) { IsBackground = true }.Start();
            stop.WaitOne();
            group.Stop();
        }

        /// <summary>
        /// Registers every service that the program resolves and sets the service locator. The
        /// caches are single instances; converters and receivers are new on every use.
        /// </summary>
        internal static Registry ConfigureServices()
        {
            // The objects created here are captured by the factory lambdas, so each resolution
            // returns that same object.
            var registry = new Registry();
            var identityCache = new IdentityCache();
            var tournamentCache = new TournamentCache();
            var revisionCounter = new RevisionCounter();
            var cashFeed = new CashFeedService();
            var tournamentFeed = new TournamentFeedService();
            registry.Add<PipeHandler>(() => new NullHandler());
            // A second registration under the key "Tournament", kept apart from the unkeyed
            // default that PipeServerBase.InitializeHandler resolves.
            registry.Add<PipeHandler>(() => new NullHandler(), ServiceKeys.Tournament.ToString());
            registry.Add<IHandReceiver>(() => new MessageReceiver());
            registry.Add<IScreenNameReceiver>(() => new AsyncMessageReceiver());
            registry.Add<ConverterBase>(() => new HandHistoryImport.HandHistoryConverter());
            registry.Add<ITextTransformer>(() => new CardTextTransformer());
            registry.Add<IHandIdentityService>(() => identityCache);
            registry.Add<CacheBase>(() => tournamentCache);
            registry.Add<IRevisionCounter>(() => revisionCounter);
            registry.Add<ICashFeedService>(() => cashFeed);
            registry.Add<ITournamentFeedService>(() => tournamentFeed);
            // Every DataBase value gets one key per output format: a value D gives "D.IPoker",
            // which writes through a new PageCache, and "D.BodogPoker", which writes through a new
            // ResultFileExporter; both keys use a new SymbolFormatter for table names.
            foreach (DataBase database in Enum.GetValues(typeof(DataBase)))
            {
                registry.Add<ITableNameResolver>(() => new SymbolFormatter(), ParserFactory.GetServiceKey(database, OutputFormat.IPoker));
                registry.Add<ITableNameResolver>(() => new SymbolFormatter(), ParserFactory.GetServiceKey(database, OutputFormat.BodogPoker));
                registry.Add<IResultWriter>(() => new PageCache(), ParserFactory.GetServiceKey(database, OutputFormat.IPoker));
                registry.Add<IResultWriter>(() => new ResultFileExporter(), ParserFactory.GetServiceKey(database, OutputFormat.BodogPoker));
            }
            // Set after all registrations; the provider hands out this one registry on every call.
            ServiceLocator.SetLocatorProvider(() => registry);
            return registry;
        }

        /// <summary>
        /// The program's service registry: a factory per service type and key.
        /// </summary>
        internal sealed class Registry : ServiceLocatorImplBase
        {
            /// <summary>
            /// A null key marks the default registration; adding the same type and key again
            /// replaces the earlier factory.
            /// </summary>
            private readonly Dictionary<Tuple<Type, string>, Func<object>> factories = new Dictionary<Tuple<Type, string>, Func<object>>();

            public void Add<TService>(Func<object> factory, string key = null)
            {
                factories[Tuple.Create(typeof(TService), key)] = factory;
            }

            protected override object DoGetInstance(Type serviceType, string key)
            {
                // An unregistered type and key pair makes the dictionary lookup throw instead of
                // yielding null.
                return factories[Tuple.Create(serviceType, key)]();
            }

            protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
            {
                // Keyed and unkeyed registrations of the type are both included; factories run as
                // the result is enumerated, so each enumeration builds new objects from the
                // factories that call new.
                return factories.Where(entry => entry.Key.Item1 == serviceType).Select(entry => entry.Value());
            }
        }
    }
}
