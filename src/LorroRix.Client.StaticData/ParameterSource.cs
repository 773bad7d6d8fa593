namespace LorroRix.Client.StaticData
{
	// Can't change any value in this enum due to server compatibility
	public enum ParameterSource
	{
		/// <summary>
		/// Numeric values are fixed explicitly because the server depends on them.
		/// </summary>
		NotDefined = 0,
		Car = 1,
		Class = 2,
		Track = 3,
	}
}
