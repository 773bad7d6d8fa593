/*
 * Lazily cuts a byte buffer into consecutive PacketSize-byte slices, with one overload for
 * ReadOnlySequence and one for Memory; the slices view the caller's memory without copying it.
 */
using System;
using System.Buffers;
using System.Collections.Generic;


namespace Atom.LibRecord.Utils
{
    public static partial class MpegHelper
    {
        public static IEnumerable<ReadOnlySequence<byte>> SplitPackets(ReadOnlySequence<byte> buffer)
        {
            ReadOnlySequence<byte> remaining = buffer;
            // Trailing bytes shorter than PacketSize are never yielded, so a buffer of two and a
            // half packets gives two slices.
            while (remaining.Length >= PacketSize)
            {
                yield return remaining.Slice(0, PacketSize);
                remaining = remaining.Slice(PacketSize);
            }
        }

        public static IEnumerable<Memory<byte>> SplitPackets(Memory<byte> buffer)
        {
            Memory<byte> remaining = buffer;
            // Same rule as above: a trailing partial packet is dropped.
            while (remaining.Length >= PacketSize)
            {
                yield return remaining.Slice(0, PacketSize);
                remaining = remaining.Slice(PacketSize);
            }
        }
    }
}
