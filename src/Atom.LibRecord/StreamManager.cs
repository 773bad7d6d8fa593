/*
 * Records one configured stream and exposes its stored sequences. StartAsync runs a Polly
 * wait-and-retry-forever loop in which each attempt pipes bytes from a record reader, through a
 * System.IO.Pipelines pipe, into a PcrRecordSplitter that writes record files. RecordStreamSession
 * holds the stream entity, sequences, metadata and tags, and most public members pass straight to
 * it. A one-shot timer, re-armed on every new record file, cancels an attempt that stalls, and
 * five status flags plus StatusChanged report the loop's phase. Export trims a sequence slice's
 * first and last files to byte offsets found by PCR time.
 */
using Atom.LibRecord.Exceptions;
using Atom.LibRecord.Models.Options;
using Atom.LibRecord.Models.Persistence;
using Atom.LibRecord.RecordReader;
using Atom.LibRecord.Storage;
using Atom.LibRecord.Time;
using Atom.LibRecord.Utils;
using Microsoft.Extensions.Logging;
using Polly;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipelines;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Atom.LibRecord.Models.Results;

namespace Atom.LibRecord
{
    public sealed class StreamManager : IDisposable
    {
        // dependencies
        private readonly RecordOptions _recordOptions;
        private readonly IRecordReaderFactory _recordReaderFactory;
        private readonly ILogger<StreamManager> _logger;

        // internal attributes
        private StreamEntity _stream = null!;
        /// <summary>
        /// Shared with the splitter created in each loop attempt, which receives it as a
        /// constructor argument next to the record store.
        /// </summary>
        private readonly RecordStreamSession _storeManager;
        private readonly ILoggerFactory _loggerFactory;
        private readonly IRecordStore _recordStore;
        /// <summary>
        /// Retry counter kept by ComputeRetryTime; it restarts at 1 whenever a sequence newer than
        /// _lastSequenceId appears.
        /// </summary>
        private int _retryCount;
        /// <summary>
        /// Id of the newest sequence seen at start or at the last retry, used to tell whether an
        /// attempt produced a new sequence.
        /// </summary>
        private Guid _lastSequenceId;
        private CancellationTokenSource? _cancellationTokenSource;
        private Task? _task;
        /// <summary>
        /// PCR of the last recorded data, taken from the splitter when an attempt fails and passed
        /// to CloseSequenceAsync.
        /// </summary>
        private long _lastRecordedMediaTimestamp;
        /// <summary>
        /// Created disarmed; armed with RecordingTimeout at the start of each attempt and on every
        /// new file, disarmed on stop or failure.
        /// </summary>
        private readonly Timer _recordingTimeoutTimer;
        /// <summary>
        /// Linked to the Polly execution token for the current attempt only, so the timeout can
        /// cancel one attempt without cancelling the whole loop.
        /// </summary>
        private CancellationTokenSource? _internalCancellationTokenSource;

        // events
        public event EventHandler? NewRecordFileAvailable;
        public event EventHandler? StatusChanged;

        public StreamEntity Stream => _stream;

        public StreamManager(
            RecordOptions recordOptions,
            IRecordReaderFactory recordReaderFactory,
            IRecordStore recordStore,
            ITimeProvider timeProvider,
            ILoggerFactory loggerFactory)
        {
            _recordOptions = recordOptions;
            _recordReaderFactory = recordReaderFactory;
            _loggerFactory = loggerFactory;
            _logger = _loggerFactory.CreateLogger<StreamManager>();

            _recordStore = recordStore;
            // The session receives this manager, the same store and the time provider.
            _storeManager = new RecordStreamSession(this, _recordStore, timeProvider, loggerFactory.CreateLogger<RecordStreamSession>());
            // Both due time and period are Infinite, so the timer does not fire until
            // ResetRecordingTimeoutTimer arms it.
            _recordingTimeoutTimer = new Timer(OnRecordingTimeoutReached, null, Timeout.Infinite, Timeout.Infinite);
        }

