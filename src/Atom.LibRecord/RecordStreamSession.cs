/*
 * Keeps one recorded stream's configuration (its sequences, files, tags and metadata) in memory
 * and writes it back through the record store after every change. Each public operation first
 * takes a single-slot semaphore, so configuration edits and read requests run one at a time; each
 * one throws InvalidOperationException when no configuration is loaded. Writers call
 * CutSequenceAsync to open a sequence, AppendRecordPackageAsync for each new file, and
 * CloseSequenceAsync to fix its end PCR. Readers get file or slice results wrapped in time-bounded
 * read locks, which are tracked in a separate list until UnlockHandler removes them.
 */
using Atom.LibRecord;
using Atom.LibRecord.Exceptions;
using Atom.LibRecord.Models.Internal;
using Atom.LibRecord.Models.Persistence;
using Atom.LibRecord.Models.Results;
using Atom.LibRecord.Storage;
using Atom.LibRecord.Time;
using Atom.LibRecord.Utils;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

internal sealed partial class RecordStreamSession : IDisposable
{
    /// <summary>
    /// Initial count of one makes this an async mutex; every method except UnlockHandler and
    /// Dispose awaits it and releases it in a finally block.
    /// </summary>
    private readonly SemaphoreSlim _readWriteSemaphore = new(1);
    /// <summary>
    /// Guarded by its own lock rather than the semaphore, because UnlockHandler removes entries
    /// without taking the semaphore.
    /// </summary>
    private readonly List<RecordLock> _readLocks = [];
    /// <summary>
    /// The loaded stream configuration that every method reads, edits and saves; null means nothing
    /// is loaded and every operation fails.
    /// </summary>
    private StreamConfigurationEntity? _storeItem;
    private readonly ILogger<RecordStreamSession> _logger;
    private readonly IRecordStore _recordStore;
    private readonly ITimeProvider _timeProvider;
    private readonly StreamManager _manager;


    public RecordStreamSession(
        StreamManager manager,
        IRecordStore store,
        ITimeProvider timeProvider,
        ILogger<RecordStreamSession> logger)
    {
        _manager = manager;
        _logger = logger;
        _recordStore = store;
        _timeProvider = timeProvider;
    }


    /// <summary>
    /// Repairs sequences left open after a restart and saves the result. Sequences with no files
    /// are dropped. For a recording sequence, the end PCR is read from its last file; if that
    /// fails, it falls back to the previous file.
    /// </summary>
    internal async Task InitializeAsync()
    {
        await _readWriteSemaphore.WaitAsync().ConfigureAwait(false);
        try
        {
            if (_storeItem is null)
            {
                throw new InvalidOperationException("Stream configuration not found.");
            }
            _logger.LogDebug("Initializing StreamRecord.");

            var toRemove = new List<RecordSequenceEntity>();
            foreach (var sequence in _storeItem.Sequences)
            {
                // Sequences are collected and removed after the loop, because removing them from
                // the collection while enumerating it would throw.
                if (!sequence.Files.Any()) toRemove.Add(sequence);
                else if (sequence.IsRecording())
                {
                    // in stream sequence is continuing from last sequence, check invalidations
                    try
                    {
                        // first, try to get pcr from last file, otherwise fall back to the previous file
                        var fileIndex = sequence.FirstFileNumber + sequence.Files.Count - 1;
                        // File numbers are global, so the last file is FirstFileNumber plus count
                        // minus one; e.g. FirstFileNumber 5 with 3 files gives file 7.
                        long? pcrUs;
                        using (var stream = _recordStore.OpenRecordFileRead(fileIndex))
                            pcrUs = MpegHelper.FindLastPcrMicrosecond(stream);
                        // No PCR found: the last file is deleted from the store and from the
                        // configuration, and the previous file is read instead.
                        if (pcrUs is null)
                        {
                            _logger.LogError("StreamRecord sequence {SequenceId}, file {Index} is not available on disk. Deleting file.", sequence.Id, fileIndex);
                            _recordStore.DeleteRecordFile(fileIndex);
                            // A single unreadable file leaves nothing to fall back on, so the
                            // whole sequence is dropped.
                            if (sequence.Files.Count == 1)
                            {
                                toRemove.Add(sequence);
                                _logger.LogError("StreamRecord sequence {SequenceId} contains only one file. Sequence marked for archival.", sequence.Id);
                                continue; // nothing to do with this sequence anymore
                            }
                            // remove last file from configuration and grab the previous file instead
                            sequence.Files.RemoveAt(sequence.Files.Count - 1);
                            fileIndex--;
                            using (var stream = _recordStore.OpenRecordFileRead(fileIndex))
                                pcrUs = MpegHelper.FindLastPcrMicrosecond(stream);
                            // Both files unreadable: the sequence is kept but LastPcrMicroSec
                            // stays unset.
                            if (pcrUs is null)
                            {
                                _logger.LogCritical("StreamRecord sequence {SequenceId}, recording configuration contains invalid files and cannot be used.", sequence.Id);
                                continue; // nothing to do with this sequence anymore
                            }
                        }
                        // PCR clamp: a last PCR below the first PCR of the current last file would
                        // give that file a negative span. With first PCR 9,000,000 and a found PCR
                        // of 8,500,000, the stored value becomes 9,000,000.
                        _logger.LogWarning("StreamRecord sequence {SequenceId} is active, using pcr coordinates for invalidation.", sequence.Id);
                        // verify that pcr is greater or equal first pcr of the last file...
                        if (pcrUs < sequence.Files.Last().FirstPcrMicroSec)
                        {
                            _logger.LogWarning("StreamRecord almost freezed sequence, limiting validity reach to file {LastFile}", fileIndex);
                            // ...otherwise use first pcr
                            pcrUs = sequence.Files.Last().FirstPcrMicroSec;
                        }

                        // This is the same end value that CloseSequenceAsync writes.
                        sequence.LastPcrMicroSec = pcrUs;
                    }
                    catch (Exception)
                    {
                        // Any exception while probing, such as a file that cannot be opened, drops
                        // the whole sequence rather than aborting initialisation.
                        toRemove.Add(sequence);
                        _logger.LogError("StreamRecord sequence {SequenceId} contains invalid data. Sequence marked for archival.", sequence.Id);
                    }
                }
            }

            // remove unavailable sequences
            foreach (var item in toRemove)
                _storeItem.Sequences.Remove(item);

            // Saves even when nothing changed, so the removals and trimmed file lists are
            // persisted together.
            await _recordStore.SaveStreamConfigurationAsync(_storeItem).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            // The error is logged and rethrown, so callers still see the failure; the finally
            // block still releases the semaphore.
            _logger.LogError("Error initializing StreamRecord: {Message}", ex.Message);
            throw;
        }
        finally
        {
            _readWriteSemaphore.Release();
        }
    }

