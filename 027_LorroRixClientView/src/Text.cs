namespace LorroRix.Client.View
{
    /// <summary>
    /// Window titles of the views.
    /// </summary>
    public static class Text
    {
        public const string Messages_ViewTitle = "Race messages";
        public const string Statistics_ViewTitle = "Race statistics";
    }
}
