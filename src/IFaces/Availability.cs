namespace Ixvera.Dorronex.Sheela.Lib.IFaces
{
	/// <summary>
	/// Indicates if requested data is available, not yet available or if production has finished.
	/// </summary>
	public enum Availability
	{
		/// <summary>
		/// Zero is Available, so a default value means available.
		/// </summary>
		Available = 0,
		NotYetAvailable,
		Finished
	}
}
