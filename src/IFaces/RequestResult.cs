namespace Ixvera.Dorronex.Sheela.Lib.IFaces
{
	/// <summary>
	/// Indicates the result of a request.
	/// </summary>
	internal enum RequestResult
	{
		/// <summary>
		/// Zero is Available, so a default value means available.
		/// </summary>
		Available = 0,
		NotYetAvailable,
		Finished
	}
}
