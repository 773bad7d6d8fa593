namespace LorroRix.Client.Resources
{
    /// <summary>
    /// Texts of the reporting view (messages, dialog buttons).
    /// </summary>
    public static class Strings
    {
        public const string MessageRenameReportNotAllowed = "Die Vorlage kann nicht umbenannt werden.";
        /// <summary>
        /// Begins with a space so it reads on from the text placed before it.
        /// </summary>
        public const string MessageReportChanged = " wurde geändert. Änderungen speichern?";
        public const string LblDisplayPreviewNoCarsWarningTitle = "Keine Fahrzeuge";
        public const string LblDisplayPreviewNoCarsWarning = "Dieses Element zeigt noch keine Fahrzeugdaten.";
        public const string Save = "Speichern";
        public const string DontSave = "Nicht speichern";
        public const string Cancel = "Abbrechen";
    }
}
