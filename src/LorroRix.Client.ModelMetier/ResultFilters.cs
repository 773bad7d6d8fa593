/// <summary>
/// Subclass of TimingDataReader that adds only an empty parameterless constructor.
/// </summary>
internal sealed class ResultFilters : TimingDataReader
{
    public ResultFilters()
    {
    }
}
