/*
 * For each incoming sheet part, ToPrint asks the supplier for print parameters, sets the sheet's
 * imposition from them, logs a PrintActorData record, and yields the same part back unchanged.
 * PrintActorSheetPartParameters is an immutable bundle of a rotation flag, front and back image
 * shifts, four non-printable margins and optional bar specs. In this code, only the rotation flag
 * and the two image shifts are read. The margins and bar specs appear only inside the logged
 * record.
 */
using System.Collections.Generic;
using Ixvera.Dorronex.Sheela.Lib.Logging;
using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.Lib.Values;
using Ixvera.Dorronex.Sheela.Lib.IFaces;

namespace Ixvera.Dorronex.Sheela.Lib.Simulator.Actions
{

    /// <summary>
    /// Prints onto sheets created by a prior Pick actor. This action is used to specify
    /// the content of a PDL file.
    /// </summary>
    internal class PrintActorSheetPartParameters
    {
        public bool Rotate180 { get; }
        public Translation FrontImageShift { get; }
        public Translation BackImageShift { get; }
        public Length NonPrintableTop { get; }
        public Length NonPrintableBottom { get; }
        public Length NonPrintableLeft { get; }
        public Length NonPrintableRight { get; }
        public BarSpec? ColorBarSpec { get; }
        public BarSpec? InfoBarSpec { get; }

        public PrintActorSheetPartParameters(bool rotate180, Translation frontImageShift, Translation backImageShift, Length nonPrintableTop, Length nonPrintableBottom, Length nonPrintableLeft, Length nonPrintableRight, BarSpec? colorBarSpec, BarSpec? infoBarSpec)
        {
            Rotate180 = rotate180;
            FrontImageShift = frontImageShift;
            BackImageShift = backImageShift;
            NonPrintableTop = nonPrintableTop;
            NonPrintableBottom = nonPrintableBottom;
            NonPrintableLeft = nonPrintableLeft;
            NonPrintableRight = nonPrintableRight;
            ColorBarSpec = colorBarSpec;
            InfoBarSpec = infoBarSpec;
        }
    }

    internal class PrintActorData
    {
        public string ActorName { get; }
        public PrintActorSheetPartParameters PrintActorSheetPartParameters { get; }
        public SheetPart InSheetPart { get; }
        public SheetPart OutSheetPart { get; }

        public PrintActorData(string actorName, PrintActorSheetPartParameters printActorSheetPartParameters, SheetPart inSheetPart, SheetPart outSheetPart)
        {
            ActorName = actorName;
            PrintActorSheetPartParameters = printActorSheetPartParameters;
            InSheetPart = inSheetPart;
            OutSheetPart = outSheetPart;
        }
    }

    internal class ToPrint : SheetPartActor
    {
        private static readonly ILogger _log = Logger.Instance;
        private readonly IActionLog _actionLog;
        private readonly PrintActorSheetPartParametersSupplier _supplier;    

        public ToPrint(IActionLog actionLog, PrintActorSheetPartParametersSupplier supplier)
        {
            _actionLog = actionLog;
            _supplier = supplier;
        }

        /// <summary>
        /// As an iterator, this body runs only when the caller enumerates the result, so neither
        /// the imposition nor the log entry happens until then. Enumerating the result again
        /// repeats both steps.
        /// </summary>
        public override IEnumerable<SheetPart> ActSheetPart(SheetPart inSheetPart)
        {
            var sheet = inSheetPart.Sheet;
            var parameters = _supplier.Invoke(inSheetPart);
            var translate = Transformation.Identity;
            // Without Rotate180 the imposition uses Identity; with it, a 180° orientation is
            // combined with a translation by the part's full size, e.g. 210 by 297 for a part of
            // that size.
            if (parameters.Rotate180)
            {
                translate = translate.TransOrient(new Translation(inSheetPart.Size.Width, inSheetPart.Size.Height), Orientation.Rotate180);
            }
            // Replaces any imposition already set on this sheet, using the rotation plus the
            // separate front and back shifts.
            sheet.Imposition = new Imposition(translate, parameters.FrontImageShift, parameters.BackImageShift);

            // The out part is the input object itself, so the log record holds the same part on
            // both sides.
            var outSheetPart = inSheetPart;
            _actionLog.ToPrint(new PrintActorData("ToPrint", parameters, inSheetPart, outSheetPart));
            yield return outSheetPart;
        }
    }
}
