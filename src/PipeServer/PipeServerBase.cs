using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Threading;
using App;
using CommonServiceLocator;
using Components;
using Diagnostics2;
using Errors;
using PipeTransport;
using Records;

namespace PipeServer
{
    /// <summary>
    /// A named-pipe server on a background thread. It serves one client at a time, gives each
    /// connection a new sink and hands the sink every message: a message is its UTF-8 bytes
    /// followed by one NUL byte. After an error it logs, waits RetryDelay and serves again.
    /// </summary>
    internal abstract class PipeServerBase : IComponent, IDisposable
    {
        protected PipeHandler _dataOutputWriter;

        private volatile bool isActive;
        private EventHandler stateChanged;
        private NamedPipeServerStream pipe;
        private NamedPipeServerStream connection;
        private Thread thread;

        public abstract string Name { get; }

        protected abstract string PipeName { get; }

        protected abstract uint BufferSize { get; }

        protected abstract int RetryDelay { get; }

        protected abstract MessageSink CreateSink(PipeHandler handler);

        protected abstract RecordData CreateProtocol();

        /// <summary>
        /// Resolves the default pipe handler and initializes it with this feed's record data.
        /// </summary>
        protected virtual void InitializeHandler()
        {
            _dataOutputWriter = ServiceLocator.Current.GetInstance<PipeHandler>();
            _dataOutputWriter.Initialize(CreateProtocol());
        }

        public bool GetIsActive() => isActive;

        public void AddStateChanged(EventHandler handler) => stateChanged += handler;

        public void RemoveStateChanged(EventHandler handler) => stateChanged -= handler;

        public void Start()
        {
            if (isActive)
            {
                return;
            }
            isActive = true;
            pipe = null;
            thread = new Thread(Serve) { IsBackground = true, Name = PipeName };
            thread.Start();
            stateChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Disposing the connection ends a read; a client of its own ends the wait for a client (a
        /// pipe disposed while it waits can crash Mono's runtime).
        /// </summary>
        public void Stop()
        {
            if (!isActive)
            {
                return;
            }
            isActive = false;
            connection?.Dispose();
            try
            {
                using (NamedPipeClientStream client = new NamedPipeClientStream(".", PipeName, PipeDirection.Out))
                {
                    client.Connect(1000);
                }
            }
            catch (TimeoutException)
            {
                // The loop was not waiting for a client.
            }
            thread.Join(RetryDelay);
            pipe?.Dispose();
            Log2.Info(LogSource.GetCurrentMethod(), "Stopped serving pipe " + PipeName);
            stateChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose() => Stop();

        private void Serve()
        {
            while (isActive)
            {
                try
                {
                    pipe = pipe ?? NewPipe();
                    Log2.Info(LogSource.GetCurrentMethod(), "Listening on pipe " + PipeName);
                    pipe.WaitForConnection();
                    using (connection = pipe)
                    {
                        pipe = null;
                        if (!isActive)
                        {
                            return;
                        }
                        // The next instance keeps the pipe open, so a client that connects now
                        // waits for it instead of being dropped with this one.
                        pipe = NewPipe();
                        InitializeHandler();
                        using (MessageSink sink = CreateSink(_dataOutputWriter))
                        {
                            _dataOutputWriter.OnConnected();
                            Receive(sink);
                            _dataOutputWriter.OnDisconnected();
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (!isActive)
                    {
                        return;
                    }
                    Log2.Error(LogSource.GetCurrentMethod(), this, "Pipe " + PipeName + " failed; serving again in " + RetryDelay + " ms.", ex);
                    pipe?.Dispose();
                    pipe = null;
                    Thread.Sleep(RetryDelay);
                }
            }
        }

        private NamedPipeServerStream NewPipe()
        {
            return new NamedPipeServerStream(PipeName, PipeDirection.In, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte);
        }

        private void Receive(MessageSink sink)
        {
            byte[] buffer = new byte[BufferSize];
            List<byte> message = new List<byte>();
            int count;
            while ((count = connection.Read(buffer, 0, buffer.Length)) > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    if (buffer[i] != 0)
                    {
                        message.Add(buffer[i]);
                        continue;
                    }
                    sink.HandleMessage(message.ToArray());
                    message.Clear();
                }
            }
            // A last message that the client closed without its NUL.
            if (message.Count > 0)
            {
                sink.HandleMessage(message.ToArray());
            }
        }
    }
}
