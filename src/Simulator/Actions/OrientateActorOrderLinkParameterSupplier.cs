namespace Ixvera.Dorronex.Sheela.Lib.Simulator.Actions
{
	/// <summary>
	/// Used to supply the final <see cref="OrientateActorOrderLinkParameters"/> after the main imposing flow has run.
	/// </summary>
	internal delegate OrientateActorOrderLinkParameters OrientateActorOrderLinkParametersSupplier();
}