        #region public methods

        /// <summary>
        /// Sets the stream and hands it to the session to synchronize; this or InitFromFileAsync
        /// must run before StartAsync, or the loop throws InvalidOperationException.
        /// </summary>
        public async Task InitNewAsync(StreamEntity stream)
        {
            _stream = stream;
            await _storeManager.SynchronizeAsync(stream).ConfigureAwait(false);
        }

        public async Task InitFromFileAsync()
        {
            // Loads the stream entity from the session instead of taking one from the caller.
            _stream = await _storeManager.GetEntryAsync().ConfigureAwait(false);
        }

        public async Task StartAsync()
        {
            // A second call while starting or running does nothing, so only one loop task exists
            // at a time.
            if (IsRunning || IsStarting)
            {
                return;
            }

            _logger.LogInformation("Launching stream");
            IsStarting = true;
            IsWaitingRetry = false;
            IsRecordingOk = false;
            IsStopping = false;

            OnStatusChanged();

            try
            {
                await _storeManager.InitializeAsync().ConfigureAwait(false);
                var sequences = GetRecordSequences();
                if (sequences.Length != 0)
                {
                    // Seeds the retry counter's reference so the first failure is not mistaken for
                    // progress on an older sequence.
                    _lastSequenceId = sequences.Last().Id;
                }

                // A source left from an earlier run is disposed before replacement.
                _cancellationTokenSource?.Dispose();
                _cancellationTokenSource = new CancellationTokenSource();
                // The task is stored but not awaited: the loop keeps running in the background and
                // StopAsync awaits it later. Every exception is retried with delays from
                // ComputeRetryTime, so the task only ends by cancellation.
                _task = Policy
                    .Handle<Exception>()
                    .WaitAndRetryForeverAsync(ComputeRetryTime, RetryCallback)
                    .ExecuteAsync(ExecuteRecordLoopAsync, _cancellationTokenSource.Token);

                // Configuration is saved and IsRunning set only after the loop task has been
                // launched.
                await _storeManager.SaveConfigurationAsync().ConfigureAwait(false);
                SetIsRunning(true);
            }
            catch (Exception e)
            {
                _logger.LogError($"Stream failed to start: {e.Message}");
                // On failure IsStarting is cleared and status raised before rethrowing, so
                // listeners do not see a stuck starting state.
                SetIsStarting(false);
                OnStatusChanged();
                throw;
            }

            OnStatusChanged();
        }

        public async Task StopAsync()
        {
            if (IsRunning)
            {
                _logger.LogInformation("Stopping stream");
                // IsStopping tells RetryCallback that the coming OperationCanceledException is a
                // requested stop rather than a failure.
                IsStopping = true;
                StopRecordingTimeoutTimer();
                _cancellationTokenSource?.Cancel();
            }
            else
            {
                return;
            }
            
            try
            {
                // Waits for the cancelled loop; its exception is swallowed since the loop and
                // RetryCallback log failures.
                await _task!.ConfigureAwait(false);
            }
            catch (Exception)
            {
                /* LOGGED BEFORE */
            }

            // Runs after the loop has ended, so _lastRecordedMediaTimestamp holds the PCR captured
            // in the loop's catch block.
            await _storeManager.CloseSequenceAsync(_lastRecordedMediaTimestamp).ConfigureAwait(false);
            _cancellationTokenSource?.Dispose();
            _cancellationTokenSource = null;

            _logger.LogInformation("Stream stopped");
            // All five flags are cleared together before the single status notification.
            SetIsRunning(false);
            SetIsStarting(false);
            SetIsWaitingRetry(false);
            SetIsRecordingOk(false);
            SetIsStopping(false);
            OnStatusChanged();
        }

        public Task ExportAsync(Stream outputStream, Guid sequenceId, DateTime? beginTime, DateTime? endTime, CancellationToken cancellationToken = default(CancellationToken))
        {
            return CopyRecordSequenceAsync(outputStream, sequenceId, beginTime, endTime, cancellationToken);
        }

