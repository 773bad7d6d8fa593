/*
 * Drives a stream recorder end to end against a temporary folder. Synthetic MPEG-TS bytes carrying
 * PCR timestamps go through fake readers into a StreamManager backed by the file record store. The
 * tests check file splitting, what can be served, playlists, export, the 33-bit PCR wrap and
 * recovery after a restart. Stream pairs every PCR packet with one data packet, so each PCR adds
 * exactly two packets (376 bytes) to the file it lands in. RecordAsync is the shared path: it
 * initialises, starts, polls until the expected file count appears, optionally runs checks while
 * still recording, then stops.
 */
using System.IO.Pipelines;
using Atom.LibRecord;
using Atom.LibRecord.Exceptions;
using Atom.LibRecord.Models.Options;
using Atom.LibRecord.Models.Persistence;
using Atom.LibRecord.RecordReader;
using Atom.LibRecord.Storage;
using Atom.LibRecord.Time;
using Atom.LibRecord.Utils;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace LorroRix.Tests;

public class LibRecordTests : IDisposable
{
    /// <summary>
    /// The PCR base is a 33-bit counter at 90 kHz, so it wraps to zero at 2^33 ticks, about 26.5
    /// hours.
    /// </summary>
    private const long Wrap90k = 1L << 33;
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own empty store folder,
    /// which Dispose removes recursively.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory("librecord").FullName;
    private readonly Guid _streamId = Guid.NewGuid();

    public void Dispose() => Directory.Delete(_folder, true);

    /// <summary>One TS packet; with a PCR (90 kHz base) when pcr90k is given.</summary>
    private static byte[] Packet(long? pcr90k)
    {
        // Bytes left at zero give PID 0, no scrambling and continuity counter 0 on every packet.
        var p = new byte[MpegHelper.PacketSize];
        p[0] = 0x47;
        // 0x10 sets adaptation_field_control to payload only.
        p[3] = 0x10;
        if (pcr90k is long b)
        {
            // 0x30 adds an adaptation field before the payload. Length 7 covers the flags byte
            // plus the 6-byte PCR, and 0x10 in the flags is the PCR flag.
            p[3] = 0x30; p[4] = 7; p[5] = 0x10;
            // The 33-bit base is spread most significant bit first over bytes 6 to 9 (bits 32 to
            // 1), with bit 0 in the top bit of byte 10, and the extension stays 0. For 45000
            // (0xAFC8) this gives p[8]=0x57, p[9]=0xE4 and p[10]=0.
            p[6] = (byte)(b >> 25); p[7] = (byte)(b >> 17); p[8] = (byte)(b >> 9); p[9] = (byte)(b >> 1); p[10] = (byte)((b & 1) << 7);
        }
        return p;
    }

    /// <summary>A PCR packet then a data packet for each PCR, in 90 kHz units.</summary>
    private static byte[] Stream(params long[] pcrs) => pcrs.SelectMany(x => Packet(x).Concat(Packet(null))).ToArray();

    /// <summary>
    /// Writes all data once, then waits until the token is cancelled, so the recording never ends
    /// by itself and lasts until StopAsync.
    /// </summary>
    private sealed class LiveReader(byte[] data) : IRecordReader, IRecordReaderFactory
    {
        /// <summary>
        /// Serves as its own factory, so any stream gets this same reader and data.
        /// </summary>
        public IRecordReader Create(StreamEntity stream) => this;
        public async Task ExecuteAsync(PipeWriter writer, CancellationToken token)
        {
            await writer.WriteAsync(data, token);
            await Task.Delay(Timeout.Infinite, token);
        }
    }

    /// <summary>Writes the whole recording, then ends it.</summary>
    private sealed class ShortReader(byte[] data) : IRecordReader, IRecordReaderFactory
    {
        public IRecordReader Create(StreamEntity stream) => this;
        public async Task ExecuteAsync(PipeWriter writer, CancellationToken token)
        {
            await writer.WriteAsync(data, token);
            // Completing the writer right after the bytes ends the input immediately, before the
            // manager may have read it.
            await writer.CompleteAsync();
        }
    }

    /// <summary>
    /// Each manager gets the store for this test's stream id, so files land in the folder named
    /// after that id with eleven-digit names, as the assertions build them.
    /// </summary>
    private StreamManager NewManager(IRecordReaderFactory readers, long maxFileSeconds = 1) =>
        new(new RecordOptions { MaxFileDuration = maxFileSeconds }, readers, new FileRecordStoreFactory(_folder).GetStorage(_streamId),
            new SystemTimeProvider(), NullLoggerFactory.Instance);

