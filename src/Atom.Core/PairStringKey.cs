namespace Atom.Core
{
    /// <summary>
    /// A key with the text shown for it (e.g. an enum value and its description).
    /// </summary>
    public class PairStringKey<T>
    {
        public PairStringKey()
        {
        }

        public PairStringKey(T key, string text)
        {
            Key = key;
            Text = text;
        }

        public T Key { get; set; }

        public string Text { get; set; }

        public override string ToString() => Text;
    }
}