        public async Task DeleteSequenceAsync(Guid sequenceId)
        {
            var removedSequence = _storeManager.GetSequence(sequenceId);

            // A sequence with no LastDateTime is treated as still open, so recording is stopped
            // before it is removed; closed sequences are removed without stopping.
            if (IsRunning && removedSequence.LastDateTime == null)
            {
                await StopAsync().ConfigureAwait(false);
            }

            await _storeManager.RemoveAsync(sequenceId).ConfigureAwait(false);
        }

        // storeManager
        public Task UpdateAsync(StreamEntity model)
        {
            return _storeManager.UpdateEntryAsync(model);
        }

        public async Task AddOrUpdateMetadataListAsync(Guid sequenceId, MetadataEntity[] metadataModels)
        {
            await _storeManager.AddMetadataSelectorsAsync(sequenceId, metadataModels).ConfigureAwait(false);
        }

        public MetadataEntity[] GetAllMetadata(Guid sequenceId)
        {
            return _storeManager.GetMedataList(sequenceId);
        }
        
        public MetadataEntity? GetMetadata(Guid sequenceId, Guid metadataId)
        {
            return _storeManager.GetMetadata(sequenceId, metadataId);
        }

        public async Task DeleteMetadataListAsync(Guid sequenceId, Guid[] metadataIds)
        {
            await _storeManager.RemoveMetadataSelectorsAsync(sequenceId, metadataIds).ConfigureAwait(false);
        }

        public async Task ClearMetadataAsync(Guid sequenceId)
        {
            await _storeManager.ClearMetadataAsync(sequenceId).ConfigureAwait(false);
        }
        public Task SetTagAsync(string tag)
        {
            return _storeManager.AddTagAsync(tag);
        }
        
        public Task UnsetTagAsync(string tag)
        {
            return _storeManager.RemoveTagAsync(tag);
        }

        public void Dispose()
        {
            _storeManager?.Dispose();
            _cancellationTokenSource?.Dispose();
        }
        
        #endregion public methods

        #region private helpers
        
        /// <summary>
        /// Called by Polly before each wait. It uses its own counter rather than Polly's retryCount
        /// so that progress resets the delay: with AttemptsBeforeLongRetry = 3 and no new sequence,
        /// waits 1 to 3 use ShortRetryTime and wait 4 onward LongRetryTime; if a new sequence
        /// appeared since the last retry, the counter returns to 1.
        /// </summary>
        private TimeSpan ComputeRetryTime(int retryCount)
        {
            var sequences = GetRecordSequences();

            if (sequences.Length == 0 || sequences.Last().Id == _lastSequenceId)
            {
                _retryCount++;
            }
            else
            {
                _retryCount = 1;
                _lastSequenceId = sequences.Last().Id;
            }

            return _retryCount <= _recordOptions.AttemptsBeforeLongRetry ? 
                TimeSpan.FromSeconds(_recordOptions.ShortRetryTime) : 
                TimeSpan.FromSeconds(_recordOptions.LongRetryTime);
        }

        /// <summary>
        /// Polly runs this before each wait. When StopAsync cancels, the cancellation arrives here
        /// with IsStopping set and is only logged.
        /// </summary>
        private void RetryCallback(Exception exception, TimeSpan delay)
        {
            StopRecordingTimeoutTimer();

            if (exception is OperationCanceledException && IsStopping)
            {
                _logger.LogInformation("Stream recording cancelled");
                return;
            }

            // A closed reader is logged as a warning without closing the sequence; any other
            // exception closes it at the last recorded PCR first.
            if (exception is ReaderClosedException)
            {
                _logger.LogWarning(string.Format("Stream closed, retrying in {0} seconds", delay.TotalSeconds));
            }
            else
            {
                _storeManager.CloseSequenceAsync(_lastRecordedMediaTimestamp).ConfigureAwait(false);
                _logger.LogWarning(string.Format("Stream failure, retrying in {0} seconds", delay.TotalSeconds), exception);
            }

            // Shows the retry phase: not starting, not recording, waiting.
            SetIsWaitingRetry(true);
            SetIsStarting(false);
            SetIsRecordingOk(false);
            OnStatusChanged();
        }
        
