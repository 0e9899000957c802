/*
 * Applies the punching spec to the sheet behind each sheet part, unless the parameters say it is
 * already punched, then logs the step and yields the part. The parameters come from a supplier
 * called once per part.
 */
using System.Collections.Generic;
using Ixvera.Dorronex.Sheela.Lib.IFaces;
using Ixvera.Dorronex.Sheela.Lib.Logging;
using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.Lib.Values;

namespace Ixvera.Dorronex.Sheela.Lib.Simulator.Actions
{
    internal class PunchActorSheetPartParameters
    {
        public PunchActorSheetPartParameters(Punching punchSpec, ParLine punchLine, bool prePunched)
        {
            PunchSpec = punchSpec;
            PunchLine = punchLine;
            PrePunched = prePunched;
        }
        public Punching PunchSpec { get; }
        public ParLine PunchLine { get; }
        public bool PrePunched { get; }
    }
    internal class PunchActorData
    {
        public string ActorName { get; }
        public PunchActorSheetPartParameters PunchActorSheetPartParameters { get; }
        public SheetPart InSheetPart { get; }
        public SheetPart OutSheetPart { get; }
        /// <summary>
        /// Log record pairing the part before and after punching with the parameters used.
        /// </summary>
        public PunchActorData(string actorName, PunchActorSheetPartParameters punchActorSheetPartParameters, SheetPart inSheetPart, SheetPart outSheetPart)
        {
            ActorName = actorName;
            PunchActorSheetPartParameters = punchActorSheetPartParameters;
            InSheetPart = inSheetPart;
            OutSheetPart = outSheetPart;
        }
    }
    /// <summary>
    /// The Punch actor is responsible for adding holes to the sheet.
    /// </summary>
    internal class ToPunch
        : SheetPartActor
    {
        private static readonly ILogger _log = Logger.Instance;
        private readonly IActionLog _actionLog;
        private readonly PunchActorSheetPartParametersSupplier _supplier;

        public ToPunch(
            // For audit purposes
            IActionLog actionLog,
            PunchActorSheetPartParametersSupplier supplier)
        {
            _actionLog = actionLog;
            _supplier = supplier;
        }

        public override IEnumerable<SheetPart> ActSheetPart(SheetPart inSheetPart)
        {
            // Because this is an iterator, the supplier, punching and logging run only when the
            // result is enumerated.
            var par = _supplier.Invoke(inSheetPart);
            // Pre-punched sheets skip WithPunching but are still logged and yielded.
            if (!par.PrePunched)
            {
                inSheetPart.Sheet.WithPunching(par.PunchSpec);
            }
            // The part with the identity transformation applied only feeds the log entry; the part
            // yielded is inSheetPart itself.
            var outSheetPart = inSheetPart.Apply(Transformation.Identity);
            _actionLog.ToPunch(new PunchActorData("ToPunch", par, inSheetPart, outSheetPart));

            yield return inSheetPart;
        }
    }
}
