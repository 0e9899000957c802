/*
 * Cuts sheet parts into strips and multiplies the order links between them to match. ActSheetPart
 * sorts the cut lines and makes one piece ending at each line, starting at the previous line or
 * the near edge, plus a final piece up to the far edge. It numbers the pieces 1 to n+1 by
 * extending the part id and logs the cut. ActOrderLink turns one link into n+1 links whose ids and
 * stack ids carry the same 1 to n+1 suffixes, so the links line up with the pieces when both see
 * the same number of cut lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixvera.Dorronex.Sheela.Lib.IFaces;
using Ixvera.Dorronex.Sheela.Lib.Logging;
using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.Lib.Values;

namespace Ixvera.Dorronex.Sheela.Lib.Simulator.Actions
{
    /// <summary>
    /// The cut actor cuts a sheet part into pieces along the cut lines given in the input value.
    /// Each piece spans from the previous cut line up to the next one.
    /// </summary>
    internal class ToCut
        : Actor
    {
        private static readonly ILogger _log = Logger.Instance;
        private readonly IActionLog _actionLog;
        private readonly CutActorOrderLinkParameterSupplier _orderLinkParameterSupplier;
        private readonly CutActorSheetPartParameterSupplier _sheetPartParameterSupplier;

        public ToCut
            // For audit purposes
            (IActionLog actionLog,
                CutActorOrderLinkParameterSupplier orderLinkParameterSupplier,
                CutActorSheetPartParameterSupplier sheetPartParameterSupplier)
        {
            _actionLog = actionLog;
            _orderLinkParameterSupplier = orderLinkParameterSupplier;
            _sheetPartParameterSupplier = sheetPartParameterSupplier;
        }

        public override IEnumerable<SheetPartOrderLink> ActOrderLink(SheetPartOrderLink orderLink)
        {
            // The order link parameters take no argument, so every link is split the same number
            // of times.
            var odr = _orderLinkParameterSupplier.Invoke();
            var ncut = odr.NumberOfCutLines;
            if (ncut == 0)
                return ActorDefaults.PassOrderLink(orderLink);

            var resultList = new List<SheetPartOrderLink>();
            // There is one more link than cut lines: with two cut lines and stack "A", links for
            // pieces 1, 2 and 3 come out with stacks "A.1", "A.2" and "A.3".
            for (var i = 1; i <= ncut + 1; i++)
            {
                resultList.Add(new SheetPartOrderLink(
                    orderLink.First.Extend(i),
                    orderLink.Second.Extend(i),
                    orderLink.StackId + "." + i));
            }
            return resultList;
        }

        public override IEnumerable<SheetPart> ActSheetPart(SheetPart sheetPart)
        {
            var par = _sheetPartParameterSupplier.Invoke(sheetPart);
            var cutLines = par.CutLines;
            if (cutLines.Count == 0) 
                return ActorDefaults.PassSheetPart(sheetPart);

            // Sorting lets each piece be measured as the gap from the previous line; duplicate cut
            // lines therefore give a zero-length piece.
            cutLines = cutLines.OrderBy(pl => pl).ToList();
            var cuttingDirection = par.CuttingDirection;

            // Only Right and Bottom are handled, where offsets count from zero; other directions
            // throw before anything is logged.
            if (!(cuttingDirection == Direction.Right || cuttingDirection == Direction.Bottom))
                throw new InvalidOperationException($"{cuttingDirection} ToCut not yet implemented.");

            var result = new List<SheetPart>();
            cutLines.EachWithPreviousAndIndex(GetSmallestDistance(cuttingDirection, sheetPart), (cutLine, previousCutLine, i) =>
            {
                var newDistance = cutLine - previousCutLine;
                result.Add(
                    sheetPart
                        .With(sheetPart.Id.Extend(i + 1))
                        .With(CalculateNewSize(cuttingDirection, sheetPart, newDistance))
                        .Apply(new Transformation(CalculateTranslation(cuttingDirection, previousCutLine), Orientation.Rotate0))
                    );
            });

            // The last piece runs from the highest cut line to the full width or height; in the
            // example it is piece 3, width 100 at x 200, and its number is the cut line count plus
            // one.
            var lastCutLine = cutLines.Last();
            var newDist2 = GetLargestDistance(cuttingDirection, sheetPart) - lastCutLine;
            result.Add(
                    sheetPart
                        .With(sheetPart.Id.Extend(result.Count + 1))
                        .With(CalculateNewSize(cuttingDirection, sheetPart, newDist2))
                        .Apply(new Transformation(CalculateTranslation(cuttingDirection, lastCutLine), Orientation.Rotate0))
                    );
            _actionLog.ToCut(new CutActorData("ToCut", par, sheetPart, result));
            return result;
        }

        /// <summary>
        /// Horizontal directions shift along x and vertical ones along y, by the offset of the line
        /// the piece starts at.
        /// </summary>
        Translation CalculateTranslation(Direction cuttingDirection, Length cutLine)
        {
            switch (cuttingDirection)
            {
                case Direction.Right:
                case Direction.Left:
                    return new Translation(cutLine, Length.ZeroPT);
                case Direction.Top:
                case Direction.Bottom:
                    return new Translation(Length.ZeroPT, cutLine);
                default:
                    throw new NotImplementedException("Unknown Direction");
            }
        }

        /// <summary>
        /// Keeps the dimension across the cut and replaces the one along the cutting direction with
        /// the piece length.
        /// </summary>
        Size CalculateNewSize(Direction cuttingDirection, SheetPart sheetPart, Length distance)
        {
            switch (cuttingDirection)
            {
                case Direction.Right:
                case Direction.Left:
                    return new Size(distance, sheetPart.Size.Height);
                case Direction.Top:
                case Direction.Bottom:
                    return new Size(sheetPart.Size.Width, distance);
                default:
                    throw new NotImplementedException("Unknown Direction");
            }
        }

        /// <summary>
        /// Start offset of the first piece for the given direction.
        /// </summary>
        Length GetSmallestDistance(Direction cuttingDirection, SheetPart sheetPart)
        {
            switch (cuttingDirection)
            {
                case Direction.Right:
                case Direction.Bottom:
                    return Length.ZeroPT;
                case Direction.Left:
                    return sheetPart.Size.Width;
                case Direction.Top:
                    return sheetPart.Size.Height;
                default:
                    throw new NotImplementedException("Unknown Direction");
            }            
        }

        /// <summary>
        /// End offset of the last piece: the full width for Right and the full height for Bottom.
        /// </summary>
        Length GetLargestDistance(Direction cuttingDirection, SheetPart sheetPart)
        {
            switch (cuttingDirection)
            {
                case Direction.Right:
                    return sheetPart.Size.Width;
                case Direction.Bottom:
                    return sheetPart.Size.Height;
                case Direction.Top:
                case Direction.Left:
                    return Length.ZeroPT;
                default:
                    throw new NotImplementedException("Unknown Direction");
            }
        }

        /// <summary>
        /// Needs nothing from the sheet settings.
        /// </summary>
        public override void Initialize(SheetSettings sheetSettings)
        {
        }
    }
}
