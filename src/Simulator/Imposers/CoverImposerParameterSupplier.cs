namespace Ixvera.Dorronex.Sheela.Lib.Simulator.Imposers
{
	/// <summary>
	/// Used to supply the final <see cref="CoverImposerParameters"/> after the main imposing flow has run.
	/// </summary>
	internal delegate CoverImposerParameters CoverImposerParametersSupplier ();
}
