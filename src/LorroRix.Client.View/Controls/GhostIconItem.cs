using LorroRix.StaticData;

namespace LorroRix.Client.View.Controls
{
    /// <summary>
    /// One choice of ghost icon in a list: the icon, its description (shown) and its image path.
    /// </summary>
    public class GhostIconItem
    {
        public GhostIconItem(GhostIcon value, string description, string imagePath)
        {
            Value = value;
            Description = description;
            ImagePath = imagePath;
        }

        public GhostIcon Value { get; }

        public string Description { get; }

        public string ImagePath { get; }

        public override string ToString() => Description;
    }
}
