namespace LorroRix.Client.ModelMetier.Service;

/// <summary>What the pit board shows of the preset chosen in auto-select.</summary>
public enum PitBoardDisplayStatus
{
    Default,
    Selected,
    Displayed,
}
