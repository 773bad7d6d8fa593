/*
 * Cuts an MPEG transport stream read from a pipe into time-based record files, using each packet's
 * PCR clock converted to microseconds. The stream is first scanned for a packet with a PCR, which
 * fixes the first segment's start and cuts the session's sequence. After that, every packet is
 * copied to the current record file. A new file opens when a PCR shows the segment has reached its
 * duration or the clock has wrapped. On success, failure or cancellation the open file is flushed
 * and closed, and the reader is completed.
 */
using System;
using System.Buffers;
using System.IO;
using System.IO.Pipelines;
using System.Threading;
using System.Threading.Tasks;
using Atom.LibRecord.Exceptions;
using Atom.LibRecord.Storage;
using Atom.LibRecord.Utils;
using Microsoft.Extensions.Logging;

/// <summary>
/// Keeps a start, end and length that are fixed at construction.
/// </summary>
internal sealed class TimeWindow
{
    private readonly long start;
    private readonly long end;
    private readonly long length;

    public TimeWindow(long start, long end, long length)
    {
        this.start = start;
        this.end = end;
        this.length = length;
    }
}

internal sealed partial class PcrRecordSplitter
{
    private const int PacketSize = 188;
    /// <summary>
    /// Wrap period of the PCR clock in microseconds, about 26.5 hours.
    /// </summary>
    private const long PcrWrapMicroseconds = 95443717688L;
    /// <summary>
    /// A backward PCR step counts as a wrap only if the forward distance across the wrap is below
    /// one hour.
    /// </summary>
    private const long WrapToleranceMicroseconds = 3600000000L;
    /// <summary>
    /// Forward PCR gaps above 0.2 s are logged but never split a segment.
    /// </summary>
    private const long MaxPcrGapMicroseconds = 200000L;

    private long segmentStart;
    private readonly RecordStreamSession session;
    private readonly ILogger<PcrRecordSplitter> logger;
    private readonly long segmentDuration;
    private readonly IRecordStore recordStore;
    private long lastPcr;

    public PcrRecordSplitter(long segmentSeconds, IRecordStore recordStore, RecordStreamSession session, ILogger<PcrRecordSplitter> logger)
    {
        this.recordStore = recordStore;
        this.session = session;
        this.logger = logger;
        // Seconds are converted to the PCR microsecond scale, so 10 becomes 10,000,000.
        segmentDuration = segmentSeconds * 1000000L;
    }

    /// <summary>
    /// The session assigns the record id for the current segmentStart, so segmentStart must be set
    /// before this is called.
    /// </summary>
    private async Task<Stream> OpenWriteAsync(bool overwrite)
    {
        int recordId = await session.AppendRecordPackageAsync(segmentStart, overwrite).ConfigureAwait(false);
        logger.LogTrace(string.Format(ResourceStrings.Get(2145563262), recordId));
        return recordStore.OpenRecordFileWrite(recordId);
    }

