/*
 * Immutable pair of a folder path and a display name, both set once in the constructor and exposed
 * read-only.
 */
namespace LorroRix.Client.View
{
    public class FtpFolder 
    {
        private readonly string folderPath;
        private readonly string folderName;

        public FtpFolder(string folderPath, string folderName)
        {
            this.folderPath = folderPath;
            this.folderName = folderName;
        }

        public string Path => this.folderPath;
        public string Name => this.folderName;
    }
}
