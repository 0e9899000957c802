using Ixvera.Dorronex.Sheela.Lib.Objects;

namespace Ixvera.Dorronex.Sheela.Lib.Simulator.Actions
{
	/// <summary>
	/// Used to supply the <see cref="CutActorSheetPartParameters"/> on the basis of current sheet part.
	/// </summary>
	internal delegate CutActorSheetPartParameters CutActorSheetPartParameterSupplier(SheetPart inSheetPart);
}