    /// <summary>Records the stream until expectedFiles files exist, runs whileRecording, then stops.</summary>
    private async Task<StreamManager> RecordAsync(byte[] data, int expectedFiles, long maxFileSeconds = 1, Func<StreamManager, Task> whileRecording = null)
    {
        var manager = NewManager(new LiveReader(data), maxFileSeconds);
        await manager.InitNewAsync(new StreamEntity { Id = _streamId, StreamUrl = "udp://127.0.0.1:1234" });
        await manager.StartAsync();
        // Polls up to 100 times at 50 ms, about 5 s. The assertion below fails if the count is
        // never reached or is overshot.
        for (var i = 0; i < 100 && manager.GetTotalFilesCount() < expectedFiles; i++)
            await Task.Delay(50);
        Assert.Equal(expectedFiles, manager.GetTotalFilesCount());
        // whileRecording runs before StopAsync, so it sees the last file still being written.
        if (whileRecording != null) await whileRecording(manager);
        await manager.StopAsync();
        return manager;
    }

    [Fact]
    public async Task Recording_SplitsFilesOnPcrDuration_AndServesOnlyClosedFiles()
    {
        // PCR every 0.5 s, files of 1 s: 0-0.5 | 1.0-1.5 | 2.0.
        var manager = await RecordAsync(Stream(0, 45000, 90000, 135000, 180000), 3, whileRecording: async m =>
        {
            // The current sequence id exists only while recording; after StopAsync it is null, as
            // asserted below.
            var id = m.GetCurrentSequenceId()!.Value;
            // File 3 is the file being written, so requesting it is refused.
            await Assert.ThrowsAsync<RecordItemNotFoundException>(() => m.GetFileAsync(id, 3.FileNumberToFileName(), default));
            using var first = await m.GetFileAsync(id, "00000000001.ts", default);
            // File 1 holds the PCRs at 0 and 0.5 s, each with its data packet, so it has 4
            // packets.
            Assert.Equal(4 * 188, first.GetFileInfo().Length);
        });

        var sequence = Assert.Single(manager.GetRecordSequences());
        // The first PCR is 0 and the last is 180000 ticks, which is 2 s.
        Assert.Equal(TimeSpan.FromSeconds(2), sequence.LastDateTime - sequence.FirstDateTime);
        Assert.Null(manager.GetCurrentSequenceId());
        // Only the 2.0 s PCR and its data packet reach file 3 once the recording stops.
        Assert.Equal(2 * 188, new FileInfo(Path.Combine(_folder, _streamId.ToString(), "00000000003.ts")).Length);
    }

    [Fact]
    public async Task FailedStart_LeavesTheStreamStartable()
    {
        var manager = NewManager(new LiveReader(Stream(0, 45000, 90000)));
        // Not initialised yet: the store has no configuration and the start throws.
        await Assert.ThrowsAsync<InvalidOperationException>(manager.StartAsync);

        // After initialisation the same manager starts normally, so the failed start left it
        // startable.
        await manager.InitNewAsync(new StreamEntity { Id = _streamId, StreamUrl = "udp://127.0.0.1:1234" });
        await manager.StartAsync();
        Assert.True(manager.IsRunning);
        await manager.StopAsync();
    }

    [Fact]
    public async Task ShortRecording_EndedBeforeItIsRead_IsStillWritten()
    {
        // A 15 s file limit keeps both PCRs (0 and 0.5 s) in file 1.
        var manager = NewManager(new ShortReader(Stream(0, 45000)), 15);
        await manager.InitNewAsync(new StreamEntity { Id = _streamId, StreamUrl = "udp://127.0.0.1:1234" });
        await manager.StartAsync();
        var file = new FileInfo(Path.Combine(_folder, _streamId.ToString(), "00000000001.ts"));
        // Polls up to 40 times at 50 ms for the four packets. The Refresh in the loop step is
        // needed because FileInfo caches its state.
        for (var i = 0; i < 40 && !(file.Exists && file.Length == 4 * 188); i++, file.Refresh())
            await Task.Delay(50);
        await manager.StopAsync();

        file.Refresh();
        // A missing file counts as length 0, so the assertion reports a size mismatch instead of
        // throwing.
        Assert.Equal(4 * 188, file.Exists ? file.Length : 0);
    }

    [Fact]
    public async Task Playlist_ListsEachFileWithItsDuration()
    {
        var manager = await RecordAsync(Stream(0, 45000, 90000, 135000, 180000), 3);
        using var slice = await manager.SliceRecordSequenceAsync(manager.GetRecordSequences()[0].Id, null, null, default);

        // Uses target duration 1 and a mapper that prefixes each file name. Files 1 and 2 are
        // expected at 1 s each, and the last file, holding one PCR, at 0.
        var playlist = HlsFileGenerator.GenerateM3U8Content(slice, 1, name => "/video/" + name);

        // The expected text is written with CRLF and converted to the platform newline, which the
        // generator is expected to use.
        Assert.Contains("#EXTINF:1,\r\n/video/00000000001.ts\r\n#EXTINF:1,\r\n/video/00000000002.ts\r\n#EXTINF:0,\r\n/video/00000000003.ts".Replace("\r\n", Environment.NewLine), playlist);
        Assert.EndsWith("#EXT-X-ENDLIST" + Environment.NewLine, playlist);
    }

