/*
 * Folds a sheet part in half along a supplied fold line and rewrites the order links to match.
 * ActSheetPart yields the top half (id extended with 1) and the half folded underneath (id
 * extended with 2). Both halves are moved by the same translation, the second is given the flip
 * orientation, and the fold is logged. ActOrderLink turns each incoming link into the links
 * between these halves.
 */
using Ixvera.Dorronex.Sheela.Lib.IFaces;
using Ixvera.Dorronex.Sheela.Lib.Logging;
using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.Lib.Utils;
using Ixvera.Dorronex.Sheela.Lib.Values;
using System;
using System.Collections.Generic;

namespace Ixvera.Dorronex.Sheela.Lib.Simulator.Actions
{
    class ToFold : Actor
    {
        private readonly IActionLog _actionLog;
        private readonly FoldActorSheetPartParametersSupplier _supplier;
        private static readonly ILogger _log = Logger.Instance;

        public ToFold(IActionLog actionLog, FoldActorSheetPartParametersSupplier supplier)
        {
            _actionLog = actionLog;
            _supplier = supplier;
        }

        public override IEnumerable<SheetPart> ActSheetPart(SheetPart sheetPart)
        {
            // Because this is an iterator, the supplier call and the log entry run only when the
            // caller enumerates the result, and again on every enumeration.
            var foldActorParameters = _supplier(sheetPart);

            Size resultingSheetPartSize;
            Translation translation;
            Orientation flip;
            switch (foldActorParameters.FoldLine.LineDirection)
            {
                // East halves the width. Example: 420 by 297 gives two 210 by 297 halves, shifted
                // 210 in x from the part's current translation, with the lower one flipped by
                // Flip180.
                case Direction.East:
                    resultingSheetPartSize = new Size(sheetPart.Size.Width / 2, sheetPart.Size.Height);
                    translation = sheetPart.Translation.Dx(resultingSheetPartSize.Width);
                    flip = Orientation.Flip180;
                    break;
                // South halves the height and shifts by the new height, using Flip0 for the lower
                // half.
                case Direction.South:
                    resultingSheetPartSize = new Size(sheetPart.Size.Width, sheetPart.Size.Height / 2);
                    flip = Orientation.Flip0;
                    translation = sheetPart.Translation.Dy(resultingSheetPartSize.Height);
                    break;
                // Any other fold direction throws.
                default:
                    throw new InvalidOperationException();
            }

            var topSheetPart = sheetPart.With(sheetPart.Id.Extend(1)).With(resultingSheetPartSize).Apply(translation, Orientation.Rotate0);
            var bottomSheetPart = sheetPart.With(resultingSheetPartSize).With(sheetPart.Id.Extend(2)).Apply(translation, flip);

            _actionLog.ToFold(new FoldActorData("ToFold", foldActorParameters, sheetPart, new List<SheetPart> { topSheetPart, bottomSheetPart }));
            yield return topSheetPart;
            yield return bottomSheetPart;
        }

        private static void SplitOrderLink(SheetPartOrderLink inLink, out SheetPartOrderLink firstOutLink, out SheetPartOrderLink secondOutLink)
        {
            firstOutLink = new SheetPartOrderLink(inLink.First.Extend(1), inLink.Second.Extend(1), inLink.StackId);
            secondOutLink = new SheetPartOrderLink(inLink.First.Extend(2), inLink.Second.Extend(2), inLink.StackId);
        }

        private static void TurnOrderLink(SheetPartOrderLink inLink, out SheetPartOrderLink outLink)
        {
            // Swaps First and Second and exchanges the Top and Bottom markers, so the order of the
            // folded-under half comes out reversed.
            outLink = new SheetPartOrderLink(ConvertTopAndBottom(inLink.Second), ConvertTopAndBottom(inLink.First), inLink.StackId);
        }

        private static SheetPartId ConvertTopAndBottom(SheetPartId id)
        {
            if (id == SheetPartId.Top)
                return SheetPartId.Bottom;
            else if (id == SheetPartId.Bottom)
                return SheetPartId.Top;
            else
                return id;
        }

        public override IEnumerable<SheetPartOrderLink> ActOrderLink(SheetPartOrderLink link)
        {
            var outLinks = new List<SheetPartOrderLink>();
            // A link to the Bottom marker becomes a single link from the part's first half to its
            // second half.
            if (link.Second == SheetPartId.Bottom)
            {
                var topTopLink = new SheetPartOrderLink(link.First.Extend(1), link.First.Extend(2), link.StackId);
                outLinks.Add(topTopLink);
            }
            else
            {
                SheetPartOrderLink firstToFoldLink;
                SheetPartOrderLink secondToFoldLink;
                // Otherwise a link A to B yields A.1 to B.1, followed by the turned B.2 link,
                // which runs from B.2 to A.2, so the folded halves appear in opposite order.
                SplitOrderLink(link, out firstToFoldLink, out secondToFoldLink);

                SheetPartOrderLink turnedSecondToFoldLink;
                TurnOrderLink(secondToFoldLink, out turnedSecondToFoldLink);

                outLinks.Add(firstToFoldLink);
                outLinks.Add(turnedSecondToFoldLink);
            }
            return outLinks;
        }

        /// <summary>
        /// Needs nothing from the sheet settings.
        /// </summary>
        public override void Initialize(SheetSettings sheetSettings)
        {
        }
    }
}
