using Ixvera.Dorronex.Sheela.Lib.Objects;

namespace Ixvera.Dorronex.Sheela.Lib.Simulator.Actions
{
    /// <summary>
    /// Used to supply the <see cref="FoldActorParameters"/> on the basis of current sheet part.
    /// </summary>
    internal delegate FoldActorSheetPartParameters FoldActorSheetPartParametersSupplier(SheetPart inSheetPart);
}
