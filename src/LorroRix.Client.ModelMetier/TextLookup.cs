namespace LorroRix.Client.ModelMetier
{
    /// <summary>
    /// Stand-in for the table of hidden strings the code reads by number. The table is not part of
    /// the sources: each number gives a placeholder, never the hidden text.
    /// </summary>
    internal static class TextLookup
    {
        internal static string jm(int id) => "#" + id;
    }
}
