/*
 * Base for actors that transform only sheet parts. Initialization is a sealed no-op, and order
 * links are always passed through unchanged.
 */
namespace Ixvera.Dorronex.Sheela.Lib.Simulator.Actions
{
    using IFaces;
    using Objects;

    internal abstract class SheetPartActor : Actor
    {
        public sealed override void Initialize(SheetSettings sheetSettings)
        {
        }

        public sealed override System.Collections.Generic.IEnumerable<SheetPartOrderLink> ActOrderLink(SheetPartOrderLink orderLink)
        {
            return ActorDefaults.PassOrderLink(orderLink);
        }
    }
}
