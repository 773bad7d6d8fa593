/*
 * Declares three plain enums with no explicit values, so members number from zero in listed order.
 */
namespace LorroRix.Client.ObjectData.Entities
{
    public enum InstantSpeedDataType
    {
        Speed,
        Gap,
        Power,
        RawSpeed,
        DisSpeed,
        AvgSpeedByCar,
        ClosingPoint
    }

    public enum InstantSpeedAggregation
    {
        None,
        Car
    }

    public enum InstantSpeedAlgorithm
    {
        Auto,
        DisFile
    }
}
