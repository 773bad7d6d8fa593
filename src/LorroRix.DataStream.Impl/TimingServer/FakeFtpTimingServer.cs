/*
 * Imitates a timing server by copying files; it speaks no network protocol. Start signals the
 * client's TimingServerReady event and then stays pending in a one-second polling loop until Stop
 * raises the shared volatile flag. SendMessage runs apart from that loop and copies a file
 * according to the message code.
 */
using NLog;
using LorroRix.IService.DataStream;
using LorroRix.ObjectData.DataStream;
using System;
using System.IO;
using System.Threading.Tasks;

namespace LorroRix.DataStream.Impl.TimingServer
{
    /// <summary>
    /// Emulates an ftp timing server: just simple file copy, no thing else.
    /// </summary>
    public class FakeFtpTimingServer : ITimingServer
    {
        private Logger _logger;
        /// <summary>
        /// Stop writes this flag and StartListeningLoop polls it, possibly on other threads.
        /// Volatile makes each poll see the latest write.
        /// </summary>
        private volatile bool _stopListeningLoop;

        public FakeFtpTimingServer(ITimingClient timingClient, SwissTimingConfig config, Logger logger)
        {
            _logger = logger;
            TimingClient = timingClient;
        }

        public ITimingClient TimingClient { get; private set; }

        public bool IsStarted { get; private set; }

        /// <summary>
        /// Returns null on success and the exception message on failure. The returned task
        /// completes only after Stop, because it awaits the polling loop.
        /// </summary>
        public async Task<string> Start(IDataStreamConfig config)
        {
            try
            {
                if (IsStarted)
                {
                    Stop();
                }
                _logger.Info("Fake Ftp Timing server started.");
                // Signalled before the loop starts, so a client waiting on the event can go on
                // while this task stays pending.
                TimingClient?.TimingServerReady.Set();

                await StartListeningLoop();

                return null;
            }
            catch (Exception ex)
            {
                _logger.Error("Starting Fake Ftp Timing server error: " + ex.Message);
                return ex.Message;
            }
            finally
            {
                // Signalled again in finally, so a waiting client is released even if an exception
                // came before the first Set.
                TimingClient?.TimingServerReady.Set();
            }
        }

        public bool Stop()
        {
            try
            {
                _stopListeningLoop = true;
                IsStarted = false;
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error("Stop Fake Ftp Timing server error: " + ex.Message);
                return false;
            }
        }

        public void SendMessage(Guid clientId, RawReplayerMessage message)
        {
            try
            {
                if (message?.Message == null)
                {
                    return;
                }

                // The payload must be a Tuple of source file path and target directory. With any
                // other type t is null, and the catch below logs the resulting exception.
                var t = message.Message as Tuple<string, string>;
                string fn = t.Item1, dir = t.Item2;
                if (string.IsNullOrWhiteSpace(fn) || !File.Exists(fn))
                {
                    return;
                }
                if (string.IsNullOrWhiteSpace(dir) || !Directory.Exists(dir))
                {
                    return;
                }

                var name = Path.GetFileName(fn);
                // Other codes are ignored. Example: with fn "in/x.xml" and dir "out",
                // ENTRY_LIST_V_ writes "out/x.xml" and Changes writes "out/Changes/x.xml". An
                // existing target is overwritten in both cases.
                switch (message.MessageCode)
                {
                    case "ENTRY_LIST_V_":
                        File.Copy(fn, Path.Combine(dir, name), true);
                        break;
                    case "Changes":
                        string changedir = Path.Combine(dir, "Changes");
                        if (!Directory.Exists(changedir))
                        {
                            Directory.CreateDirectory(changedir);
                        }
                        File.Copy(fn, Path.Combine(changedir, name), true);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Fake Ftp Timing server SendMessage error: " + ex.Message);
            }
        }

        private async Task StartListeningLoop()
        {
            try
            {
                while (!_stopListeningLoop)
                {
                    await Task.Delay(1000);
                }
            }
            catch (Exception ex)
            {
                if (!_stopListeningLoop)
                {
                    _logger.Error("Ftp Timing Server StartingListeningLoop error : " + ex.Message);
                }
            }
        }
    }
}
