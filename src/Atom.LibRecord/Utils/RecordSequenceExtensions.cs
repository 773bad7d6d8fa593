/*
 * Turns record sequence entities into absolute timestamps and file lists. Every time is
 * FirstPcrReference plus a PCR value in microseconds, plus one 2^33-tick wrap period for each PCR
 * rollover passed. Slice walks the files in order and tracks rollovers to give each file its
 * start, end and duration. It also yields the media sequence number of the first file it keeps,
 * which HlsFileGenerator writes into playlists. Two helpers map file numbers to ".ts" file names
 * and back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Atom.LibRecord.Exceptions;
using Atom.LibRecord.Models.Persistence;
using Atom.LibRecord.Models.Results;

namespace Atom.LibRecord.Utils
{
  public static class RecordSequenceExtensions
  {
    public static bool IsRecording(this RecordSequenceEntity sequence)
    {
      if (sequence == null) throw new ArgumentNullException(nameof(sequence));
      // A missing last PCR marks a sequence that is still being written.
      return sequence.LastPcrMicroSec == null;
    }

    internal static SequenceResult ToSequenceResult(this RecordSequenceEntity item)
    {
      // The end is only known once recording stopped, and it is shifted by one wrap period per
      // rollover file.
      var endTimestamp = item.IsRecording() ? (DateTime?)null : item.FirstPcrReference.AddPcrRollovers(item.RolloverFiles.Count).AddMicroseconds(item.LastPcrMicroSec!.Value);
      return new SequenceResult
      {
        FirstDateTime = item.FirstPcrReference.AddMicroseconds(item.Files.Count > 0 ? item.Files.First().FirstPcrMicroSec : 0),
        LastDateTime = endTimestamp,
        Id = item.Id
      };
    }

    public static (int NextSequenceNumber, SequenceSliceFile[] Files) Slice(
      this RecordSequenceEntity sequence,
      DateTime? begin,
      DateTime? end)
    {
      // The reference advances by one wrap period each time a file's PCR runs past the wrap, so
      // later files get correct absolute times.
      var rolloverPcrReference = sequence.FirstPcrReference;
      var resultList = new List<SequenceSliceFile>();
      var resultSequenceNumber = sequence.FirstSequenceNumber; //Current StartUTC sqNumber
      for (var i = 0; i < sequence.Files.Count; i++)
      {
        var file = sequence.Files[i];
        //Not process recording file.
        if (i + 1 == sequence.Files.Count && sequence.IsRecording()) break;

        // A file ends at the next file's first PCR, and the final file of a finished sequence ends
        // at the sequence's last PCR.
        var nextPcr = i + 1 < sequence.Files.Count ? sequence.Files[i + 1].FirstPcrMicroSec : sequence.LastPcrMicroSec!.Value;
        var microSecondDuration = nextPcr - file.FirstPcrMicroSec;
        var fileRecordStart = rolloverPcrReference.AddMicroseconds(file.FirstPcrMicroSec);
        if (nextPcr < file.FirstPcrMicroSec) // PCR Overrun
        {
          rolloverPcrReference = rolloverPcrReference.AddPcrRollovers(1);
          // For example, a start of 95,443,000,000 and a next PCR of 1,000,000 give 1,000,000 −
          // 95,443,000,000 + 95,443,717,688 = 1,717,688 µs.
          microSecondDuration += MpegHelper.PcrRolloverIntervalMicroseconds;
        }

        var fileRecordEnd = rolloverPcrReference.AddMicroseconds(nextPcr);
        if (begin != null && fileRecordEnd < begin.Value)
        {
          // Each file skipped before begin raises the returned sequence number, so it matches the
          // first file kept.
          resultSequenceNumber++;
          continue;
        }
        // Files are in time order, so the first file starting after end stops the walk.
        if (end != null && fileRecordStart > end.Value) break;
        resultList.Add(new SequenceSliceFile(
          sequence.FirstFileNumber + i,
          file.FirstPcrMicroSec,
          fileRecordStart,
          nextPcr,
          fileRecordEnd,
          microSecondDuration));
      }

      return (resultSequenceNumber, resultList.ToArray());
    }

    public static (DateTime Begin, DateTime End) GetDateRange(this RecordSequenceEntity recordSequence)
    {
      // Files must not be empty, because First() and Last() throw on an empty list.
      var begin = recordSequence.FirstPcrReference.AddMicroseconds(recordSequence.Files.First().FirstPcrMicroSec);
      var rolloverPcrReference = recordSequence.FirstPcrReference.AddPcrRollovers(recordSequence.RolloverFiles.Count);
      // While recording, the end falls back to the last file's first PCR.
      var end = rolloverPcrReference.AddMicroseconds(recordSequence.LastPcrMicroSec ?? recordSequence.Files.Last().FirstPcrMicroSec);
      return (begin, end);
    }

    public static string FileNumberToFileName(this int fileId)
    {
      // Pads to 11 digits, for example 42 becomes "00000000042.ts".
      return fileId.ToString().PadLeft(11, '0') + ".ts";
    }

    public static int FileNameToFileNumber(this string fileName)
    {
      // The ".ts" suffix is matched case-insensitively, and any suffix or number that cannot be
      // parsed throws RecordItemNotFoundException.
      if (!fileName.EndsWith(".ts", StringComparison.OrdinalIgnoreCase) ||
          !int.TryParse(fileName.Substring(0, fileName.Length-3), out var fileNumber))
        throw new RecordItemNotFoundException("Record file not found");
      
      return fileNumber;
    }
  }
}
