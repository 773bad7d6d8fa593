namespace LorroRix.Client.ObjectData
{
    /// <summary>
    /// Window titles of the client views.
    /// </summary>
    public static class InfosConstants
    {
        public const string WINDOWTITLE_LEADERBOARD = "Leaderboard";
    }
}