    /// <summary>
    /// Removes a sequence and its record files by the sequence identifier
    /// </summary>
    internal async Task RemoveAsync(Guid id)
    {
        await _readWriteSemaphore.WaitAsync().ConfigureAwait(false);
        try
        {
            if (_storeItem is null)
            {
                throw new InvalidOperationException("Stream configuration not found.");
            }
            // An unknown id does nothing and saves nothing.
            var item = _storeItem.Sequences.FirstOrDefault(x => x.Id == id);
            if (item is not null)
            {
                // remove sequence and all files

                for (int i = item.FirstFileNumber; i < item.FirstFileNumber + item.Files.Count; i++)
                {
                    try
                    {
                        _recordStore.DeleteRecordFile(i);
                    }
                    catch (Exception ex)
                    {
                        // A failed file deletion is logged and skipped, so the sequence is still
                        // removed from the configuration and saved.
                        _logger.LogWarning(ex, "Error removing record file for sequence {SequenceId}", i);
                    }
                }
                _storeItem.Sequences.Remove(item);

                await _recordStore.SaveStreamConfigurationAsync(_storeItem).ConfigureAwait(false);
            }
        }
        catch (Exception ex)
        {
            _logger.LogError("Error removing sequence: {Message}", ex.Message);
            throw;
        }
        finally
        {
            _readWriteSemaphore.Release();
        }
    }

    internal async Task AddTagAsync(string tag)
    {
        await _readWriteSemaphore.WaitAsync().ConfigureAwait(false);
        try
        {
            if (_storeItem is null)
            {
                throw new InvalidOperationException("Stream configuration not found.");
            }
            // Duplicate tags are ignored and cause no save.
            if (_storeItem.Stream.Tags.Contains(tag)) return;
            _storeItem.Stream.Tags.Add(tag);
            await _recordStore.SaveStreamConfigurationAsync(_storeItem).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            _logger.LogError("Error adding tag: {Message}", ex.Message);
            throw;
        }
        finally
        {
            _readWriteSemaphore.Release();
        }
    }

