/*
 * Sets up the tournament pipe server, whose message sink is the registered IScreenNameReceiver. It
 * overrides InitializeHandler to resolve the output PipeHandler by the tournament service key and
 * initialize it with CreateProtocol's result, which here is always null.
 */
using NortaZa;
using Components;
using CommonServiceLocator;
using PipeServer;
using PipeTransport;
using Records;
using System;

namespace App.Feeds.Tournament
{
    internal class TournamentFeedService : PipeServerBase, ITournamentFeedService, IComponent, IDisposable
    {
        public override string Name => Constants.KeyTournament;
        protected override MessageSink CreateSink(PipeHandler handler)
        {
            PipeServerModule module = new PipeServerModule();
            module.SetHandler(handler);
            module.SetDataType(Constants.KeyTournament);
            // The receiver reads the handler from the module in Initialize, so SetHandler has to
            // come first.
            IScreenNameReceiver receiver = ServiceLocator.Current.GetInstance<IScreenNameReceiver>();
            receiver.Initialize(module);
            return receiver;
        }
        protected override RecordData CreateProtocol()
        {
            return null;
        }
        protected override void InitializeHandler()
        {
            RecordData recordData = CreateProtocol();
            _dataOutputWriter = ServiceLocator.Current.GetInstance<PipeHandler>(ServiceKeys.Tournament.ToString());
            _dataOutputWriter.Initialize(recordData);
        }
        protected override string PipeName => Constants.TournamentPipeName;
        protected override uint BufferSize => 16384u;
        protected override int RetryDelay => 5000;
    }
}
