using Ixvera.Dorronex.Sheela.Lib.Objects;

namespace Ixvera.Dorronex.Sheela.Lib.Simulator.Actions
{
    /// <summary>
    /// Used to supply the <see cref="ActorParameters"/> on the basis of current sheet part.
    /// </summary>
    internal delegate PrintActorSheetPartParameters PrintActorSheetPartParametersSupplier(SheetPart inSheetPart);
}
