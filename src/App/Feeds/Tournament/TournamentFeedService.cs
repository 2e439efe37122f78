using NortaZa;
using Components;
using CommonServiceLocator;
using PipeServer;
using PipeTransport;
using Records;
using System;

namespace App.Feeds.Tournament
{
    /// <summary>
    /// Pipe server whose messages go to the screen-name receiver, not to hand receiving.
    /// </summary>
    internal class TournamentFeedService : PipeServerBase, ITournamentFeedService, IComponent, IDisposable
    {
        public override string Name => Constants.KeyTournament;
        protected override MessageSink CreateSink(PipeHandler handler)
        {
            PipeServerModule configuration = new PipeServerModule();
            configuration.SetHandler(handler);
            configuration.SetDataType(Constants.KeyTournament);
            IScreenNameReceiver subscriber = ServiceLocator.Current.GetInstance<IScreenNameReceiver>();
            subscriber.Initialize(configuration);
            return subscriber;
        }
        protected override RecordData CreateProtocol()
        {
            return null;
        }
        /// <summary>
        /// Resolves the handler by the Tournament service key and initializes it with null record
        /// data, since CreateProtocol returns null. That handler must accept null.
        /// </summary>
        protected override void InitializeHandler()
        {
            RecordData database = CreateProtocol();
            _dataOutputWriter = ServiceLocator.Current.GetInstance<PipeHandler>(ServiceKeys.Tournament.ToString());
            _dataOutputWriter.Initialize(database);
        }
        protected override string PipeName => Constants.KeyMMDatabaseTournamentPath;
        protected override uint BufferSize => 16384u;
        protected override int RetryDelay => 5000;
    }
}
