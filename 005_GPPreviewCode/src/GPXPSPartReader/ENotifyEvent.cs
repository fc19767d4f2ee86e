namespace GPXPSPartReader
{
	/// <summary>
	/// NotifyEvent : Kinds of notify events, one for each of the FDS, FD and FP parts.
	/// </summary>
	public enum ENotifyEvent
	{
		/// <summary>
		/// Each value is distinct so a notification can be told apart by part kind; eError stays
		/// zero.
		/// </summary>
		eError = 0,
		eFDS = 0X11001011,
		eFD = 0X11001101,
		eFP = 0X11001110
	}
}
