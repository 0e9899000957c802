/*
 * Each Produce call on ToPick asks the supplier for pick parameters and has the sheet creator make
 * a new sheet. It wraps that sheet as an unrotated part at the origin and logs a PickActorData
 * record. Produce then gives the output an order link and the part. The links chain the sheets one
 * after another on the "Stack" stack, beginning at Top, and Finish closes the chain to Bottom.
 * SetOutputLocation has to be called before Produce or Finish, because both write to _output.
 */
using System.Collections.Generic;
using Ixvera.Dorronex.Sheela.Lib.IFaces;
using Ixvera.Dorronex.Sheela.Lib.Logging;
using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.Lib.Values;
namespace Ixvera.Dorronex.Sheela.Lib.Simulator.Actions
{
    /// <summary>
    /// Picks pages according to pick desriptions and puts them on the stack. This actions is used to specify
    /// the input of a PDL file.
    /// </summary>
    internal class PickActorData
    {
        public string ActorName { get; }
        public PickActorSheetPartParameters PickActorSheetPartParameters { get; }
        public SheetSettings SheetSettings { get; }
        public SheetPart OutSheetPart { get; }

        public PickActorData(string actorName, PickActorSheetPartParameters pickActorSheetPartParameters, SheetSettings sheetSettings, SheetPart outSheetPart)
        {
            ActorName = actorName;
            PickActorSheetPartParameters = pickActorSheetPartParameters;
            SheetSettings = sheetSettings;
            OutSheetPart = outSheetPart;
        }
    }

    internal class ToPick : ISheetPartProducer
    {
        private static readonly ILogger _log = Logger.Instance;
        private readonly IActionLog _actionLog;
        private readonly ISheetCreator _sheetCreator;
        private readonly PickActorParametersSupplier _supplier;
        private IOutputLocation _output;

        public ToPick(IActionLog actionLog, ISheetCreator sheetCreator, PickActorParametersSupplier supplier)
        {
            _actionLog = actionLog;
            _sheetCreator = sheetCreator;
            _supplier = supplier;
        }

        public void SetOutputLocation(IOutputLocation output)
        {
            _output = output;
        }

        private SheetPart Act(SheetSettings sheetSettings)
        {
            var parameters = _supplier.Invoke(sheetSettings);

            var sheet = _sheetCreator.CreateSheet(parameters.FeedEdge, parameters.MediaDescription, parameters.MediaSource);
            // The part takes its id from the new sheet's Id, with Rotate0, the origin translation
            // and the sheet's feed-edge size.
            var sheetPart = new SheetPart(sheetSettings, new SheetPartId(sheet.Id), sheet, Orientation.Rotate0,
                Translation.Origin(), sheet.FeedEdgeSize);

            _actionLog.ToPick(new PickActorData("ToPick", parameters, sheetSettings, sheetPart));

            return sheetPart;
        }

        public Availability Produce(SheetSettings sheetSettings)
        {
            _log.Trace2("");
            
            // This is read before Act creates a sheet, so it names the previously created sheet,
            // and 0 stands for no sheet yet, which makes the link start at Top.
            var sheetPartId = _sheetCreator.CurrentSheetId == 0  ? SheetPartId.Top : new SheetPartId(_sheetCreator.CurrentSheetId);
            var sheetPart = Act(sheetSettings);

            // CurrentSheetId is read again after Act. If the creator moves from 0 to 1, the link
            // is (Top, 1), and the next call gives (1, 2).
            var order = new SheetPartOrderLink(sheetPartId, new SheetPartId(_sheetCreator.CurrentSheetId), "Stack");
            _output.AddOrderLink(order);
            _output.AddSheetPart(sheetPart);

            // Returns Available on every call; this method has no other outcome.
            return Availability.Available;
        }

        public void Finish()
        {
            // Links whatever sheet is current at the end to Bottom, which closes the chain that
            // Produce started at Top.
            _output.AddOrderLink(new SheetPartOrderLink(new SheetPartId(_sheetCreator.CurrentSheetId), SheetPartId.Bottom, "Stack"));
        }
    }
}