    internal async Task RemoveTagAsync(string tag)
    {
        await _readWriteSemaphore.WaitAsync().ConfigureAwait(false);
        try
        {
            if (_storeItem is null)
            {
                throw new InvalidOperationException("Stream configuration not found.");
            }
            // Saves even when the tag was not present.
            _storeItem.Stream.Tags.Remove(tag);
            await _recordStore.SaveStreamConfigurationAsync(_storeItem).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            _logger.LogError("Error removing tag: {Message}", ex.Message);
            throw;
        }
        finally
        {
            _readWriteSemaphore.Release();
        }
    }

    internal async Task SaveConfigurationAsync()
    {
        await _readWriteSemaphore.WaitAsync().ConfigureAwait(false);
        try
        {
            if (_storeItem is null)
            {
                throw new InvalidOperationException("Stream configuration not found.");
            }
            await _recordStore.SaveStreamConfigurationAsync(_storeItem).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            _logger.LogError("Error saving configuration: {Message}", ex.Message);
            throw;
        }
        finally
        {
            _readWriteSemaphore.Release();
        }
    }

    /// <summary>
    /// Starts a new record file in the newest sequence and returns its global file number.
    /// Sequences.Last() throws when there are no sequences, so CutSequenceAsync must have run
    /// first.
    /// </summary>
    internal async Task<int> AppendRecordPackageAsync(long referenceMicroSec, bool rollover = false)
    {
        await _readWriteSemaphore.WaitAsync().ConfigureAwait(false);
        try
        {
            if (_storeItem is null)
            {
                throw new InvalidOperationException("Stream configuration not found.");
            }
            var lastSequence = _storeItem.Sequences.Last();
            // add new file to queue and start writing to it
            _storeItem.LastFileNumber++;
            // The new file takes the incremented LastFileNumber. Because a sequence's
            // FirstFileNumber is set to LastFileNumber plus one, files stay contiguous, e.g.
            // FirstFileNumber 10 gets files 10, 11, 12.
            lastSequence.Files.Add(new RecordFileEntity
            {
                FirstPcrMicroSec = referenceMicroSec,
            });
            // On a PCR rollover, the file number is recorded, and a metadata entry marks the time
            // at which the clock wrapped.
            if (rollover)
            {
                // add rollover metadata to sequence
                lastSequence.RolloverFiles.Add(_storeItem.LastFileNumber);
                // The reference time is shifted by the number of rollovers recorded so far,
                // including this one. The sequence time adds the new file's first PCR to that
                // reference.
                var referenceTime = lastSequence.FirstPcrReference.AddPcrRollovers(lastSequence.RolloverFiles.Count);
                var sequenceTime = referenceTime.AddMicroseconds(referenceMicroSec);
                var metadata = new MetadataEntity
                {
                    Id = Guid.NewGuid(),
                    Type = "urn:atom:rollover",
                    Data = JObject.FromObject(new MetadataTimeRangeEntity<DateTime>(sequenceTime)).ToString(Formatting.None),
                    Timestamp = referenceTime,
                    TimestampEnd = null,
                    IsLocked = false
                };
                lastSequence.MetadataList.Add(metadata);
            }

            await _recordStore.SaveStreamConfigurationAsync(_storeItem).ConfigureAwait(false);

            // Read inside the semaphore, so a concurrent append cannot change the returned number.
            return _storeItem.LastFileNumber;
        }
        catch (Exception ex)
        {
            _logger.LogError("Error writing record package: {Message}", ex.Message);
            throw;
        }
        finally
        {
            _readWriteSemaphore.Release();
        }
    }

