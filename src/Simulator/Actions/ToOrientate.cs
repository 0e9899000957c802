/*
 * Rotates or flips the sheet parts of chosen stacks. ActOrderLink marks the parts on each link of
 * a selected stack in a set shared with ActSheetPart, and can reverse the link. ActSheetPart
 * applies the orientation only to marked parts and consumes each mark, so links must be processed
 * before the parts they concern. The set can be passed in through the constructor to share it
 * further.
 */
using System.Collections.Generic;
using Ixvera.Dorronex.Sheela.Lib.IFaces;
using Ixvera.Dorronex.Sheela.Lib.Logging;
using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.Lib.Values;

namespace Ixvera.Dorronex.Sheela.Lib.Simulator.Actions
{
    internal class OrientateActorSheetPartParameters
    {
        public OrientateActorSheetPartParameters(Orientation orientation)
        {
            Orientation = orientation;
        }
        public Orientation Orientation { get; }
    }
    internal class OrientateActorOrderLinkParameters
    {
        public OrientateActorOrderLinkParameters(Orientation orientation, HashSet<string> stacksToOrientate)
        {
            // A null orientation counts as not flipped.
            FlipStack = orientation != null && orientation.IsFlipped;
            StacksToOrientate = stacksToOrientate;
        }
        public bool FlipStack { get; }
        public HashSet<string> StacksToOrientate { get; }
    }
    internal class OrientateActorData
    {
        public OrientateActorSheetPartParameters OrientateActorSheetPartParameters { get; }
        public SheetPart InSheetPart { get; }
        public SheetPart OutSheetPart { get; }
        public Transformation Transformation { get; }
        public OrientateActorData(OrientateActorSheetPartParameters orientateActorSheetPartParameters, SheetPart inSheetPart, SheetPart outSheetPart, Transformation transformation)
        {
            OrientateActorSheetPartParameters = orientateActorSheetPartParameters;
            InSheetPart = inSheetPart;
            OutSheetPart = outSheetPart;
            Transformation = transformation;
        }
    }

    /**
     * ToOrientate actor that shows us the right orientation of the sheets in a stack.
     */
    internal class ToOrientate
        : Actor
    {
        private readonly IActionLog _actionLog;
        /// <summary>
        /// Holds the ids marked by ActOrderLink, which ActSheetPart removes again when it acts on
        /// them.
        /// </summary>
        private readonly ISet<SheetPartId> _partsThatNeedAction;
        private readonly OrientateActorOrderLinkParametersSupplier _orderLinkParameterSupplier;
        private readonly OrientateActorSheetPartParametersSupplier _sheetPartParameterSupplier;
        private readonly OrientateActorInitializeParametersSupplier _initializeParametersSupplier;

        public ToOrientate(
            // For audit purposes
            IActionLog actionLog,
            OrientateActorInitializeParametersSupplier initializeParametersSupplier,
            OrientateActorSheetPartParametersSupplier sheetPartParameterSupplier,
            OrientateActorOrderLinkParametersSupplier orderLinkParameterSupplier,
            ISet<SheetPartId> state = null
            )
        {
            _actionLog = actionLog;
            // Without a given set a private one is created, so the marks stay inside this actor.
            _partsThatNeedAction = state ?? new HashSet<SheetPartId>();
            _sheetPartParameterSupplier = sheetPartParameterSupplier;
            _orderLinkParameterSupplier = orderLinkParameterSupplier;
            _initializeParametersSupplier = initializeParametersSupplier;
        }

        public override void Initialize(SheetSettings settings)
        {
            // The supplier's return value is not used here.
            _initializeParametersSupplier.Invoke(settings);
        }

        public override IEnumerable<SheetPart> ActSheetPart(SheetPart sheetPart)
        {
            var par = _sheetPartParameterSupplier.Invoke(sheetPart);
            var orientation = par.Orientation;
            var size = sheetPart.Size;
            SheetPart result;
            // Remove both tests and consumes the mark, so a part is oriented once per marking;
            // unmarked parts pass through unchanged. Because this is an iterator, it runs only
            // when the result is enumerated.
            if (_partsThatNeedAction.Remove(sheetPart.Id))
            {
                // The translation moves the turned part back into place and is measured with the
                // unswapped width and height. Example: 210 by 297 with Rotate90 gets translation
                // (210, 0) and size 297 by 210.
                var translation = Translation.Origin();
                if (orientation == Orientation.Rotate90)
                {
                    translation = translation.Dx(sheetPart.Size.Width);
                    size = size.Swapped();
                }
                else if (orientation == Orientation.Rotate180)
                    translation = translation.Dx(sheetPart.Size.Width).Dy(sheetPart.Size.Height);
                else if (orientation == Orientation.Rotate270)
                {
                    translation = translation.Dy(sheetPart.Size.Height);
                    size = size.Swapped();
                }
                // The flipped orientations get their own shifts; Flip270 swaps the size without
                // any shift, and Rotate0 leaves both unchanged.
                if (orientation == Orientation.Flip0)
                    translation = translation.Dy(sheetPart.Size.Height);
                else if (orientation == Orientation.Flip90)
                {
                    translation = translation.Dx(sheetPart.Size.Width).Dy(sheetPart.Size.Height);
                    size = size.Swapped();
                }
                else if (orientation == Orientation.Flip180)
                    translation = translation.Dx(sheetPart.Size.Width);
                else if (orientation == Orientation.Flip270)
                    size = size.Swapped();

                var transformation = new Transformation(translation, orientation);
                result = sheetPart.With(size).Apply(transformation);
                // The log gets the input part and the transformation, not the result.
                _actionLog.ToOrientate("ToOrientate", sheetPart, transformation);
            }
            else
            {
                result = sheetPart;
            }

            yield return result;
        }

        public override IEnumerable<SheetPartOrderLink> ActOrderLink(SheetPartOrderLink ol)
        {
            var odr = _orderLinkParameterSupplier.Invoke();
            var resultList = new List<SheetPartOrderLink>();
            var resultLink = ol;

            // An empty stack set selects every stack.
            if (odr.StacksToOrientate.Contains(ol.StackId) || odr.StacksToOrientate.Count == 0)
            {
                // The Top and Bottom marker ids are skipped and never marked.
                if (ol.First != SheetPartId.Top && ol.First != SheetPartId.Bottom)
                    _partsThatNeedAction.Add(ol.First);
                if (ol.Second != SheetPartId.Top && ol.Second != SheetPartId.Bottom)
                    _partsThatNeedAction.Add(ol.Second);
                // With a flipped orientation the link comes out reversed; otherwise it passes
                // unchanged.
                if (odr.FlipStack)
                    resultLink = ol.Reverse();
            }

            // Exactly one link comes out for each link that goes in.
            resultList.Add(resultLink);

            return resultList;
        }
    }
}
