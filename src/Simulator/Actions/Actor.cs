namespace Ixvera.Dorronex.Sheela.Lib.Simulator.Actions
{
    using System.Collections.Generic;
    using IFaces;
    using Objects;

    /// <summary>
    /// Every actor must handle both sheet parts and order links.
    /// </summary>
    internal abstract class Actor
    {
        public abstract void Initialize(SheetSettings sheetSettings);
        public abstract IEnumerable<SheetPart> ActSheetPart(SheetPart sheetPart);
        public abstract IEnumerable<SheetPartOrderLink> ActOrderLink(SheetPartOrderLink orderLink);
    }
}