        #endregion private helpers
        
        
        #region record sequences

        public SequenceResult[] GetRecordSequences() => _storeManager.GetSequenceProperties();
        public SequenceResult GetRecordingSequence() => _storeManager.GetCurrentSequenceProperties();
        public SequenceResult GetLastRecordedSequence() => _storeManager.GetLastSequenceProperties();
        public int GetSequencesCount() => _storeManager.GetSequenceCount();
        public Guid? GetCurrentSequenceId() => _storeManager.GetCurrentSequenceId();
        public int GetSequenceFilesCount(Guid sequenceId) => _storeManager.GetSequenceFileCount(sequenceId);
        public int GetTotalFilesCount() => _storeManager.GetFileTotalCount();

        #endregion record sequences
        
        public async Task<GetFileResult> GetFileAsync(Guid sequenceId, string filename, CancellationToken cancellationToken)
        { 
            var fileNumber = filename.FileNameToFileNumber();
            return await _storeManager.OpenReadRecordFileAsync(sequenceId, fileNumber, cancellationToken).ConfigureAwait(false);
        }

        public Task<SequenceSliceResult> SliceRecordSequenceAsync(Guid sequenceId, DateTime? beginTime, DateTime? endTime, CancellationToken cancellationToken = default)
        {
            return _storeManager.ReadSequenceSliceAsync(sequenceId, beginTime, endTime, cancellationToken);
        }

        private async Task CopyRecordSequenceAsync(Stream outputStream, Guid sequenceId, DateTime? beginTime, DateTime? endTime, CancellationToken cancellationToken)
        {
            // The slice is disposed when the copy ends.
            using var recordSequenceFileInfo = await SliceRecordSequenceAsync(sequenceId, beginTime, endTime, cancellationToken);
            // Reused for every read; each read asks for at most the buffer size or the bytes still
            // owed for the current file.
            var buffer = new byte[81920];

            // Returns one segment per file in RecordFiles order, so index item matches
            // RecordFiles[item].
            var getSequenceOffsetsTrimResult = await GetSequenceOffsetsTrimAsync(recordSequenceFileInfo, beginTime, endTime, cancellationToken);

            for (var item = 0; item < getSequenceOffsetsTrimResult.Count; item++)
            {
                using (var sourceStream = recordSequenceFileInfo.OpenFile(recordSequenceFileInfo.RecordFiles[item]))
                {
                    if (getSequenceOffsetsTrimResult[item].Beginning > 0)
                    {
                        // Only a trimmed first file has a nonzero Beginning; other files are read
                        // from their start.
                        sourceStream.Seek(getSequenceOffsetsTrimResult[item].Beginning, SeekOrigin.Begin);
                    }

                    var bytesCopied = 0L;

                    // Copies exactly the segment's Length in bytes, counting what each ReadAsync
                    // returns.
                    while (bytesCopied < getSequenceOffsetsTrimResult[item].Length)
                    {
                        var read = await sourceStream.ReadAsync(buffer, 0, (int)Math.Min(buffer.Length, getSequenceOffsetsTrimResult[item].Length - bytesCopied), cancellationToken);
                        bytesCopied += read;
                        await outputStream.WriteAsync(buffer, 0, read, cancellationToken);
                    }

                    sourceStream.Close();
                }
            }
        }
        
