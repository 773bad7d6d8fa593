/*
 * Holds six read-only change flags that are set once through the constructor, since every setter
 * is private, so whoever receives an instance can test each flag separately.
 */
namespace LorroRix.Client.ObjectData.PersistenceData;

public class LorroRixClientConfigArg
{
    /// <summary>
    /// All six arguments are positional bools, so call sites must follow this parameter order. It
    /// starts with the web API flag, not with the strategy engine flag that is assigned first
    /// below.
    /// </summary>
    public LorroRixClientConfigArg(bool webApiConfHasChanged, bool strategyEngineHasChanged, bool followCurrentSessionHasChanged, bool movingAverageLapCountChanged, bool useDriverShortNameHasChanged, bool pitBoardHasChanged)
    {
        StrategyEngineHasChanged = strategyEngineHasChanged;
        WebApiConfHasChanged = webApiConfHasChanged;
        FollowCurrentSessionHasChanged = followCurrentSessionHasChanged;
        MovingAverageLapCountChanged = movingAverageLapCountChanged;
        UseDriverShortNameHasChanged = useDriverShortNameHasChanged;
        PitBoardHasChanged = pitBoardHasChanged;
    }

    public bool WebApiConfHasChanged { get; private set; }
    public bool StrategyEngineHasChanged { get; private set; }
    public bool FollowCurrentSessionHasChanged { get; private set; }
    public bool MovingAverageLapCountChanged { get; private set; }
    public bool UseDriverShortNameHasChanged { get; private set; }
    public bool PitBoardHasChanged { get; private set; }
}
