// Atom.IO.PitBoard (pit board device library, not among the sources): the settings of the pit
// boards the client drives, held in LorroRixClientConfig.PitBoardConfig (XmlSerializer) and edited
// in the client config property grid. The type chosen in PitBoardType picks the concrete class.
namespace Atom.IO.PitBoard;

[Serializable]
public abstract class PitBoardConfig : ICloneable
{
    /// <summary>Board size in pixels; the preset images are drawn at this size.</summary>
    public int Width { get; set; }

    public int Height { get; set; }

    public object Clone() => MemberwiseClone();

    /// <summary>Same board type and size: the client config compares a saved copy to the edited one.</summary>
    public override bool Equals(object? obj) => obj is PitBoardConfig c && c.GetType() == GetType() && c.Width == Width && c.Height == Height;

    public override int GetHashCode() => HashCode.Combine(GetType(), Width, Height);
}

[Serializable]
public class PitBoardSodaConfig : PitBoardConfig
{
}

[Serializable]
public class PitBoardCaselinerConfig : PitBoardConfig
{
}
