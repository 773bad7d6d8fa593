/// <summary>
/// Contract for a value source that reports readiness, yields an untyped value, and resets.
/// </summary>
internal interface IValueProvider
{
    bool IsReady();

    object GetValue();

    void Reset();
}
