/*
 * Adjusts a stapling or punching position to the orientation in which the sheet is finished.
 * ConvertStaplePositions and ConvertPunchPositions pass each position through
 * ConvertFinishingPosition. That method asks IsOrientationSwapped whether the content orientation,
 * corrected for booklet and same-up layouts, disagrees with the media feed edge. If it does,
 * Rotate90 turns the position a quarter turn; otherwise the position comes back as given. No state
 * is kept, so calls may come in any order.
 */
using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.Lib.Values;
using System;

namespace Ixvera.Dorronex.Sheela.Lib
{
    public static class FinishingOrientationConverter
    {
        /// <summary>
        /// Convert finishing position.
        /// </summary>
        /// <remarks>
        /// If paper orientation is swapped and if sheet edge and
        /// finishing position are not swapped, then the result of which
        /// is sheet edge and finishing position are swapped.
        /// </remarks>
        internal static FinishingPosition ConvertFinishingPosition(
            FinishingPosition finishingPosition,
            SheetSettings sheetSettings,
            DeliversetSettings deliverSetSettings)
        {
            // Example: a sheet fed long edge first whose corrected orientation is landscape counts
            // as swapped, so TopRightCorner comes back as TopLeftCorner.
            if (IsOrientationSwapped(sheetSettings, deliverSetSettings))
            {
                return Rotate90(finishingPosition);
            }
            else
            {
                return finishingPosition;
            }
        }

        internal static bool IsOrientationSwapped(SheetSettings sheetSettings, DeliversetSettings product)
        {
            var contentOrientation = CorrectOrientation(sheetSettings, product);
            // The orientation must be corrected first, because a booklet on its own turns portrait
            // into landscape, which changes the answer against the same feed edge.
            return IsOrientationSwapped(sheetSettings.MediaFeedEdge, contentOrientation);
        }

        private static bool IsOrientationSwapped(
            MediaFeedEdge feedEdge,
            ContentOrientation orientation)
        {
            // Only these two pairings count as swapped. A feed edge other than LEF or SEF, or an
            // orientation other than landscape or portrait, yields false and leaves positions
            // untouched.
            return (IsLEF(feedEdge) && IsLandscape(orientation)) ||
                (IsSEF(feedEdge) && IsPortrait(orientation));
        }

        private static ContentOrientation CorrectOrientation(SheetSettings sheetSettings, DeliversetSettings product)
        {
            var cr = sheetSettings.ContentOrientation;

            // The booklet swap and the same-up swap are applied one after the other, so a booklet
            // that is also 2-up or 6-up swaps twice and ends on the sheet's own orientation.
            if (IsBooklet(product))
            {
                cr = Swap(cr);
            }

            // Any other same-up count, or a missing SameUp, leaves the orientation as it is.
            if (IsSame2Up(product) || IsSame6Up(product))
            {
                cr = Swap(cr);
            }

            return cr;
        }

        private static bool IsBooklet(DeliversetSettings deliverSetSettings)
        {
            return deliverSetSettings.LayoutBooklet != null;
        }

        private static bool IsSame2Up(DeliversetSettings deliverSetSettings)
        {
            if (deliverSetSettings.SameUp == null)
            {
                return false;
            }
            else
            {
                return deliverSetSettings.SameUp.Value.NumberOfPages == 2;
            }
        }

        private static bool IsSame6Up(DeliversetSettings deliverSetSettings)
        {
            if (deliverSetSettings.SameUp == null)
            {
                return false;
            }
            else
            {
                return deliverSetSettings.SameUp.Value.NumberOfPages == 6;
            }
        }

        #region helpers

        private static ContentOrientation Swap(ContentOrientation o)
        {
            // Any value that is not Landscape, not only Portrait, becomes Landscape.
            if (o != ContentOrientation.Landscape)
            {
                return ContentOrientation.Landscape;
            }
            else
            {
                return ContentOrientation.Portrait;
            }
        }

        private static bool IsLandscape(ContentOrientation o)
        {
            return o == ContentOrientation.Landscape;
        }
        private static bool IsPortrait(ContentOrientation o)
        {
            return o == ContentOrientation.Portrait;
        }

        private static bool IsLEF(MediaFeedEdge e)
        {
            return e == MediaFeedEdge.LEF;
        }
        private static bool IsSEF(MediaFeedEdge e)
        {
            return e == MediaFeedEdge.SEF;
        }

        #endregion

        private static FinishingPosition Rotate90(FinishingPosition p)
        {
            // The mapping is a quarter turn counterclockwise: each corner and each edge midpoint
            // moves to the next one in that direction, for example BottomRightCorner to
            // TopRightCorner. Middle stays where it is, and values outside these nine throw.
            switch (p)
            {
                case FinishingPosition.TopRightCorner:
                    return FinishingPosition.TopLeftCorner;
                case FinishingPosition.BottomRightCorner:
                    return FinishingPosition.TopRightCorner;
                case FinishingPosition.BottomLeftCorner:
                    return FinishingPosition.BottomRightCorner;
                case FinishingPosition.TopLeftCorner:
                    return FinishingPosition.BottomLeftCorner;
                case FinishingPosition.MiddleRight:
                    return FinishingPosition.MiddleTop;
                case FinishingPosition.MiddleBottom:
                    return FinishingPosition.MiddleRight;
                case FinishingPosition.MiddleLeft:
                    return FinishingPosition.MiddleBottom;
                case FinishingPosition.MiddleTop:
                    return FinishingPosition.MiddleLeft;
                case FinishingPosition.Middle:
                    return FinishingPosition.Middle;
                default:
                    throw new InvalidOperationException("Unknown FinishingPosition " + p.ToString());
            }
        }

        /// <summary>
        /// Convert the staple position between 2 finishing orientations
        /// </summary>
        public static Stapling ConvertStaplePositions(Stapling stapling, SheetSettings sheetSettings,
            DeliversetSettings deliverSetSettings)
        {
            // A new Stapling is built; only the position changes, and the staple amount is carried
            // over.
            return new Stapling(
                ConvertFinishingPosition(stapling.StaplePosition, sheetSettings, deliverSetSettings),
                stapling.StapleAmount);
        }

        /// <summary>
        /// Convert the punch position to an other punch position
        /// </summary>
        public static Punching ConvertPunchPositions(Punching punching, SheetSettings sheetSettings,
            DeliversetSettings deliverSetSettings)
        {
            // As with stapling, a new Punching is built with the converted position and the
            // original punch type. A position that Rotate90 does not know throws
            // InvalidOperationException.
            return new Punching(
                ConvertFinishingPosition(punching.PunchPosition, sheetSettings, deliverSetSettings),
                punching.PunchType);
        }
    }
}
