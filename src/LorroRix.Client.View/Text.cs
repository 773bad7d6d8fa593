namespace LorroRix.Client.View
{
    /// <summary>
    /// Window and dialog titles of the views.
    /// </summary>
    public static class Text
    {
        public const string Messages_ViewTitle = "Race messages";
        public const string Statistics_ViewTitle = "Race statistics";
        public const string DialogTitle_ExportToExcel = "Export to Excel";
    }
}
