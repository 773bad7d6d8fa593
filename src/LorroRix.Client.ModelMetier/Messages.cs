/// <summary>
/// Texts of the log lines the calculation blocs write.
/// </summary>
internal static class Messages
{
    public const string ExceptionError = " : ";
}