    public async Task CopyPacketsAsync(PipeReader reader, CancellationToken token)
    {
        Stream stream = null;
        try
        {
            try
            {
                await FindFirstPcrAsync(reader, token).ConfigureAwait(false);
                await session.CutSequenceAsync(segmentStart).ConfigureAwait(false);
                stream = await OpenWriteAsync(false).ConfigureAwait(false);
                // Resets the value that FindFirstPcrAsync set, so the first PCR packet re-read
                // below is neither a backward step nor a gap, and at offset 0 it does not split.
                LastPcr = -1L;
                while (true)
                {
                    ReadResult result = await reader.ReadAsync(token).ConfigureAwait(false);
                    ReadOnlySequence<byte> buffer = result.Buffer;
                    int written = 0;
                    foreach (ReadOnlySequence<byte> packet in MpegHelper.SlicePackets(buffer))
                    {
                        if (MpegHelper.HasPcr(packet))
                        {
                            long pcr = MpegHelper.PcrToMicrosecond(packet);
                            bool split = false;
                            bool overwrite = false;
                            // Example: LastPcr 95,443,000,000 and pcr 100,000 give 100,000 +
                            // 95,443,717,688 − 95,443,000,000 = 817,688, under one hour, so this
                            // is a wrap and opens an overwriting segment; a larger backward jump
                            // is only logged and then becomes LastPcr.
                            if (pcr < LastPcr)
                            {
                                if (pcr + PcrWrapMicroseconds - LastPcr < WrapToleranceMicroseconds)
                                {
                                    logger.LogTrace(ResourceStrings.Get(2145563201));
                                    overwrite = true;
                                    split = true;
                                }
                                else
                                {
                                    logger.LogWarning(string.Format(ResourceStrings.Get(2145563572), pcr, LastPcr, pcr - LastPcr));
                                }
                            }
                            else
                            {
                                if (LastPcr >= 0L && pcr - LastPcr > MaxPcrGapMicroseconds)
                                {
                                    logger.LogWarning(string.Format(ResourceStrings.Get(2145563633), LastPcr, pcr, pcr - LastPcr));
                                }
                                // With a 10 s duration, a start of 5,000,000 and a pcr of
                                // 15,000,000, the difference reaches 10,000,000 and the segment
                                // splits.
                                if (pcr - segmentStart >= segmentDuration)
                                {
                                    split = true;
                                    logger.LogTrace(string.Format(ResourceStrings.Get(2145563597), pcr - segmentStart, segmentDuration));
                                }
                            }
                            if (split)
                            {
                                // The old file is flushed and closed before the new one opens, so
                                // the PCR packet that caused the split goes to the new file.
                                await stream.FlushAsync(token).ConfigureAwait(false);
                                stream.Dispose();
                                stream = null;
                                OnSegmentClosed();
                                segmentStart = pcr;
                                stream = await OpenWriteAsync(overwrite).ConfigureAwait(false);
                            }
                            LastPcr = pcr;
                        }
                        byte[] bytes = packet.ToArray();
                        // Writes ignore the token, so cancellation is observed at reads and
                        // flushes and never during a single packet's write.
                        await stream.WriteAsync(bytes, 0, bytes.Length, CancellationToken.None).ConfigureAwait(false);
                        written++;
                    }
                    // Consumes only the packets handled in this pass; marking the whole buffer
                    // examined makes the next read wait for more data.
                    reader.AdvanceTo(buffer.GetPosition(written * PacketSize), buffer.End);
                    if (result.IsCompleted)
                    {
                        logger.LogTrace(ResourceStrings.Get(2145563480));
                        await reader.CompleteAsync(null).ConfigureAwait(false);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                if (ex is OperationCanceledException)
                {
                    logger.LogTrace(ResourceStrings.Get(2145563471));
                }
                else if (ex is ReaderClosedException)
                {
                    logger.LogTrace(ResourceStrings.Get(2145565870));
                }
                else
                {
                    logger.LogError(ResourceStrings.Get(2145565939) + ex.Message, ex);
                }
                try
                {
                    // Nulling the stream here keeps the finally block from closing it a second
                    // time.
                    if (stream != null)
                    {
                        await stream.FlushAsync(CancellationToken.None).ConfigureAwait(false);
                        stream.Dispose();
                        stream = null;
                        OnSegmentClosed();
                    }
                }
                catch (Exception closeError)
                {
                    logger.LogError(ResourceStrings.Get(2145565908), closeError);
                }
                // The reader is completed with the error before it is rethrown, so the writer side
                // can see why reading stopped.
                await reader.CompleteAsync(ex).ConfigureAwait(false);
                throw;
            }
        }
        finally
        {
            try
            {
                // Reached with an open stream only after a normal return, because the catch path
                // has already set it to null.
                if (stream != null)
                {
                    await stream.FlushAsync(CancellationToken.None).ConfigureAwait(false);
                    stream.Dispose();
                    OnSegmentClosed();
                }
            }
            catch (Exception closeError)
            {
                logger.LogError(ResourceStrings.Get(2145565908), closeError);
            }
        }
    }

    /// <summary>
    /// Reads until a packet carrying a PCR appears, and records its time as both segmentStart and
    /// LastPcr.
    /// </summary>
    private async Task FindFirstPcrAsync(PipeReader reader, CancellationToken token)
    {
        bool found = false;
        while (!found)
        {
            ReadResult result = await reader.ReadAsync(token).ConfigureAwait(false);
            ReadOnlySequence<byte> buffer = result.Buffer;
            int skipped = 0;
            foreach (ReadOnlySequence<byte> packet in MpegHelper.SlicePackets(buffer))
            {
                if (MpegHelper.HasPcr(packet))
                {
                    segmentStart = MpegHelper.PcrToMicrosecond(packet);
                    LastPcr = segmentStart;
                    found = true;
                    break;
                }
                skipped++;
            }
            // Consumes only the packets before the PCR packet, so CopyPacketsAsync reads that
            // packet again and writes it into the first file.
            reader.AdvanceTo(result.Buffer.GetPosition(skipped * PacketSize));
            if (result.IsCompleted && !found)
            {
                // Reaching the end of the stream without a PCR raises this, so the session is never started.
                throw new NoFirstPcrFoundException();
            }
        }
    }
}
