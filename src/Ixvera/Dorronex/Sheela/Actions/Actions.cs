using Ixvera.Dorronex.Sheela.Lib.Simulator.Actions;

namespace Ixvera.Dorronex.Sheela.Actions
{
	/// <summary>
	/// Used to supply the <see cref="ActorParameters"/> on the basis of current sheet part.
	/// </summary>
	internal delegate SheetFoldActorSheetPartParameters SheetFoldSheetPartParametersSupplier(Lib.Objects.SheetPart inSheetPart);
}
