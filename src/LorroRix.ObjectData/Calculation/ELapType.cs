/*
 * Lap kinds with explicit values 0 to 2, so numbering stays fixed.
 */
namespace LorroRix.ObjectData.Calculation
{
	public enum ELapType
	{
		Real = 0,
		Completed = 1,
		Extrapolated = 2,
	}
}