    [Fact]
    public async Task PcrWrap_StartsRolloverFile_AndKeepsSequenceTime()
    {
        // 1 s before the 33-bit wrap, 0.5 s later, then the clock restarts at 0 and 0.5 s.
        var manager = await RecordAsync(Stream(Wrap90k - 90000, Wrap90k - 45000, 0, 45000), 2, maxFileSeconds: 15);

        var sequence = Assert.Single(manager.GetRecordSequences());
        // The span runs from Wrap90k-90000 to 45000 past the wrap: 1 s + 0.5 s = 1.5 s, checked to
        // three decimals. Time keeps running across the wrap instead of going back.
        Assert.Equal(1.5, (sequence.LastDateTime!.Value - sequence.FirstDateTime).TotalSeconds, 3);
        // Exactly one metadata entry, of the rollover type, marks the wrap.
        Assert.Equal("urn:atom:rollover", Assert.Single(manager.GetAllMetadata(sequence.Id)).Type);
    }

    [Fact]
    public async Task Export_FromMidSequence_StartsAtTheFirstPcrAfterBeginTime()
    {
        var manager = await RecordAsync(Stream(0, 45000, 90000, 135000, 180000), 3);
        var sequence = manager.GetRecordSequences()[0];
        using var output = new MemoryStream();

        // 1.2 s into the sequence falls between the PCRs at 1.0 and 1.5 s. Export therefore begins
        // at the 1.5 s PCR packet in file 2 and goes on through file 3.
        await manager.ExportAsync(output, sequence.Id, sequence.FirstDateTime.AddSeconds(1.2), null);

        // File 2 from its 1.5 s PCR, then all of file 3.
        Assert.Equal(Stream(135000, 180000), output.ToArray());
    }

    [Fact]
    public async Task SavingAShorterIndex_LoadsTheNewIndex()
    {
        var store = new FileRecordStoreFactory(_folder).GetStorage(_streamId);
        await store.SaveStreamConfigurationAsync(new StreamConfigurationEntity { LastFileNumber = 2, Sequences = { new RecordSequenceEntity(), new RecordSequenceEntity() } });
        // The second save holds one sequence instead of two, and the load is expected to see only
        // that one.
        await store.SaveStreamConfigurationAsync(new StreamConfigurationEntity { LastFileNumber = 2, Sequences = { new RecordSequenceEntity() } });

        Assert.Single((await store.LoadStreamConfigurationAsync()).Sequences);
    }

    [Fact]
    public async Task Restart_ClosesOpenSequence_DroppingALastFileWithoutPcr()
    {
        var store = new FileRecordStoreFactory(_folder).GetStorage(_streamId);
        // File 1 gets PCRs at 0 and 0.5 s; file 2 gets a single data packet with no PCR.
        using (var f = store.OpenRecordFileWrite(1)) f.Write(Stream(0, 45000));
        using (var f = store.OpenRecordFileWrite(2)) f.Write(Packet(null));
        var start = new DateTime(2024, 5, 1, 12, 0, 0, DateTimeKind.Utc);
        // The configuration lists two files for the sequence, the second starting at 1 s (1000000
        // µs), and sets no end time.
        await store.SaveStreamConfigurationAsync(new StreamConfigurationEntity
        {
            Stream = { Id = _streamId },
            LastFileNumber = 2,
            Sequences = { new RecordSequenceEntity { Id = Guid.NewGuid(), FirstFileNumber = 1, FirstPcrReference = start,
                Files = { new RecordFileEntity { FirstPcrMicroSec = 0 }, new RecordFileEntity { FirstPcrMicroSec = 1000000 } } } }
        });

        // The reader has no data, since only InitFromFileAsync is exercised and nothing is
        // started.
        var manager = NewManager(new LiveReader([]));
        await manager.InitFromFileAsync();

        var sequence = Assert.Single(manager.GetRecordSequences());
        // The end time comes from the last PCR actually found on disk: 0.5 s, in file 1.
        Assert.Equal(start.AddSeconds(0.5), sequence.LastDateTime);
        // File 2 has no PCR, so it is dropped from the sequence and deleted from disk.
        Assert.Equal(1, manager.GetSequenceFilesCount(sequence.Id));
        Assert.False(File.Exists(Path.Combine(_folder, _streamId.ToString(), "00000000002.ts")));
    }
}
