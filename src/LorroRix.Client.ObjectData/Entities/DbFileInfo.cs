/*
 * Immutable pair of a file's short name and its full name, both set only by the constructor.
 */
namespace LorroRix.Client.ObjectData.Entities
{
    public class DbFileInfo
    {
        public DbFileInfo(string name, string fullName)
        {
            Name = name;
            FullName = fullName;
        }

        public string Name { get; private set; }

        public string FullName { get; private set; }
    }
}
