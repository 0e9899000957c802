/*
 * Pass-through defaults: each helper returns a new one-item list holding the given item unchanged.
 * Actors use them for items they leave alone.
 */
namespace Ixvera.Dorronex.Sheela.Lib.Simulator.Actions
{
    using System.Collections.Generic;
    using IFaces;
    using Objects;

    internal static class ActorDefaults
    {
        public static IEnumerable<SheetPartOrderLink> PassOrderLink(SheetPartOrderLink orderLink)
        {
            return new List<SheetPartOrderLink> { orderLink };
        }

        public static IEnumerable<SheetPart> PassSheetPart(SheetPart sheetPart)
        {
            return new List<SheetPart> { sheetPart };
        }
    }
}
