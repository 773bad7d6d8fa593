/*
 * Power mode settings: an integer value, a display name and a colour string for each of the
 * standard, attack and fanboost modes, plus a full-load mean time.
 */
namespace LorroRix.ObjectData.DataStream
{
    public interface IDataStreamFE
    {
        int PowerModeStandard { get; set; }
        int PowerModeAttack { get; set; }
        int PowerModeFanboost { get; set; }
        int FullLoadMeanTime { get; set; }
        string PowerModeStandardDisplayName { get; set; }
        string PowerModeAttackDisplayName { get; set; }
        string PowerModeFanboostDisplayName { get; set; }
        string PowerModeStandardColor { get; set; }
        string PowerModeAttackColor { get; set; }
        string PowerModeFanboostColor { get; set; }
    }
}
