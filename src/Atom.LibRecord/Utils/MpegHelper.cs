/*
 * Reads MPEG transport stream packets of 188 bytes to find PCR timestamps and convert them to
 * microseconds. HasPcr checks the adaptation field flags, and PcrToMicrosecond rebuilds the 33-bit
 * PCR base and scales its 90 kHz ticks to microseconds. SlicePackets cuts buffers into whole
 * packets, and two stream scans build on these: a forward scan for the byte offset of a target PCR
 * and a backward scan for the last PCR in a file.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Atom.LibRecord.Utils
{
  public static partial class MpegHelper
  {
    public const int PacketSize = 188;
    /// <summary>
    /// 2^33, the wrap point of the 33-bit PCR base.
    /// </summary>
    public const long PcrRolloverInterval = 8589934592L;
    /// <summary>
    /// 2^33 ticks at 90 kHz expressed in microseconds: 8,589,934,592 × 100 / 9 ≈ 95,443,717,688.
    /// </summary>
    public const long PcrRolloverIntervalMicroseconds = 95443717688L;

    public static bool HasPcr(this ReadOnlySequence<byte> packet)
    {
      // The checked bytes lie within the first 6 bytes, so a first segment of that length is read
      // directly, and only a split header is copied to an array.
      if (packet.IsSingleSegment || packet.First.Length >= 6)
        return packet.First.Span.HasPcr();

      return packet.Slice(0, 6)
        .ToArray()
        .AsSpan()
        .HasPcr();

    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool HasPcr(this Span<byte> packet)
    {
      return ((ReadOnlySpan<byte>)packet).HasPcr();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool HasPcr(this ReadOnlySpan<byte> packet)
    {
      byte b3 = packet[3];
      // Byte 3 bit 0x20 marks an adaptation field, byte 4 is its length (at least 7 to hold flags
      // plus the 6-byte PCR), and byte 5 bit 0x10 is the PCR flag.
      return (b3 & 32) != 0 && packet[4] >= 7 && (packet[5] & 16) == 16;
    }

    public static long PcrToMicrosecond(this ReadOnlySequence<byte> packet)
    {
      // The PCR base ends in byte 10, so 11 contiguous bytes are enough.
      if (packet.IsSingleSegment || packet.First.Length >= 11)
        return packet.First.Span.PcrToMicrosecond();

      return packet.Slice(0, 11)
        .ToArray()
        .AsSpan()
        .PcrToMicrosecond();

    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static long PcrToMicrosecond(this Span<byte> packet)
    {
      return ((ReadOnlySpan<byte>)packet).PcrToMicrosecond();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static long PcrToMicrosecond(this ReadOnlySpan<byte> packet)
    {
      // Bytes 6–10 hold the 33-bit base in their top bits, and the 9-bit extension is ignored.
      // Multiplying before dividing keeps precision: a base of 90,000 gives 90,000 × 300 / 27 =
      // 1,000,000 µs.
      return (long)(
        (UInt64)packet[6] << 25 |
        (UInt64)packet[7] << 17 |
        (UInt64)packet[8] << 9 |
        (UInt64)packet[9] << 1 |
        (UInt64)packet[10] >> 7
      ) * 300 / 27;
    }

    public static IEnumerable<ReadOnlySequence<byte>> SlicePackets(this ReadOnlySequence<byte> data)
    {
      // A trailing fragment shorter than one packet is never yielded.
      while (data.Length >= PacketSize)
      {
        yield return data.Slice(0, PacketSize);
        data = data.Slice(PacketSize);
      }
    }

    public static IEnumerable<Memory<byte>> SlicePackets(this Memory<byte> data)
    {
      while (data.Length >= PacketSize)
      {
        yield return data.Slice(0, PacketSize);
        data = data.Slice(PacketSize);
      }
    }

    public static async ValueTask<long> FindOffsetOfPcrMicrosecondAsync(this Stream inputStream, long pcr, CancellationToken cancellationToken)
    {
      var bytes = ArrayPool<byte>.Shared.Rent(PacketSize * 1000);
      try
      {
        long totalRead = 0;
        while (true)
        {
          // The stream is read in 1,000-packet chunks from its current position, so the returned
          // offset is relative to where the stream stood on entry.
          var read = await inputStream.ReadAsync(bytes, 0, PacketSize * 1000, cancellationToken).ConfigureAwait(false);
          if (read <= 0) break;

          // Packets are counted up to the first one whose PCR is at or after the target; packets
          // without a PCR never stop the count.
          var count = bytes.AsMemory().Slice(0, read).SlicePackets().TakeWhile(x =>
          {
            var isPcr = x.Span.HasPcr();
            return !isPcr || x.Span.PcrToMicrosecond() < pcr;
          }).Count() * PacketSize;
          totalRead += count;
          // A short count means either the target was found inside this chunk or the chunk did not
          // hold whole packets throughout. With no match, the stream is read to its end and its
          // full remaining length is returned.
          if (count < read)
            break;
        }

        return totalRead;
      }
      finally
      {
        ArrayPool<byte>.Shared.Return(bytes);
      }
    }

    public static long? FindLastPcrMicrosecond(Stream stream)
    {
      var bytes = ArrayPool<byte>.Shared.Rent(PacketSize * 1000);
      try
      {
        stream.Seek(0, SeekOrigin.End);
        // The scan starts at the last 188,000-byte boundary and moves back one block at a time.
        // This assumes packets are aligned to the start of the stream, which must be seekable; its
        // position is left wherever the scan stopped.
        for (var i = stream.Position - stream.Position % (PacketSize * 1000); i >= 0; i -= PacketSize * 1000)
        {
          stream.Position = i;
          var read = stream.Read(bytes, 0, bytes.Length);
          // The partial packet at the tail of a read is dropped, and the last PCR-bearing packet
          // in the block wins because the scan runs backward.
          var packet = bytes.AsMemory(0, read - read % PacketSize)
            .SlicePackets()
            .LastOrDefault(x => x.Span.HasPcr());
          if (!packet.IsEmpty)
            return packet.Span.PcrToMicrosecond();
        }
      }
      finally
      {
        ArrayPool<byte>.Shared.Return(bytes);
      }

      // Reached when no packet in the whole stream carries a PCR.
      return null;
    }
  }
}