    /// <summary>
    /// Gives read access to one file of a sequence, with a lock that covers the file's wall-clock
    /// span. Unlike the write methods, errors here propagate without logging.
    /// </summary>
    internal async Task<GetFileResult> OpenReadRecordFileAsync(Guid requestId, int fileIndex, CancellationToken cancellationToken = default)
    {
        await _readWriteSemaphore.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            if (_storeItem is null)
            {
                throw new InvalidOperationException("Stream configuration not found.");
            }
            var sequence = _storeItem.Sequences.FirstOrDefault(x => x.Id == requestId) ?? throw new RecordItemNotFoundException("Sequence is no longer available in requested record.");
            // Example: FirstFileNumber 10 with 3 files accepts 10 to 12, and seqIndex is fileIndex
            // minus 10.
            if (fileIndex < sequence.FirstFileNumber || fileIndex >= sequence.FirstFileNumber + sequence.Files.Count)
            {
                throw new RecordItemNotFoundException("Index is not available in requested sequence.");
            }
            var seqIndex = fileIndex - sequence.FirstFileNumber;
            var isLast = seqIndex == sequence.Files.Count - 1;
            // The newest file of a sequence still recording has no end PCR yet, so it is refused.
            if (isLast && sequence.IsRecording())
            {
                throw new RecordItemNotFoundException("Index is equal the current recording and cannot be requested.");
            }
            // Only rollovers at or before this file shift its reference; with rollovers at files
            // 11 and 14, file 12 counts one.
            var rollovers = sequence.RolloverFiles.Count(x => x <= fileIndex);
            var referenceTime = sequence.FirstPcrReference.AddPcrRollovers(rollovers);

            var currentFile = sequence.Files[seqIndex];
            // A file ends where the next one starts. The last file of a closed sequence ends at
            // LastPcrMicroSec, which is set whenever isLast passes the recording check above.
            var nextFirstPcr = isLast ? sequence.LastPcrMicroSec!.Value : sequence.Files[seqIndex + 1].FirstPcrMicroSec;

            // The lock spans the file's start and end as wall-clock times and carries a time one
            // hour after the current UTC time. UnlockHandler is passed so the lock can take itself
            // out of _readLocks.
            var readLock = new RecordLock(
                requestId,
                null,
                referenceTime.AddMicroseconds(currentFile.FirstPcrMicroSec),
                referenceTime.AddMicroseconds(nextFirstPcr),
                _timeProvider.GetUtcNow().AddHours(1.0),
                UnlockHandler);
            // The list lock is needed as well as the semaphore, because UnlockHandler mutates the
            // list without the semaphore.
            lock (_readLocks)
                _readLocks.Add(readLock);
            return new GetFileResult(readLock, _recordStore, fileIndex);
        }
        finally { _readWriteSemaphore.Release(); }
    }

    internal async Task<SequenceSliceResult> ReadSequenceSliceAsync(Guid requestId, DateTime? first, DateTime? last, CancellationToken cancellationToken = default)
    {
        await _readWriteSemaphore.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            if (_storeItem is null)
            {
                throw new InvalidOperationException("Stream configuration not found.");
            }
            var sequence = _storeItem.Sequences.FirstOrDefault(x => x.Id == requestId) ?? throw new RecordItemNotFoundException("Sequence is no longer available in requested record.");
            // The sequence decides which files fall inside the optional first and last bounds,
            // plus an offset returned with them. An empty result is reported as not found.
            var (offset, files) = sequence.Slice(first, last);
            if (!files.HasContent())
            {
                throw new RecordItemNotFoundException("Sequence restriction is not available within requested record.");
            }
            // One lock covers from the first selected file's Begin to the last one's End.
            var readLock = new RecordLock(
                requestId, 
                null,
                files.First().Begin, 
                files.Last().End, 
                _timeProvider.GetUtcNow().AddHours(1.0),
                UnlockHandler);

            lock (_readLocks) _readLocks.Add(readLock);
            return new SequenceSliceResult(readLock, _recordStore, files, offset);
        }
        finally { _readWriteSemaphore.Release(); }
    }

    internal async Task AddMetadataSelectorsAsync(Guid requestId, MetadataEntity[] selectors, CancellationToken cancellationToken = default)
    {
        await _readWriteSemaphore.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            if (_storeItem is null)
            {
                throw new InvalidOperationException("Stream configuration not found.");
            }
            var item = _storeItem.Sequences.FirstOrDefault(x => x.Id == requestId) ?? throw new RecordItemNotFoundException("Sequence is no longer available in requested record.");
            // Selectors are appended as given, with no check for duplicate ids.
            item.MetadataList.AddRange(selectors);
            await _recordStore.SaveStreamConfigurationAsync(_storeItem).ConfigureAwait(false);
        }
        finally { _readWriteSemaphore.Release(); }
    }

    internal async Task RemoveMetadataSelectorsAsync(Guid requestId, Guid[] selectors)
    {
        await _readWriteSemaphore.WaitAsync().ConfigureAwait(false);
        try
        {
            if (_storeItem is null)
            {
                throw new InvalidOperationException("Stream configuration not found.");
            }
            var item = _storeItem.Sequences.FirstOrDefault(x => x.Id == requestId) ?? throw new RecordItemNotFoundException("Sequence is no longer available in requested record.");
            RemoveMetadataSelectors(item, selectors);

            await _recordStore.SaveStreamConfigurationAsync(_storeItem).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            _logger.LogError("Error removing metadata: {Message}", ex.Message);
            throw;
        }
        finally { _readWriteSemaphore.Release(); }
    }

    internal async Task ClearMetadataAsync(Guid requestId)
    {
        await _readWriteSemaphore.WaitAsync().ConfigureAwait(false);
        try
        {
            if (_storeItem is null)
            {
                throw new InvalidOperationException("Stream configuration not found.");
            }
            var item = _storeItem.Sequences.FirstOrDefault(x => x.Id == requestId) ?? throw new RecordItemNotFoundException("Sequence is no longer available in requested record.");
            // Clears all metadata of the sequence and then disposes every read lock taken on it.
            item.MetadataList.Clear();

            // Locks are copied out under the list lock and disposed after it is released. If
            // disposing reaches UnlockHandler, its removal from _readLocks then does not run
            // inside this enumeration.
            List<RecordLock> locks;
            lock (_readLocks)
                locks = _readLocks.Where(x => x.SequenceId == requestId).ToList();
            foreach (var readLock in locks)
                readLock.Dispose();

            await _recordStore.SaveStreamConfigurationAsync(_storeItem).ConfigureAwait(false);
        }
        finally { _readWriteSemaphore.Release(); }
    }

    /// <summary>
    /// Fixes the end PCR of the newest sequence if it is still recording. An empty recording
    /// sequence is removed instead.
    /// </summary>
    internal async Task CloseSequenceAsync(long lastPcrMicroSec)
    {
        await _readWriteSemaphore.WaitAsync().ConfigureAwait(false);
        try
        {
            if (_storeItem is null)
            {
                throw new InvalidOperationException("Stream configuration not found.");
            }
            var changed = false;
            var sequence = _storeItem.Sequences.LastOrDefault();
            if (sequence is not null && sequence.IsRecording())
            {
                if (!sequence.Files.Any())
                {
                    _storeItem.Sequences.Remove(sequence);
                }
                else
                {
                    // Same clamp as in InitializeAsync: the end is never earlier than the first
                    // PCR of the last file.
                    if (lastPcrMicroSec < sequence.Files.Last().FirstPcrMicroSec)
                    {
                        _logger.LogWarning("StreamRecord almost freezed sequence, limiting validity reach to file {LastFile}", sequence.FirstFileNumber + sequence.Files.Count - 1);
                        lastPcrMicroSec = sequence.Files.Last().FirstPcrMicroSec;
                    }
                    sequence.LastPcrMicroSec = lastPcrMicroSec;
                }
                changed = true;
            }
            // No recording sequence at the end means nothing is written.
            if (!changed) return;

            await _recordStore.SaveStreamConfigurationAsync(_storeItem).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            _logger.LogError("Error closing sequence: {Message}", ex.Message);
            throw;
        }
        finally
        {
            _readWriteSemaphore.Release();
        }
    }

    /// <summary>
    /// Opens a new, empty sequence that the next AppendRecordPackageAsync call fills.
    /// </summary>
    internal async Task CutSequenceAsync(long pcrAheadDurationUs)
    {
        await _readWriteSemaphore.WaitAsync().ConfigureAwait(false);
        try
        {
            if (_storeItem is null)
            {
                throw new InvalidOperationException("Stream configuration not found.");
            }
            // The reference is moved back by the PCR lead time; e.g. 2,000,000 µs puts it two
            // seconds before now. FirstFileNumber continues the global numbering from
            // LastFileNumber plus one.
            var sequence = new RecordSequenceEntity
            {
                Id = Guid.NewGuid(),
                FirstPcrReference = _timeProvider.GetUtcNow().AddMicroseconds(-pcrAheadDurationUs),
                FirstFileNumber = _storeItem.LastFileNumber + 1
            };
            _storeItem.Sequences.Add(sequence);
            await _recordStore.SaveStreamConfigurationAsync(_storeItem).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            _logger.LogError("Error adding sequence: {Message}", ex.Message);
            throw;
        }
        finally
        {
            _readWriteSemaphore.Release();
        }
    }

    /// <summary>
    /// Taking the semaphore means the read does not overlap a configuration change in progress.
    /// </summary>
    internal async Task<StreamEntity> GetStreamConfigurationAsync()
    {
        await _readWriteSemaphore.WaitAsync().ConfigureAwait(false);
        try
        {
            return _storeItem?.Stream ?? throw new InvalidOperationException("Stream configuration not found.");
        }
        finally { _readWriteSemaphore.Release(); }
    }

    /// <summary>
    /// Called with a read lock to drop it from the tracked list; it takes only the list lock, not
    /// the semaphore.
    /// </summary>
    private void UnlockHandler(RecordLock readLock)
    {
        lock (_readLocks)
            _readLocks.Remove(readLock);
    }
    /// <summary>
    /// Disposing the semaphore makes any later call that awaits it throw ObjectDisposedException.
    /// </summary>
    public void Dispose()
    {
        _readWriteSemaphore?.Dispose();
    }
}
