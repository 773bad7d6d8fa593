using Atom.LibRecord.Exceptions;
using Atom.LibRecord.Models.Persistence;
using Atom.LibRecord.Models.Results;
using Atom.LibRecord.Utils;

/// <summary>
/// Catalog side of the session: loading the stream index and reading the sequences StreamManager
/// lists.
/// </summary>
internal sealed partial class RecordStreamSession
{
    /// <summary>
    /// A new stream keeps the index already in its folder, if any, with the given settings.
    /// </summary>
    internal async Task SynchronizeAsync(StreamEntity stream)
    {
        StreamConfigurationEntity? stored = null;
        try { stored = await _recordStore.LoadStreamConfigurationAsync().ConfigureAwait(false); }
        catch (FileNotFoundException) { }
        await _readWriteSemaphore.WaitAsync().ConfigureAwait(false);
        try
        {
            _storeItem = stored ?? new StreamConfigurationEntity();
            _storeItem.Stream = stream;
        }
        finally { _readWriteSemaphore.Release(); }
        await SaveConfigurationAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Loads the index of a stream found on disk and re-checks its sequences (restart).
    /// </summary>
    internal async Task<StreamEntity> GetEntryAsync()
    {
        _storeItem = await _recordStore.LoadStreamConfigurationAsync().ConfigureAwait(false);
        await InitializeAsync().ConfigureAwait(false);
        return await GetStreamConfigurationAsync().ConfigureAwait(false);
    }

    internal Task UpdateEntryAsync(StreamEntity model)
    {
        Read(x => x.Stream = model);
        return SaveConfigurationAsync();
    }

    internal SequenceResult GetSequence(Guid id) => Read(x => Find(x, id).ToSequenceResult());
    internal MetadataEntity[] GetMedataList(Guid id) => Read(x => Find(x, id).MetadataList.ToArray());
    internal MetadataEntity? GetMetadata(Guid id, Guid metadataId) => Read(x => Find(x, id).MetadataList.FirstOrDefault(m => m.Id == metadataId));
    internal SequenceResult[] GetSequenceProperties() => Read(x => x.Sequences.Select(s => s.ToSequenceResult()).ToArray());
    /// <summary>The sequence being recorded, or null.</summary>
    internal SequenceResult? GetCurrentSequenceProperties() => Read(x => x.Sequences.LastOrDefault() is { } s && s.IsRecording() ? s.ToSequenceResult() : null);
    /// <summary>The last sequence whose recording has ended, or null.</summary>
    internal SequenceResult? GetLastSequenceProperties() => Read(x => x.Sequences.LastOrDefault(s => !s.IsRecording())?.ToSequenceResult());
    internal int GetSequenceCount() => Read(x => x.Sequences.Count);
    internal Guid? GetCurrentSequenceId() => GetCurrentSequenceProperties()?.Id;
    internal int GetSequenceFileCount(Guid id) => Read(x => x.Sequences.FirstOrDefault(s => s.Id == id)?.Files.Count ?? 0);
    internal int GetFileTotalCount() => Read(x => x.Sequences.Sum(s => s.Files.Count));

    /// <summary>
    /// A closed record file is a new file readers may fetch.
    /// </summary>
    internal void OnRecordFileClosed() => _manager.OnNewRecordFileAvailable();

    private static void RemoveMetadataSelectors(RecordSequenceEntity sequence, Guid[] selectors)
    {
        sequence.MetadataList.RemoveAll(x => selectors.Contains(x.Id));
    }

    private static RecordSequenceEntity Find(StreamConfigurationEntity configuration, Guid id) =>
        configuration.Sequences.FirstOrDefault(s => s.Id == id) ?? throw new RecordItemNotFoundException("Sequence is no longer available in requested record.");

    private T Read<T>(Func<StreamConfigurationEntity, T> read)
    {
        _readWriteSemaphore.Wait();
        try { return read(_storeItem ?? throw new InvalidOperationException("Stream configuration not found.")); }
        finally { _readWriteSemaphore.Release(); }
    }
}
