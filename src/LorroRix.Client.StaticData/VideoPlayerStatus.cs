namespace LorroRix.Client.StaticData
{
	/// <summary>
	/// Comes directly from VLC api
	/// </summary>
	public enum VideoPlayerStatus
	{
		/// <summary>
		/// The order mirrors the player states, so members map by their underlying value.
		/// </summary>
		NothingSpecial,
		Opening,
		Buffering,
		Playing,
		Paused,
		Stopped,
		Ended,
		Error,
	}
}
