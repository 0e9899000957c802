/*
 * Trims strips off the edges of a sheet part. Each trim line either shrinks the size, or shrinks
 * it and shifts the origin, starting from the part's current size. The resulting transformation is
 * applied to the part, and the deliverset settings of its sheet are updated from the trim spec.
 * The step is logged and the trimmed part yielded.
 */
using System.Collections.Generic;
using Ixvera.Dorronex.Sheela.Lib.IFaces;
using Ixvera.Dorronex.Sheela.Lib.Logging;
using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.Lib.Values;

namespace Ixvera.Dorronex.Sheela.Lib.Simulator.Actions
{

    internal class TrimActorSheetPartParameters
    {
        public TrimActorSheetPartParameters(List<ParLine> trimmings, Trimming trimSpec)
        {
            Trimmings = trimmings;
            TrimSpec = trimSpec;
        }

        public List<ParLine> Trimmings { get; }
        public Trimming TrimSpec { get; }
    }

    internal class TrimActorData
    {
        public string ActorName { get; }                                
        public TrimActorSheetPartParameters TrimActorSheetPartParameters { get; }
        public SheetPart InSheetPart { get; }
        public SheetPart OutSheetPart { get; }
        public Transformation Transformation { get; }
        public Size ResultSize { get; }

        public TrimActorData(string actorName, 
            TrimActorSheetPartParameters trimActorSheetPartParameters, 
            SheetPart inSheetPart, 
            SheetPart outSheetPart, 
            Transformation transformation, 
            Size resultSize) {
            ActorName = actorName;
            TrimActorSheetPartParameters = trimActorSheetPartParameters;
            InSheetPart = inSheetPart;
            OutSheetPart = outSheetPart;
            Transformation = transformation;
            ResultSize = resultSize;
        }
    }
    /// <summary>
    /// The Trim actor is responsible for trimming off a strip of a sheet.
    /// The strip can be given in any of the four directions of the sheet.
    /// </summary>
    internal class ToTrim
        : SheetPartActor
    {
        private static readonly ILogger _log = Logger.Instance;
        private readonly IActionLog _actionLog;
        private readonly TrimActorSheetPartParametersSupplier _supplier;

        public ToTrim(
            // For audit purposes
            IActionLog actionLog,
            TrimActorSheetPartParametersSupplier supplier)
        {
            _actionLog = actionLog;
            _supplier = supplier;
        }

        public override IEnumerable<SheetPart> ActSheetPart(SheetPart inSheetPart)
        {
            // Because this is an iterator, all of this, including the change to the sheet, runs
            // only when the result is enumerated.
            var par = _supplier.Invoke(inSheetPart);

            // This is the current factual size of the sheetPart
            var resultSize = inSheetPart.Size;
            // The translation starts from the origin, so it holds only the shift from this trim;
            // with no trim lines the size is unchanged and there is no shift.
            var resultTranslation = Translation.Origin();

            // Now foreach trim line
            foreach (var tl in par.Trimmings)
            {
                switch (tl.Direction)
                {
                    // From the left, X is the strip width: it comes off the width and the origin
                    // moves right by X.
                    case Direction.Left:
                        // Trimming from Left
                        resultSize = new Size(resultSize.Width - tl.Point.X, resultSize.Height);
                        resultTranslation = resultTranslation.Dx(tl.Point.X);
                        break;
                    // From the right, the line is measured against the original width, so
                    // everything beyond X goes. Example: width 210 trimmed left at 5 and right at
                    // 200 gives 205, then 205 - (210 - 200) = 195, with a shift of 5 in x.
                    case Direction.Right:
                        // Trimming from Right
                        resultSize = new Size(
                            resultSize.Width - (inSheetPart.Size.Width - tl.Point.X), resultSize.Height);
                        break;
                    // Top and Bottom mirror Left and Right along the y axis, using Point.Y and the
                    // original height.
                    case Direction.Top:
                        // Trimming from Top
                        resultSize = new Size(resultSize.Width, resultSize.Height - tl.Point.Y);
                        resultTranslation = resultTranslation.Dy(tl.Point.Y);
                        break;
                    case Direction.Bottom:
                        // Trimming from Bottom
                        resultSize = new Size(
                            resultSize.Width, resultSize.Height -
                            (inSheetPart.Size.Height - tl.Point.Y));
                        break;
                    // A trim line in any other direction throws.
                    default:
                        throw new System.InvalidOperationException();
                }
            }

            _log.Trace3($"ResultSize={resultSize} ResultTranslation={resultTranslation}");

            var transformation =
                new Transformation(resultTranslation, Orientation.Rotate0);

            var result = inSheetPart
                .With(resultSize)
                .Apply(transformation);

            var sheet = inSheetPart.Sheet;
            // Sheets without deliverset settings keep none; only the geometry changes.
            if (sheet.DeliversetSettings != null)
            {
                // With trim marks the trimming is cleared from the settings; the cast picks the
                // Trimming overload of With for the null.
                if (par.TrimSpec.Marks)
                {
                    sheet.DeliversetSettings = sheet.DeliversetSettings.With((Trimming?)null);
                }
                else
                {
                    sheet.DeliversetSettings = sheet.DeliversetSettings.With(par.TrimSpec);
                }
            }
            _actionLog.ToTrim(new TrimActorData("ToTrim", par, inSheetPart, result, transformation, resultSize));

            yield return result;
        }
    }
}
