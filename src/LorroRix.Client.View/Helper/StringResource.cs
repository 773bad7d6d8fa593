namespace LorroRix.Client.View.Helper
{
    /// <summary>
    /// Keys of the view texts (window titles).
    /// </summary>
    public static class StringResource
    {
        public const string Title_Window_Scheduler = "Scheduler";
    }
}
