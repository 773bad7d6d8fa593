/*
 * Immutable pair of a short name and a full name, both set once by the constructor.
 */
namespace LorroRix.DataStream.Impl.SwissTiming
{
    internal class FileItem
    {
        public FileItem(string name, string fullName)
        {
            Name = name;
            FullName = fullName;
        }

        public string Name { get; private set; }

        public string FullName { get; private set; }
    }
}
