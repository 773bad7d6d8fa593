// Stand-in for the pit board device library (Atom.IO.PitBoard, not among the sources; its picture
// and settings are in 024): the drivers of the two boards the client drives. No board is reachable
// from this machine and the settings hold no address, so every command fails with LastError set
// ("no pit board connected"); the picture is still drawn into Image.
namespace Atom.IO.PitBoard;

public interface IPitBoard
{
    ImageRenderer Image { get; }
    string LastError { get; }
    bool Draw();
    bool Clear();
    bool Deploy();
    bool Retract();
    bool Ping();
    bool SetBrightness(double brightness);
}

public abstract class PitBoardDevice : IPitBoard
{
    protected PitBoardDevice(PitBoardConfig config) => Image = new ImageRenderer(config?.Width ?? 1, config?.Height ?? 1);

    public ImageRenderer Image { get; }
    public string LastError { get; private set; }
    public bool Draw() => Fail();
    public bool Clear() => Fail();
    public bool Deploy() => Fail();
    public bool Retract() => Fail();
    public bool Ping() => Fail();
    public bool SetBrightness(double brightness) => Fail();

    private bool Fail()
    {
        LastError = GetType().Name + ": no pit board connected";
        return false;
    }
}

public class PitBoardSoda(PitBoardSodaConfig config) : PitBoardDevice(config);

public class PitBoardCaseliner(PitBoardCaselinerConfig config) : PitBoardDevice(config);
