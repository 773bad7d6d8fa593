/*
 * Kinds of pit board, with None first at value 0.
 */
namespace LorroRix.StaticData
{
    public enum PitBoardType
    {
        None,
        SodaRacingEquipement,
        Caseliner,
    }
}
