/*
 * Applies a folding step to a sheet part and reports it to an action log. ToSheetFold asks its
 * supplier for the part's fold parameters, then records the fold either on the sheet itself or in
 * the sheet's deliverset settings. It passes the part through an identity transformation and logs
 * the parameters, input and output together as SheetFoldActorData.
 */
namespace Ixvera.Dorronex.Sheela.Actions
{
    using System.Collections.Generic;
    using Lib.Extractor;
    using Lib.IFaces;
    using Lib.Objects;
    using Lib.Simulator.Actions;

    /// <summary>
    /// Per-part fold parameters from the supplier: OnSheet chooses where a fold is recorded, and a
    /// null FoldSpec means no fold is recorded.
    /// </summary>
    internal class SheetFoldActorSheetPartParameters
    {
        public SheetFoldActorSheetPartParameters(bool onSheet, Lib.Values.Folding? foldSpec, Lib.Values.FoldLine[] foldLines)
        {
            OnSheet = onSheet;
            FoldSpec = foldSpec;
            FoldLines = foldLines;
        }

        public bool OnSheet { get; }
        public Lib.Values.Folding? FoldSpec { get; }
        public Lib.Values.FoldLine[] FoldLines { get; }
    }

    internal class SheetFoldActorData
    {
        public SheetFoldActorData(string actorName,
            SheetFoldActorSheetPartParameters sheetFoldActorSheetPartParameters,
            SheetPart inSheetPart,
            SheetPart outSheetPart)
        {
            ActorName = actorName;
            SheetFoldActorSheetPartParameters = sheetFoldActorSheetPartParameters;
            InSheetPart = inSheetPart;
            OutSheetPart = outSheetPart;
        }

        public string ActorName { get; }
        public SheetFoldActorSheetPartParameters SheetFoldActorSheetPartParameters { get; }
        public SheetPart InSheetPart { get; }
        public SheetPart OutSheetPart { get; }
    }

    internal class ToSheetFold : SheetPartActor
    {
        public ToSheetFold(IActionLog actionLog, SheetFoldSheetPartParametersSupplier supplier)
        {
            this._actionLog = actionLog;
            this._supplier = supplier;
        }

        public override IEnumerable<SheetPart> ActSheetPart(SheetPart inSheetPart)
        {
            // The supplier decides the parameters for each input part; FoldLines is not read here
            // and only reaches the log.
            var p = _supplier(inSheetPart);

            if (p.FoldSpec != null)
            {
                var foldSpec = p.FoldSpec.Value;
                if (p.OnSheet)
                {
                    inSheetPart.Sheet.WithFolding(foldSpec);
                }
                else if (inSheetPart.Sheet.DeliversetSettings != null)
                {
                    // Without OnSheet the fold goes into the deliverset settings as a multi-fold
                    // of the spec's type and print side; when those settings are null nothing is
                    // recorded.
                    inSheetPart.Sheet.DeliversetSettings = inSheetPart.Sheet.DeliversetSettings.
                        WithMultiFolding(foldSpec.Type, foldSpec.FoldPrintSide);
                }
            }

            // Applying the identity transformation leaves the part's geometry as it is; the fold
            // shows up only in the recorded settings.
            var result = inSheetPart.Apply(Lib.Values.Transformation.Identity);
			_actionLog.ToSheetFold(new SheetFoldActorData("ToSheetFold", p, inSheetPart, result));
            // As an iterator, the body, including the sheet changes and the log entry, runs only
            // when the caller enumerates the result, and exactly one part is yielded.
            yield return result;
        }

        private readonly IActionLog _actionLog;
        private readonly SheetFoldSheetPartParametersSupplier _supplier;
    }
}
