/*
 * Lists three connection modes, each pinned to an explicit integer value.
 */
namespace LorroRix.Client.StaticData
{
	public enum EConnectionMode
	{
		StandAlone = 0,
		Remote = 1,
		ClientServer = 2,

	}
}
