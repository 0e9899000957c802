/*
 * Records the stapling spec from a per-part supplier in the deliverset settings of the part's
 * sheet, logs the step and yields the part with an identity transformation applied. Sheets without
 * deliverset settings are left as they are but are still logged and yielded.
 */
using System.Collections.Generic;
using Ixvera.Dorronex.Sheela.Lib.IFaces;
using Ixvera.Dorronex.Sheela.Lib.Logging;
using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.Lib.Values;

namespace Ixvera.Dorronex.Sheela.Lib.Simulator.Actions
{
    internal class StitchActorSheetPartParameters
    {
        /// <summary>
        /// The staple list travels with the spec into the log record; ActSheetPart itself reads
        /// only StaplingSpec.
        /// </summary>
        public StitchActorSheetPartParameters(Stapling staplingSpec, List<StapleSpec> staples )
        {
            StaplingSpec = staplingSpec;
            Staples = staples;
        }
        public Stapling StaplingSpec { get; }
        public List<StapleSpec> Staples { get; }
    }
    internal class StitchActorData
    {
        public string ActorName { get; }
        public StitchActorSheetPartParameters StitchActorSheetPartParameters { get; }
        public SheetPart InSheetPart { get; }
        public SheetPart OutSheetPart { get; }
        public StitchActorData(string actorName, StitchActorSheetPartParameters stitchActorSheetPartParameters, SheetPart inSheetPart, SheetPart outSheetPart)
        {
            ActorName = actorName;
            StitchActorSheetPartParameters = stitchActorSheetPartParameters;
            InSheetPart = inSheetPart;
            OutSheetPart = outSheetPart;
        }
    }

    /// <summary>
    /// The Stich actor will set the stitching in the deliveryset
    /// </summary>
    internal class ToStitch 
        : SheetPartActor
    {
        private static readonly ILogger _log = Logger.Instance;
        private readonly IActionLog _actionLog;
        private readonly StitchActorSheetPartParametersSupplier _supplier;
        public ToStitch(
            // For audit purposes
            IActionLog actionLog,
            StitchActorSheetPartParametersSupplier supplier)
        {
            _actionLog = actionLog;
            _supplier = supplier;
        }

        public override IEnumerable<SheetPart> ActSheetPart(SheetPart inSheetPart)
        {
            // Because this is an iterator, the supplier call, the settings update and the log
            // entry happen only when the result is enumerated.
            var par = _supplier.Invoke(inSheetPart);
            // The result of With replaces the settings, so nothing is stored when there are no
            // settings to derive from.
            if (inSheetPart.Sheet.DeliversetSettings != null)
            {
                inSheetPart.Sheet.DeliversetSettings = 
                    inSheetPart.Sheet.DeliversetSettings.With(par.StaplingSpec);
            }
            // The geometry is not touched: the identity transformation keeps position and
            // orientation.
            var outSheetPart = inSheetPart.Apply(Transformation.Identity);
            _actionLog.ToStitch(new StitchActorData("ToStitch", par, inSheetPart, outSheetPart));

            yield return outSheetPart;
        }
    }
}
