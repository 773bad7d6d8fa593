using System.Diagnostics;

/// <summary>
/// Command line of the capture program (VLC): reads the stream URL and writes it remuxed as
/// MPEG-TS to standard output, quietly, so that standard error stays silent unless it fails.
/// </summary>
internal sealed partial class ProcessPipeReader
{
    private string Arguments() =>
        $"-I dummy --quiet \"{_stream.StreamUrl}\" --sout=#std{{access=file,mux=ts,dst=-}} vlc://quit";

    /// <summary>
    /// Ends the capture program, which closes its output and so ends the copy.
    /// </summary>
    private static void CancelRequested(Process process) => process.Kill();
}
