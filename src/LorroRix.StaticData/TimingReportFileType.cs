/*
 * Formats of timing report files. None (0) means no format.
 */
namespace LorroRix.StaticData
{
    public enum TimingReportFileType
    {
        None = 0,
        AlkamelAnalysisCSV = 1,
    }
}
