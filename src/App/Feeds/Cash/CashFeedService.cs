/*
 * Supplies a pipe server base with the pipe name, buffer size, retry delay, record header and
 * message sink for the cash feed. CreateSink wraps the given handler in a module tagged with the
 * tournament data type. It hands the module to whatever IHandReceiver is registered, and that
 * receiver becomes the sink. CreateProtocol builds a fresh RecordData from the cash constants on
 * each call.
 */
namespace App.Feeds.Cash
{
    using NortaZa;
    using Components;
    using CommonServiceLocator;
    using PipeServer;
    using PipeTransport;
    using Records;
    using System;

    internal class CashFeedService : PipeServerBase, ICashFeedService, IComponent, IDisposable
    {
        #region Public Properties

        public override string Name => Constants.KeyTournament;

        #endregion Public Properties

        #region Protected Methods

        protected override MessageSink CreateSink(PipeHandler handler)
        {
            var module = new PipeServerModule();
            // The handler has to be set before Initialize, because Initialize reads it back from
            // the module.
            module.SetHandler(handler);
            module.SetDataType(Constants.KeyTournament);
            var receiver = ServiceLocator.Current.GetInstance<IHandReceiver>();
            receiver.Initialize(module);
            return receiver;
        }

        protected override RecordData CreateProtocol()
        {
            var recordData = new RecordData();
            recordData.SetRecordDate(Constants.CashRecordDate);
            recordData.SetRecordAuthor(Constants.CashRecordAuthor);
            recordData.SetRecordTitle(Constants.CashRecordTitle);
            recordData.SetRecordSubtitle(Constants.CashRecordSubtitle);
            recordData.SetRecordNotes(Constants.CashRecordNotes);
            return recordData;
        }

        protected override string PipeName => Constants.CashPipeName;

        protected override uint BufferSize => 16384u;

        protected override int RetryDelay => 5000;

        #endregion Protected Methods
    }
}
