/*
 * Builds an HLS media playlist as M3U8 text for a slice of recorded files. It writes a header with
 * version 3, the slice's media sequence number and the target duration, then one EXTINF line and
 * one URL per file, and ends with EXT-X-ENDLIST. Each URL comes from passing the zero-padded file
 * name from RecordSequenceExtensions.FileNumberToFileName through the caller's formatUrl delegate.
 */
using Atom.LibRecord.Models.Results;
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;

namespace Atom.LibRecord.Utils
{
  public static class HlsFileGenerator
  {
    /// <summary>
    /// Content type to send with the generated playlist.
    /// </summary>
    public const string M3U8ContentType = "application/vnd.apple.mpegurl";

    public static string GenerateM3U8Content(
      SequenceSliceResult recordSlice,
      long maxFileDuration,
      Func<string, string> formatUrl,
      CancellationToken cancellationToken = default)
    {
      var sb = new StringBuilder("#EXTM3U");
      sb.AppendLine();
      sb.AppendLine("#EXT-X-VERSION:3");
      sb.AppendLine($"#EXT-X-MEDIA-SEQUENCE:{recordSlice.SequenceNumber}");
      sb.AppendLine($"#EXT-X-TARGETDURATION:{maxFileDuration}");
      // RecordFiles must hold at least one entry, because First() throws InvalidOperationException
      // on an empty sequence.
      sb.AppendLine(string.Format("#EXT-X-DISCONTINUITY-SEQUENCE:0", recordSlice.RecordFiles.First().Begin));
      foreach (var file in recordSlice.RecordFiles)
      {
        // Cancellation is checked once per file, so a long slice can be stopped partway through.
        cancellationToken.ThrowIfCancellationRequested();
        // Durations are stored in microseconds. A file longer than twice maxFileDuration seconds
        // is left out: with 10, a 25 s file is skipped and a 19.5 s file is kept.
        if (file.MicrosecondDuration / 1_000_000.0 > maxFileDuration * 2)
          continue;

        // Invariant culture keeps a dot as the decimal separator whatever the thread culture,
        // giving for example "#EXTINF:6.006,".
        sb.AppendLine($"#EXTINF:{(file.MicrosecondDuration / 1_000_000.0).ToString(CultureInfo.InvariantCulture)},");
        sb.AppendLine(formatUrl(RecordSequenceExtensions.FileNumberToFileName(file.FileNumber)));
      }
      sb.AppendLine("#EXT-X-ENDLIST");
      return sb.ToString();
    }
  }
}
