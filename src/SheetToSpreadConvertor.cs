/*
 * Pairs the leaf faces of successive sheets into two-page spreads and hands them out in ascending
 * spread order. Start must run first, because it creates the two sorted dictionaries that Add
 * fills. Each leaf adds one face to the second half of the spread numbered by its Id and its other
 * face to the first half of the next spread, recording which sheet supplied each half.
 * CreateSpread opens a spread with an empty placeholder half, and UpdateSpread fills a half in.
 * Get removes and returns the lowest spread once it is whole, is spread 0, or is the last one left
 * after Finish.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Ixvera.Dorronex.Sheela.Lib.Logging;
using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.Lib.IFaces;
using Ixvera.Dorronex.Sheela.Lib.Values;
using Ixvera.Dorronex.Sheela.RenderValues;

using System.Xml.Serialization;
using System.IO;
using System.Globalization;


namespace Ixvera.Dorronex.Sheela.Lib
{
    /// <summary>
    /// Result of Get: FirstSheet supplied the first half and SecondSheet the second half; either is
    /// null when that half never received a face.
    /// </summary>
    public class SpreadRenderingWithAssociatedSheets
    {
        public Ixvera.Dorronex.Sheela.RenderValues.SpreadRendering Spread;
        public Ixvera.Dorronex.Sheela.Lib.Objects.Sheet FirstSheet;
        public Ixvera.Dorronex.Sheela.Lib.Objects.Sheet SecondSheet;
    }

    public class SheetToSpreadConvertor
    {
        private static readonly ILogger _log = Logger.Instance;

        /// <summary>
        /// Keyed by spread id and sorted, so the first key is always the lowest pending spread.
        /// </summary>
        private SortedDictionary<int, SpreadRendering> _spreadSheetMapping;
        /// <summary>
        /// For each spread id, Item1 is the sheet behind the first half and Item2 is the sheet
        /// behind the second half.
        /// </summary>
        private SortedDictionary<int, Tuple<Sheet, Sheet>> _sheetMapping;
        /// <summary>
        /// Set by Finish and cleared by Start; it lets Get release a lone spread that can no longer
        /// be completed.
        /// </summary>
        private bool _complete;

        private enum LeafPosition { First, Second };

        public void Add(
            SheetRendering sheetRendering,
            Sheet sheet)            
        {
            _log.Trace2("List of leaves associated with this sheet:");
            foreach (var leaf in sheetRendering.LeafList)
            {
                _log.Trace2("[Leaf Id " + leaf.Id + "] Size " + leaf.Size + " Transformation " + leaf.Transformation +
                                           " LeafEdge " + leaf.LeafEdge + " BindingEdge " + leaf.BindingEdge);

                // Example: a leaf with Id 3 puts its front into the second half of spread 3 and
                // its back into the first half of spread 4. When the leaf is flipped, the two
                // faces change places.
                int spreadId = leaf.Id;

                #region Update Sheet Mapping

                // Only the half that this sheet feeds is set. The other tuple item is kept, so a
                // sheet added earlier for the neighbouring half is not lost.
                if (!_sheetMapping.ContainsKey(spreadId))
                {
                    _sheetMapping.Add(spreadId, Tuple.Create((Sheet)null, sheet));
                }
                else
                {
                    _sheetMapping[spreadId] = Tuple.Create(_sheetMapping[spreadId].Item1, sheet);
                }
                #endregion
                #region Update Spread

                if (_spreadSheetMapping.ContainsKey(spreadId))
                {
                    UpdateSpread(spreadId, LeafPosition.Second,
                        leaf.Transformation, leaf.Size,
                        leaf.Transformation.IsFlipped ? sheetRendering.Back : sheetRendering.Front);
                }
                else
                {
                    // Layout settings such as positioning and ShowSeparate come only from the leaf
                    // that opens the spread; a later UpdateSpread does not change them.
                    CreateSpread(spreadId, LeafPosition.Second,
                        leaf.Transformation, leaf.Size,
                        leaf.LeafEdge, leaf.BindingEdge, leaf.ShowSeparate, 
                        leaf.Transformation.IsFlipped ? sheetRendering.Back : sheetRendering.Front);
                }
                _log.Trace2("Added Leaf Id " + leaf.Id + " to Second part of spread Id " + spreadId);

                #endregion

                spreadId++;

                #region Update Sheet Mapping

                if (!_sheetMapping.ContainsKey(spreadId))
                {
                    _sheetMapping.Add(spreadId, Tuple.Create(sheet, (Sheet)null));
                }
                else
                {
                    _sheetMapping[spreadId] = Tuple.Create(sheet, _sheetMapping[spreadId].Item2);
                }
                #endregion
                #region Update Spread

                if (_spreadSheetMapping.ContainsKey(spreadId))
                {
                    UpdateSpread(spreadId, LeafPosition.First,
                        leaf.Transformation, leaf.Size,
                        leaf.Transformation.IsFlipped ? sheetRendering.Front : sheetRendering.Back);
                }
                else
                {
                    CreateSpread(spreadId, LeafPosition.First,
                        leaf.Transformation, leaf.Size,
                        leaf.LeafEdge, leaf.BindingEdge, leaf.ShowSeparate, 
                        leaf.Transformation.IsFlipped ? sheetRendering.Front : sheetRendering.Back);
                }
                _log.Trace2("Added Leaf Id " + leaf.Id + " to First part of spread Id " + spreadId);
                #endregion
            }
        }

        public void Start()
        {
            _complete = false;
            _spreadSheetMapping = new SortedDictionary<int, SpreadRendering>();
            _sheetMapping = new SortedDictionary<int, Tuple<Sheet, Sheet>>();
            
        }

        public void Finish()
        {
            _complete = true;
        }

        public SpreadRenderingWithAssociatedSheets Get()
        {
            _log.Trace2("");
            var cands = new List<int>(_spreadSheetMapping.Keys);
            if (cands.Count == 0)
            {
                return null;
            }
            // A single remaining spread is released only after Finish, since until then its
            // missing half may still arrive.
            if (cands.Count == 1 && _complete)
            {
                _log.Trace2("Return spread " + cands.First());
                var sr = _spreadSheetMapping[cands.First()];
                var ss = _sheetMapping[cands.First()];
                _spreadSheetMapping.Remove(cands.First());
                _sheetMapping.Remove(cands.First());
                return new SpreadRenderingWithAssociatedSheets { Spread = sr, FirstSheet = ss.Item1, SecondSheet = ss.Item2 };
            }
            // Spread 0 is released at once, whole or not, because no leaf with a non-negative Id
            // fills its first half.
            if (cands.First() == 0)
            {
                _log.Trace2("Return spread " + cands.First());
                var sr = _spreadSheetMapping[cands.First()];
                var ss = _sheetMapping[cands.First()];
                _spreadSheetMapping.Remove(cands.First());
                _sheetMapping.Remove(cands.First());
                return new SpreadRenderingWithAssociatedSheets { Spread = sr, FirstSheet = ss.Item1, SecondSheet = ss.Item2 };
            }

            var sr2 = _spreadSheetMapping[cands.First()];
            var ss2 = _sheetMapping[cands.First()];
            // A half still holding the placeholder from CreateSpread has a null SheetFace. While
            // either half is missing, null is returned even if higher spreads are already whole,
            // which keeps the output in order.
            if (sr2.First.SheetFace != null && sr2.Second.SheetFace != null)
            {
                _log.Trace2("Return spread " + cands.First());
                _spreadSheetMapping.Remove(cands.First());
                _sheetMapping.Remove(cands.First());
                return new SpreadRenderingWithAssociatedSheets { Spread = sr2, FirstSheet = ss2.Item1, SecondSheet = ss2.Item2 };
            }
            return null;
        }
       

        private void CreateSpread(
            int spreadId,
            LeafPosition leafPosition,
            Transformation transformation, Size size,
            LeafEdge leafEdge, BindingEdge bindingEdge,
            bool showSeparate,
            SheetFace sheetFace)
        {
            var sr = new SpreadRendering();

            // A left leaf edge maps to RightToRight only with a right binding edge, and to
            // LeftToLeft otherwise. A value not listed here leaves Positioning at its default.
            switch (leafEdge)
            {
                case LeafEdge.Left:
                    sr.Positioning = bindingEdge == BindingEdge.Right ? SpreadPositioning.RightToRight : SpreadPositioning.LeftToLeft;
                    break;
                case LeafEdge.Right:
                    sr.Positioning = SpreadPositioning.RightToLeft;
                    break;
                case LeafEdge.Top:
                    sr.Positioning = SpreadPositioning.TopToTop;
                    break;
                case LeafEdge.Bottom:
                    sr.Positioning = SpreadPositioning.BottomToBottom;
                    break;
            }

            sr.ShowSeparate = showSeparate;
            // The sheet face's own outline is kept when its size matches the leaf size; otherwise
            // a plain rectangle of the leaf size is used.
            var sheetShape = (sheetFace.Size == size) ? sheetFace.SheetShape : RectangularShape(size);
            if (leafPosition == LeafPosition.First)
            {
                sr.First = new LeafFace { Transformation = transformation, LeafShape = sheetShape, Size = size, SheetFace = sheetFace };
                // The opposite half is a zero-size placeholder with a null SheetFace, which Get
                // reads as not yet filled.
                sr.Second = new LeafFace { Transformation = Transformation.Identity, LeafShape = NullShape(), Size = new Size(Length.ZeroMM, Length.ZeroMM), SheetFace = null };
            }
            else
            {
                sr.Second = new LeafFace { Transformation = transformation, LeafShape = sheetShape, Size = size, SheetFace = sheetFace };
                sr.First = new LeafFace { Transformation = Transformation.Identity, LeafShape = NullShape(), Size = new Size(Length.ZeroMM, Length.ZeroMM), SheetFace = null };
            }

            _spreadSheetMapping.Add(spreadId, sr);
        }

        private void UpdateSpread(
            int spreadId,
            LeafPosition leafPosition,
            Transformation transformation, Size size,
            SheetFace sheetFace)
        {
            var sr = _spreadSheetMapping[spreadId];
            var sheetShape = (sheetFace.Size == size) ? sheetFace.SheetShape : RectangularShape(size);
            if (leafPosition == LeafPosition.First)
            {
                sr.First = new LeafFace { Transformation = transformation, LeafShape = sheetShape, Size = size, SheetFace = sheetFace };
            }
            else
            {
                sr.Second = new LeafFace { Transformation = transformation, LeafShape = sheetShape, Size = size, SheetFace = sheetFace };
            }
            _spreadSheetMapping[spreadId] = sr;
        }


        private static string RectangularShape(Size size)
        {
            // Builds a path from the width and height in points (AsPT), with three decimals and a
            // dot separator whatever the current culture. For 100 by 50 pt it yields M0,0 H100.000
            // V50.000 H0 z.
            return string.Format(new NumberFormatInfo { NumberDecimalSeparator = "." }, "M0,0 H{0:0.000} V{1:0.000} H0 z", size.Width.AsPT, size.Height.AsPT);
        }
        private static string NullShape()
        {
            // A rectangle of zero width and height, used as the shape of an unfilled half.
            return RectangularShape(new Size(Length.ZeroMM, Length.ZeroMM));
        }
    }
}
