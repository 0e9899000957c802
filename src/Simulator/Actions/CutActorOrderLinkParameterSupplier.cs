namespace Ixvera.Dorronex.Sheela.Lib.Simulator.Actions
{
	/// <summary>
	/// Used to supply the final <see cref="CutActorOrderLinkParameters"/> after the main imposing flow has run.
	/// </summary>
	internal delegate CutActorOrderLinkParameters CutActorOrderLinkParameterSupplier ();
}