        /// <summary>
        /// Builds one segment per file covering the whole file, then narrows only the first file's
        /// start and the last file's end when the requested times fall inside them; a null time
        /// keeps the full file.
        /// </summary>
        private async Task<List<RecordSegment>> GetSequenceOffsetsTrimAsync(SequenceSliceResult sequenceSlice, DateTime? beginTime, DateTime? endTime, CancellationToken cancellationToken)
        {
            var firstFile = sequenceSlice.RecordFiles.First();
            var lastFile = sequenceSlice.RecordFiles.Last();

            var perFileTrimOffsets = sequenceSlice.RecordFiles.Select(x => sequenceSlice.GetFileInfo(x).Length).Select(size => new RecordSegment(0, size, size)).ToList();
            var useFullFirstFile = beginTime == null || beginTime <= firstFile.Begin;
            var useFullLastFile = endTime == null || endTime >= lastFile.End;

            if (!useFullFirstFile)
            {
                // beginFileOffset is in bytes on the file
                using var beginInputStream = sequenceSlice.OpenFile(firstFile);
                // Target PCR is the file's first PCR plus the time from the file's Begin to
                // beginTime in microseconds; for example, beginTime two seconds after Begin aims
                // two million microseconds past BeginPcrMicroSec.
                var firstFileOffset = firstFile.BeginPcrMicroSec + (beginTime!.Value - firstFile.Begin).Ticks / DateTimeExtensions.TicksPerMicrosecond;
                var beginFileOffset = await MpegHelper.FindOffsetOfPcrMicrosecondAsync(beginInputStream, firstFileOffset, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                // Only the start moves; the end stays at the full file size here and is cut by the end
                // step when this is also the last file.
                perFileTrimOffsets[0] = new RecordSegment(beginFileOffset, perFileTrimOffsets[0].FullLength, perFileTrimOffsets[0].FullLength);
            }

            if (!useFullLastFile)
            {
                // endFileOffset is in bytes on the file
                using var endInputStream = sequenceSlice.OpenFile(lastFile);
                // Same conversion as for the first file, measured from the last file's Begin to
                // endTime.
                var lastFileOffset = lastFile.BeginPcrMicroSec + (endTime!.Value - lastFile.Begin).Ticks / DateTimeExtensions.TicksPerMicrosecond;
                var endFileOffset = await MpegHelper.FindOffsetOfPcrMicrosecondAsync(endInputStream, lastFileOffset, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                var lastIndex = perFileTrimOffsets.Count - 1;
                // Keeps any Beginning already set by the first-file step, which matters when the
                // slice holds a single file.
                perFileTrimOffsets[lastIndex] = new RecordSegment(perFileTrimOffsets[lastIndex].Beginning, endFileOffset, perFileTrimOffsets[lastIndex].FullLength);
            }

            return perFileTrimOffsets;
        }

        /// <summary>
        /// Called for each finished record file. It re-arms the stall timeout, marks recording as
        /// OK and clears the starting and retry flags, then raises StatusChanged before
        /// NewRecordFileAvailable.
        /// </summary>
        public void OnNewRecordFileAvailable()
        {
            ResetRecordingTimeoutTimer();

            // Only the change into the OK state is logged, not every file.
            if (!IsRecordingOk)
            {
                _logger.LogInformation("Stream connection OK {StreamId}");
            }

            SetIsStarting(false);
            SetIsWaitingRetry(false);
            SetIsRecordingOk(true);

            OnStatusChanged();

            NewRecordFileAvailable?.Invoke(this, EventArgs.Empty);
        }

        private void OnStatusChanged()
        {
            StatusChanged?.Invoke(this, EventArgs.Empty);
        }
        
        private void StopRecordingTimeoutTimer()
        {
            _recordingTimeoutTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }
        
        private void ResetRecordingTimeoutTimer()
        {
            _recordingTimeoutTimer.Change(_recordOptions.RecordingTimeout, Timeout.Infinite);
        }
        
        /// <summary>
        /// The status flags have private setters; the Set methods and StartAsync are the only
        /// writers, and every change is followed by OnStatusChanged.
        /// </summary>
        public bool IsRunning { get; private set; }
        private void SetIsRunning(bool value)
        {
            IsRunning = value;
        }
        
        public bool IsStarting { get; private set; }
        private void SetIsStarting(bool value)
        {
            IsStarting = value;
        }
        
        public bool IsWaitingRetry { get; private set; }
        private void SetIsWaitingRetry(bool value)
        {
            IsWaitingRetry = value;
        }
        
        public bool IsRecordingOk { get; private set; }
        private void SetIsRecordingOk(bool value)
        {
            IsRecordingOk = value;
        }
        
        public bool IsStopping { get; private set; }
        private void SetIsStopping(bool value)
        {
            IsStopping = value;
        }

        /// <summary>
        /// Runs on a timer thread when no new file arrived within RecordingTimeout. Cancelling the
        /// attempt's linked source ends reader and splitter, and the policy retries without
        /// IsStopping being set.
        /// </summary>
        private void OnRecordingTimeoutReached(object? _)
        {
            _logger.LogWarning("Stream timeout on {StreamUrl}");
            _internalCancellationTokenSource?.Cancel();
        }
        
        private async Task ExecuteRecordLoopAsync(CancellationToken token)
        {
            // Thrown inside the policy, so a missing stream is retried like any other failure.
            if (_stream == null!)
            {
                throw new InvalidOperationException("No stream is configured for this process");
            }

            try
            {
                using (var linkedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(token))
                {
                    // Published so the timeout callback can cancel this attempt; cleared in the
                    // finally when the attempt ends.
                    _internalCancellationTokenSource = linkedTokenSource;
                    PcrRecordSplitter? recordManager = null;
                    // Reset per attempt so a failure before any data does not reuse an earlier
                    // attempt's PCR.
                    _lastRecordedMediaTimestamp = 0;

                    try
                    {
                        _logger.LogInformation("Starting stream record");
                        _logger.LogTrace($"Stream settings: Name={_stream.Name}, Url={_stream.StreamUrl}, Id={_stream.Id}");
                            
                        var inputRecordReader = _recordReaderFactory.Create(_stream);
                            
                        recordManager = new PcrRecordSplitter(
                            _recordOptions.MaxFileDuration, 
                            _recordStore, 
                            _storeManager, 
                            _loggerFactory.CreateLogger<PcrRecordSplitter>());

                        var pipe = new Pipe();
                            
                        // A retry attempt leaves the waiting state here; IsRecordingOk turns true
                        // only when the first new file arrives.
                        if (IsWaitingRetry)
                        {
                            SetIsWaitingRetry(false);
                            SetIsRecordingOk(false);
                            OnStatusChanged();
                        }

                        // Arms the stall timeout before data flows, so a source that never sends
                        // anything is still cancelled.
                        ResetRecordingTimeoutTimer();
                            
                        // Reader fills the pipe and the splitter drains it; both watch the
                        // attempt's token, so a stop or timeout ends both.
                        await Task.WhenAll(
                            inputRecordReader.ExecuteAsync(pipe.Writer, _internalCancellationTokenSource.Token),
                            recordManager.CopyPacketsAsync(pipe.Reader, _internalCancellationTokenSource.Token)
                        ).ConfigureAwait(false);
                    }
                    catch (Exception e)
                    {
                        if (recordManager != null)
                        {
                            // Keeps the last PCR so the sequence can be closed at the correct
                            // media time by RetryCallback or StopAsync.
                            _lastRecordedMediaTimestamp = recordManager.LastPcr;
                        }
                     
                        StopRecordingTimeoutTimer();

                        switch (e)
                        {
                            case OperationCanceledException _:
                                // Cancellation is rethrown without logging so the policy and
                                // RetryCallback decide how to report it.
                                throw;
                            case ReaderClosedException _:
                                _logger.LogDebug("Stream closed", e);
                                break;
                            default:
                                _logger.LogError("Stream failure", e);
                                break;
                        }
                        _internalCancellationTokenSource.Cancel();
                        throw;
                    }
                }
            }
            finally
            {
                _internalCancellationTokenSource = null;
            }
        }
    }
}
