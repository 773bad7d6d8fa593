/// <summary>
/// Last PCR written and the end-of-file notice of the splitter.
/// </summary>
internal sealed partial class PcrRecordSplitter
{
    /// <summary>
    /// Last PCR (µs) copied into a file; StreamManager keeps it as the end of the sequence when
    /// recording stops.
    /// </summary>
    internal long LastPcr { get => lastPcr; private set => lastPcr = value; }

    private void OnSegmentClosed() => session.OnRecordFileClosed();
}

/// <summary>
/// Stand-in for the hidden message table the splitter logs from: the messages are not decoded,
/// each id is logged as it is.
/// </summary>
internal static class ResourceStrings
{
    internal static string Get(int id) => "LibRecord message " + id;
}
