/*
 * Turns incoming sheet parts into projected leaves. Each group of sheet parts that the order chain
 * iterator releases gets a front and a back page placement, taken in pairs from InputQueue, plus
 * page-number instructions, and is then passed to the output location. Produce and Finish drive
 * the flow: both forward order links before draining sheet parts from the input into the iterator,
 * and both act on released groups while enough placements are queued. Produce also asks the input
 * for more sheet parts when the queue holds more placements than the pending sheet parts will use.
 * After Finish, groups are acted on even with two or no placements left, using a ghost front
 * placement.
 */
using Ixvera.Dorronex.Sheela.Lib.IFaces;
using Ixvera.Dorronex.Sheela.Lib.Logging;
using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.Lib.ParameterConverters;
using Ixvera.Dorronex.Sheela.Lib.Utils;
using Ixvera.Dorronex.Sheela.Lib.Values;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixvera.Dorronex.Sheela.Lib.Simulator.Actions
{

    /// <summary>
    /// Per-sheet-part settings obtained through the supplier; NumberTheLeaf advances the
    /// page-number counter once for each non-empty face.
    /// </summary>
    class ProjectActorSheetPartParameters
    {
        public PageNumberCounter PageNumberValue { get; }
        public PageNumberParameters? PageNumber { get; }
        public ContentOrientation JobContentOrientation { get; }
        public Size ReferenceSheetPartSize { get; }

        public ProjectActorSheetPartParameters(Size referenceSheetPartSize, PageNumberCounter pageNumberValue, PageNumberParameters? pageNumber)
        {
            PageNumberValue = pageNumberValue;
            PageNumber = pageNumber;
            // Only a strictly wider-than-tall size counts as landscape, so 297 by 210 gives
            // LANDSCAPE, while a square size gives PORTRAIT.
            JobContentOrientation = referenceSheetPartSize.Height < referenceSheetPartSize.Width ? ContentOrientation.LANDSCAPE : ContentOrientation.PORTRAIT;
            ReferenceSheetPartSize = referenceSheetPartSize;
        }
    }

    class ToProjectData
    {
        public string ActorName { get; }
        public SheetPart SheetPart { get; }
        public Transformation FrontTransformation { get; }
        public Transformation BackTransformation { get; }

        public ToProjectData(string actorName, SheetPart sheetPart, Transformation frontTransformation, Transformation backTransformation)
        {
            ActorName = actorName;
            SheetPart = sheetPart;
            FrontTransformation = frontTransformation;
            BackTransformation = backTransformation;
        }
    }

    class ToNumberData
    {
        public string ActorName { get; }
        public SheetPart SheetPart { get; }
        public Transformation FrontPageNumberTransformation { get; }
        public Transformation BackPageNumberTransformation { get; }

        public PageNumberInstruction? PageNumberFront { get; }
        public PageNumberInstruction? PageNumberBack { get; }
        /// <summary>
        /// Holds the block size chosen by PlaceThePageNumbers, which is the reference size only
        /// when the sheet part matches it in either orientation.
        /// </summary>
        public Size ReferenceSheetPartSize { get; }

        public ToNumberData(string actorName, SheetPart sheetPart, Transformation frontPageNumberTransformation, Transformation backPageNumberTransformation, PageNumberInstruction? pageNumberFront, PageNumberInstruction? pageNumberBack, Size referenceSheetPartSize)
        {
            ActorName = actorName;
            SheetPart = sheetPart;
            FrontPageNumberTransformation = frontPageNumberTransformation;
            BackPageNumberTransformation = backPageNumberTransformation;
            PageNumberFront = pageNumberFront;
            PageNumberBack = pageNumberBack;
            ReferenceSheetPartSize = referenceSheetPartSize;
        }
    }

    /// <summary>
    /// Leaf and binding edges logged once per group; Act defaults both to Left when the front
    /// placement has no content settings.
    /// </summary>
    class ReallyLeafActorData
    {
        public string ActorName { get; }
        public SheetPart InSheetPart { get; }
        public LeafEdge LeafEdge { get; }
        public BindingEdge BindingEdge { get; }

        public ReallyLeafActorData(string actorName, SheetPart inSheetPart, LeafEdge leafEdge, BindingEdge bindingEdge)
        {
            ActorName = actorName;
            InSheetPart = inSheetPart;
            LeafEdge = leafEdge;
            BindingEdge = bindingEdge;
        }
    }

    class ToProject : ISheetPartConsumer, ISheetPartProducer, IPlacementConsumer
    {
        private readonly IActionLog _actionLog;
        /// <summary>
        /// Called with a sheet part to get its parameters; Act uses the group's first sheet part
        /// for numbering, while PlaceThePageNumbers calls it for each sheet part.
        /// </summary>
        private readonly ProjectActorSheetPartParametersSupplier _supplier;

        private IInputLocation _input;
        private IOutputLocation _output;

        /// <summary>
        /// Placements are consumed two at a time by Act; this must be set before Produce or Finish
        /// runs, as must the input and output locations.
        /// </summary>
        public IPlacementInputQueue InputQueue { get; set; }

        /// <summary>
        /// Collects sheet parts and order links and releases sheet parts in groups once their order
        /// chain allows; its pending count feeds the placement thresholds in Produce.
        /// </summary>
        private OrderChainIterator _orderChainIterator;
        /// <summary>
        /// Set only by Finish; it lets PropagateSheetParts act with two or zero placements left and
        /// decides when a group counts as the last one.
        /// </summary>
        private bool _isFinished;
        private static readonly ILogger _log = Logger.Instance;

        public ToProject(IActionLog actionLog, ProjectActorSheetPartParametersSupplier supplier)
        {
            _actionLog = actionLog;
            _supplier = supplier;
            _orderChainIterator = new OrderChainIterator();
            _isFinished = false;
        }

        public void SetOutputLocation(IOutputLocation output)
        {
            _output = output;
        }

        public void SetInputLocation(IInputLocation input)
        {
            _input = input;
        }

        private void Act(List<SheetPart> sheetParts, bool isLastSheetPart, Placement ghostFrontPlacement)
        {
            Placement firstPlacement;
            Placement secondPlacement;
            // With four or more queued, the next two become front and back, which leaves at least
            // two behind.
            if (InputQueue.Count >= 4)
            {
                firstPlacement = InputQueue.Dequeue();
                secondPlacement = InputQueue.Dequeue();
            }
            else if (InputQueue.Count == 2)
            {
                // A head placement flagged ForceToLastLeaf is held back for the last leaf: earlier
                // groups get the ghost front and an empty back, and the two queued placements stay
                // in the queue.
                if (!isLastSheetPart && InputQueue.Peek().ForceToLastLeaf)
                {
                    firstPlacement = ghostFrontPlacement;
                    secondPlacement = Placement.Empty;
                }
                else
                {
                    firstPlacement = InputQueue.Dequeue();
                    secondPlacement = InputQueue.Dequeue();
                }
            }
            else if (InputQueue.Count == 0)
            {
                firstPlacement = ghostFrontPlacement;
                secondPlacement = Placement.Empty;
            }
            else
            {
                // Only a count of one or three reaches this throw.
                throw new InvalidProgramException("Expecting 0 2 or more placements");
            }

            LeafEdge leafEdge = LeafEdge.Left;
            BindingEdge bindingEdge = BindingEdge.Left;
            if (firstPlacement.PageSettings != null && firstPlacement.PageSettings.Content != null)
            {
                leafEdge = firstPlacement.PageSettings.Content.LeafEdge;
                bindingEdge = firstPlacement.PageSettings.Content.BindingEdge;
            }

            // Logged once per group against its first sheet part.
            _actionLog.ToReallyLeaf(new ReallyLeafActorData("ToReallyLeaf", sheetParts[0], leafEdge, bindingEdge));

            PageNumberInstruction? pageNumberFront;
            PageNumberInstruction? pageNumberBack;

            // Numbers are computed once per group from the first sheet part's parameters, so every
            // sheet part in the group gets the same front and back instruction; a face that is
            // empty takes no number.
            NumberTheLeaf(_supplier(sheetParts[0]), !firstPlacement.IsEmpty, out pageNumberFront, !secondPlacement.IsEmpty, out pageNumberBack);

            // Each sheet part of the group is placed with the same two placements and the same
            // leaf edge.
            foreach (var sheetPart in sheetParts)
            {
                PlaceThePages(sheetPart, firstPlacement, secondPlacement, leafEdge);
                PlaceThePageNumbers(sheetPart, pageNumberFront, pageNumberBack);
            }
        }

        /// <summary>
        /// Leaves both outputs null when the parameters carry no page-number settings. The front
        /// face draws from the counter before the back face, so with both faces filled and the
        /// counter yielding 7 and then 8, the front gets 7 and the back gets 8. The back alignment
        /// is the front one passed through SwapOver with LeafEdge.Left.
        /// </summary>
        private void NumberTheLeaf(ProjectActorSheetPartParameters parameters, bool frontFaceNotEmpty, out PageNumberInstruction? pageNumberFront, bool backFaceNotEmpty, out PageNumberInstruction? pageNumberBack)
        {
            pageNumberFront = null;
            pageNumberBack = null;

            if (parameters.PageNumber != null)
            {
                if (frontFaceNotEmpty)
                {
                    pageNumberFront = new PageNumberInstruction
                    {
                        Alignment = parameters.PageNumber.Value.Alignment,
                        PageNumber = parameters.PageNumberValue.Inc()
                    };
                }
                if (backFaceNotEmpty)
                {
                    var alignment = parameters.PageNumber.Value.Alignment.SwapOver(LeafEdge.Left);
                    pageNumberBack = new PageNumberInstruction
                    {
                        Alignment = alignment,
                        PageNumber = parameters.PageNumberValue.Inc()
                    };
                }
            }
        }

        private void PlaceThePageNumbers(SheetPart inSheetPart, PageNumberInstruction? pageNumberFront, PageNumberInstruction? pageNumberBack)
        {

            var parameters = _supplier(inSheetPart);
            var referenceSheetPartSize = parameters.ReferenceSheetPartSize;
            var sizeExclTab = ProjectActorParameterConverter.SizeExcludingTab(inSheetPart);

            Size paletDependentBlockSize;
            // Worked case: with a reference of 210 by 297 and a sheet part of 297 by 210 excluding
            // the tab, the swapped size matches, so the block is 210 by 297; any size that matches
            // in neither orientation is used as it is.
            if ((sizeExclTab == referenceSheetPartSize) || (sizeExclTab.Swapped() == referenceSheetPartSize))
            {
                paletDependentBlockSize = referenceSheetPartSize;
            }
            else
            {
                paletDependentBlockSize = sizeExclTab;
            }

            Transformation frontTransformation = Transformation.Identity;
            // The back face is mirrored with Flip180 across the block width.
            var backTransformation = new Transformation(new Translation(paletDependentBlockSize.Width, Length.ZeroPT), Orientation.Flip180);

            var jobContentOrientation = AsContentOrientation(referenceSheetPartSize);
            var mediaDepContentOrientation = AsContentOrientation(sizeExclTab);
            // Holds only when the sheet part matched the reference in the swapped orientation of a
            // non-square size. In the 297 by 210 case above, both faces get a quarter turn with
            // translations of 210: the front by 270 degrees and the back by 90.
            if (paletDependentBlockSize == referenceSheetPartSize && mediaDepContentOrientation != jobContentOrientation)
            {
                var dt = new Translation(paletDependentBlockSize.Width, Length.ZeroMM);
                var rotate90 = new Transformation(dt, Orientation.Rotate90);

                var ut = new Translation(Length.ZeroMM, paletDependentBlockSize.Width);
                var rotate270 = new Transformation(ut, Orientation.Rotate270);

                frontTransformation *= rotate270;
                backTransformation *= rotate90;
            }

            // The logged size is the chosen block size, which is not necessarily the reference
            // size.
            _actionLog.ToNumber(new ToNumberData("ToNumber", inSheetPart, frontTransformation, backTransformation, pageNumberFront, pageNumberBack, paletDependentBlockSize));
        }

        /// <summary>
        /// Returns identity when no offset is set; otherwise it returns a pure translation by the
        /// offset with no rotation.
        /// </summary>
        private Transformation ApplyImageOffset(Point offset)
        {
            Transformation offsetTransformation = Transformation.Identity;

            if (offset != null)
            {
                offsetTransformation *= new Transformation(new Translation(offset.X, offset.Y), Orientation.Rotate0);
            }
            return offsetTransformation;
        }

        private void PlaceThePages(SheetPart inSheetPart, Placement placementFront, Placement placementBack, LeafEdge leafEdge)
        {
            Transformation frontTransformation = ApplyImageOffset(placementFront?.PageSettings?.FrontImageOffset);

            Transformation backTransformation = ApplyImageOffset(placementFront?.PageSettings?.BackImageOffset);

            // The back face is flipped across the sheet part width, in the same way as the
            // page-number back transformation.
            backTransformation *= new Transformation(new Translation(inSheetPart.Size.Width, Length.ZeroPT), Orientation.Flip180);

            // For Right and Top leaf edges, the back is also turned 180 degrees within the full
            // width and height of the sheet part.
            if (leafEdge == LeafEdge.Right || leafEdge == LeafEdge.Top)
            {
                backTransformation *= new Transformation(new Translation(inSheetPart.Size.Width, inSheetPart.Size.Height), Orientation.Rotate180);
            }

            var frontCanvas = new Canvas(inSheetPart, frontTransformation, inSheetPart.Size);
            var backCanvas = frontCanvas.With(backTransformation);

            _actionLog.ToProject(new ToProjectData("ToProject", inSheetPart, frontTransformation, backTransformation));

            // Each side gets its own one-entry operation list labelled ToProject with identity, so
            // the two contexts share no list.
            var frontOp = new List<Tuple<string, Transformation>> { new Tuple<string, Transformation>("ToProject", Transformation.Identity) };

            var backOp = new List<Tuple<string, Transformation>> { new Tuple<string, Transformation>("ToProject", Transformation.Identity) };

            var frontPlacementContext = new PlacementContext(frontCanvas, frontOp);
            var backPlacementContext = new PlacementContext(backCanvas, backOp);

            // The back placement is Placement.Empty whenever Act fell back to the ghost front.
            placementFront.Place(frontPlacementContext);
            placementBack.Place(backPlacementContext);
        }

        private static ContentOrientation AsContentOrientation(Size size) => size.Height < size.Width ? ContentOrientation.LANDSCAPE : ContentOrientation.PORTRAIT;

        public Availability Produce(SheetSettings sheetSettings)
        {
            // Each pending sheet part is counted as using two placements. With one part pending,
            // the threshold is 2, so a queue of 4 placements exceeds 3 and more sheet parts are
            // requested from the input, while a queue of 3 does not.
            int sheetPartsToIgnoreForCheck = _orderChainIterator.NumSheetPartsToProcess() * 2;

            int pageNumLimit = InputQueue.Count;

            if (pageNumLimit > (sheetPartsToIgnoreForCheck + 1))
            {
                // Settings for the requested sheet come from the placement that PeekAndTag(2)
                // returns: its content orientation and, when content is present, its binding edge.
                var topPlacementPageSettings = InputQueue.PeekAndTag(2).PageSettings;
                SheetSettings topPlacementSheetSettings = topPlacementPageSettings.SheetSettings.WithContentOrientation(topPlacementPageSettings.ContentOrientation);
                if (topPlacementPageSettings.Content != null)
                {
                    topPlacementSheetSettings = topPlacementSheetSettings.WithBindingEdge(topPlacementPageSettings.Content.BindingEdge);
                }

                _input.Produce(topPlacementSheetSettings);
            }

            // Order links go first so the iterator knows this round's links before
            // PropagateSheetParts asks it for groups.
            PropagateOrderLinks();
            var availableSheetPart = PropagateSheetParts();

            // Recomputed because propagation may have consumed placements and released sheet
            // parts.
            sheetPartsToIgnoreForCheck = _orderChainIterator.NumSheetPartsToProcess() * 2;
            pageNumLimit = InputQueue.Count;
            // Finished once the queue is closed and at most one placement remains beyond two per
            // pending sheet part; with nothing pending, for example, one or zero placements left
            // means Finished.
            if (InputQueue.IsFinished && (sheetPartsToIgnoreForCheck + 1) >= pageNumLimit)
            {
                return Availability.Finished;
            }
            else if (availableSheetPart)
            {
                return Availability.Available;
            }
            else
                return Availability.NotYetAvailable;
        }

        /// <summary>
        /// Marks the end of input, then runs one last propagation in which groups are acted on even
        /// when only two or no placements remain.
        /// </summary>
        public void Finish()
        {
            _input.Finish();
            _isFinished = true;
            PropagateOrderLinks();
            PropagateSheetParts();
        }

        /// <summary>
        /// Moves every sheet part from the input into the iterator and clears the input, then acts
        /// on each released group and forwards its sheet parts to the output; it returns true when
        /// at least one group was acted on.
        /// </summary>
        private bool PropagateSheetParts()
        {
            var inSheetParts = new List<SheetPart>();
            var outSheetParts = new List<SheetPart>();

            foreach (var sheetPart in _input.GetSheetParts())
            {
                inSheetParts.Add(sheetPart);
                _orderChainIterator.ProcessSheetPart(sheetPart);
            }
            _input.RemoveAllSheetParts();

            bool availableSheetPart = false;
            var ghostFrontPlacement = Placement.Empty;
            // Before Finish, the loop needs more than two placements, which keeps the last two in
            // reserve; after Finish, it runs until the iterator releases no group.
            while (InputQueue.Count > 2 || _isFinished)
            {
                // With exactly two placements left after Finish, the ghost front is built with the
                // head placement's page settings, which Act then reads for the leaf and binding
                // edges.
                if (InputQueue.Count == 2 && _isFinished)
                {
                    var pagePlacementpageSettings = InputQueue.Peek().PageSettings;
                    ghostFrontPlacement = ghostFrontPlacement.With(pagePlacementpageSettings);
                }

                var sheetPartsToAct = _orderChainIterator.GetNextSheetParts();
                if (sheetPartsToAct.Count == 0)
                {   //Order chain is not complete yet
                    break;
                }

                // A group is last only when Finish has run and no sheet part is left pending,
                // which is what allows a ForceToLastLeaf pair to be used.
                var isLastSheetPart = (_orderChainIterator.NumSheetPartsToProcess() == 0 && _isFinished);
                Act(sheetPartsToAct, isLastSheetPart, ghostFrontPlacement);

                foreach (var sheetPart in sheetPartsToAct)
                {
                    outSheetParts.Add(sheetPart);
                    _output.AddSheetPart(sheetPart);
                }

                availableSheetPart = true;
            }

            // Trace lines are written only when something came in or went out.
            string inPartsNames = inSheetParts.Aggregate("", (string s, SheetPart i) => s + $"{i}, ");
            string outPartsNames = outSheetParts.Aggregate("", (string s, SheetPart i) => s + $"{i}, ");

            if (inPartsNames != "")
                _log.Trace3($"IN = {inPartsNames}");
            if (outPartsNames != "")
                _log.Trace3($"OUT = {outPartsNames}");

            return availableSheetPart;
        }

        /// <summary>
        /// Forwards every pending order link from input to output, feeds each one to the iterator,
        /// and then clears the links from the input.
        /// </summary>
        private void PropagateOrderLinks()
        {
            var outOrderLinks = new List<SheetPartOrderLink>();
            foreach (var orderLink in _input.GetOrderLinks())
            {
                outOrderLinks.Add(orderLink);
                _orderChainIterator.ProcessOrderLink(orderLink);
                _output.AddOrderLink(orderLink);
            }
            string inOrderLinks = outOrderLinks.Aggregate("", (string s, SheetPartOrderLink i) => s + $"{i}, ");
            if (inOrderLinks != "")
                _log.Trace3($"IN = {inOrderLinks}");
            _input.RemoveAllOrderLinks();
        }

        /// <summary>
        /// Placement events need no handling here, because placements are read from InputQueue
        /// during Produce and Finish.
        /// </summary>
        void IPlacementConsumer.NewPlacementsAvailable()
        {
        }

        void IPlacementConsumer.Finish(bool lastSetOfJob)
        {
        }

        void IPlacementConsumer.Start(bool firstSetOfJob)
        {
        }
    }
}
