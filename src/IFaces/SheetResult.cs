/*
 * Immutable pair of a sheet and its availability status, both set once by the constructor and read
 * only afterwards.
 */
using Ixvera.Dorronex.Sheela.Lib.Objects;

namespace Ixvera.Dorronex.Sheela.Lib.IFaces
{
    public class SheetResult
    {
        public SheetAvailability SheetAvailability { get; }
        public Sheet Sheet { get; }

        public SheetResult(SheetAvailability sheetAvailability, Sheet sheet)
        {
            SheetAvailability = sheetAvailability;
            Sheet = sheet;
        }
    }
}
