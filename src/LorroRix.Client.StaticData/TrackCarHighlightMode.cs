namespace LorroRix.Client.StaticData
{
	// Can't change any value in this enum due to server compatibility
	public enum TrackCarHighlightMode
	{
		/// <summary>
		/// Values are implicit from 0, so inserting a member shifts every later value.
		/// </summary>
		None,
		PowerModeAttack,
		PowerModeFanBoost,
		SafetyCar,
	}
}
