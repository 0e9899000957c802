/*
 * Turns a deliverset's trimming settings into trim parameters for each sheet part: trim lines,
 * each a point tagged with an edge direction, plus the trimming to apply. The two Enabled checks
 * use the Marks flag to decide whether trimming happens before or after the cut.
 * CreateSheetPartParameterConverter hands out ConvertSheetPartParameter as a delegate that is
 * called with one sheet part at a time. That method picks a branch by perfect binding, booklet
 * layout, book folding and feed edge, and computes edge margins with CalculateTrimSize or its
 * 90-degree variant. Both of those first cap the requested size through ClipMaxTrimSize, and
 * CalculateTrimmings then turns the margins into lines.
 */
using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.Lib.Simulator.Actions;
using Ixvera.Dorronex.Sheela.Lib.Values;
using System.Collections.Generic;
using System.Linq;

namespace Ixvera.Dorronex.Sheela.Lib.ParameterConverters
{
    class TrimActorParameterConverter
    {
        private readonly DeliversetSettings _deliversetSettings;

        public TrimActorParameterConverter(DeliversetSettings deliversetSettings)
        {
            _deliversetSettings = deliversetSettings;
        }

        /// <summary>
        /// Enabled before the cut only when trimming is set without marks. With no trimming both
        /// this and EnabledAfterCut are false; otherwise exactly one of them is true.
        /// </summary>
        public bool EnabledBeforeCut()
        {
            return HasInlineTrim();
        }

        public bool EnabledAfterCut()
        {
            return HasOfflineTrim();
        }

        private bool HasInlineTrim()
        {
            if (_deliversetSettings.Trimming != null)
            {
                return !_deliversetSettings.Trimming.Value.Marks;
            }
            return false;
        }

        private bool HasOfflineTrim()
        {
            if (_deliversetSettings.Trimming != null)
            {
                return _deliversetSettings.Trimming.Value.Marks;
            }
            return false;
        }

        /// <summary>
        /// Returns the instance method as a delegate, so the supplier keeps reading this
        /// converter's deliverset settings.
        /// </summary>
        public TrimActorSheetPartParametersSupplier CreateSheetPartParameterConverter()
        {
            return ConvertSheetPartParameter;
        }

        private TrimActorSheetPartParameters ConvertSheetPartParameter(SheetPart sheetPart)
        {
            // Casting the nullable settings throws InvalidOperationException when no trimming is
            // set, so this path expects Trimming to have a value.
            Trimming trimming = (Trimming) _deliversetSettings.Trimming;

            Size sheetPartSize = sheetPart.Size;

            TrimSize trimSize = trimming.TrimSize;

            #region BrochureBooklet

            // Perfect-bound deliversets get no trim lines and a trimming with Marks false that
            // keeps the configured trim size.
            if (_deliversetSettings.PerfectBound)
            {
                return new TrimActorSheetPartParameters(new List<ParLine>(), new Trimming(false, trimSize));
            }

            TrimSize currentTrimSize;
            Dictionary<Direction, Point> currentTrimmingLines;

            // Booklets apply the width margin at one edge only and drop one line: Right for
            // long-side feed, Bottom for the rotated case. Remove returns false rather than
            // throwing when the key is absent, as Bottom is when no height is given.
            if (_deliversetSettings.LayoutBooklet != null)
            {
                if (sheetPart.SheetSettings.MediaFeedEdge == MediaFeedEdge.LongSide)
                {
                    currentTrimSize = CalculateTrimSize(sheetPartSize, trimSize, shouldTrimFourSides: false);
                    currentTrimmingLines = CalculateTrimmings(sheetPartSize, currentTrimSize);
                    currentTrimmingLines.Remove(Direction.Right);
                }
                else
                {
                    currentTrimSize = CalculateTrimSizeRotate90(sheetPartSize, trimSize, shouldTrimFourSides: false);
                    currentTrimmingLines = CalculateTrimmings(sheetPartSize, currentTrimSize);
                    currentTrimmingLines.Remove(Direction.Bottom);
                }
            }

            #endregion

            #region Other Deliversets

            else
            {
                if (_deliversetSettings.MultiFolding?.Type == FoldType.Book)
                { 
                    // FoldedBook Sides

                    if (sheetPart.SheetSettings.MediaFeedEdge == MediaFeedEdge.LongSide)
                    {
                        // In target mode the width target is doubled, 148 becoming 296, before
                        // margins are computed for the whole part; margin sizes pass through
                        // unchanged.
                        TrimSize trimSizeExtendedFeed = trimming.TrimSize.TrimToTarget
                            ? new TrimSize(
                                trimming.TrimSize.TrimToTarget,
                                trimming.TrimSize.Width * 2,
                                trimming.TrimSize.Height)
                            : trimming.TrimSize;

                        currentTrimSize = CalculateTrimSize(sheetPartSize, trimSizeExtendedFeed, shouldTrimFourSides: true);
                        currentTrimmingLines = CalculateTrimmings(sheetPartSize, currentTrimSize);
                    }
                    else
                    {
                        currentTrimSize = CalculateTrimSizeRotate90(sheetPartSize, trimSize, shouldTrimFourSides: true);
                        currentTrimmingLines = CalculateTrimmings(sheetPartSize, currentTrimSize);
                    }

                    // FoldedBook Top
                    currentTrimSize = CalculateTrimSize(new Size(sheetPartSize.Width / 2, sheetPartSize.Height), trimming.TrimSize, shouldTrimFourSides: false);
                }
                else
                {
                    // Every other deliverset trims all four sides, and takes the rotated
                    // calculation when the part's own size reports a long-side feed edge.
                    if (sheetPartSize.AsFeedEdge() == MediaFeedEdge.LongSide)
                    {
                        currentTrimSize = CalculateTrimSizeRotate90(sheetPartSize, trimSize, shouldTrimFourSides: true);
                        currentTrimmingLines = CalculateTrimmings(sheetPartSize, currentTrimSize);
                    }
                    else
                    {
                        currentTrimSize = CalculateTrimSize(sheetPartSize, trimSize, shouldTrimFourSides: true);
                        currentTrimmingLines = CalculateTrimmings(sheetPartSize, currentTrimSize);
                    }
                }
            }

            #endregion


            // With marks the trimming carries the computed margins; without marks it carries the
            // configured trim size unchanged. For example, a 210 part with a 148 target, trimmed
            // on four sides with marks, gives a width of 31.
            Trimming currentTrimming = new Trimming(trimming.Marks, trimming.Marks ? currentTrimSize : trimming.TrimSize);
            return new TrimActorSheetPartParameters(ToParLineList(currentTrimmingLines), currentTrimming);
        }

        /// <summary>
        /// Caps the requested size so it cannot exceed the part. A target is cut to the part
        /// dimension. A width margin is cut to the part width, or to half of it when four sides are
        /// trimmed, and a height margin always to half the height, since CalculateTrimmings uses it
        /// at both top and bottom. Example: margin mode, 210 wide, 120 requested, four sides gives
        /// 105.
        /// </summary>
        private static TrimSize ClipMaxTrimSize(Size sheetPartSize, TrimSize trimSize, bool shouldTrimFourSides)
        {
            TrimSize trimmedTrimSize = new TrimSize(trimSize.TrimToTarget, trimSize.Width, trimSize.Height);

            if (trimSize.TrimToTarget)
            {
                if (trimSize.Width != null && sheetPartSize.Width < trimSize.Width)
                {
                    trimmedTrimSize.Width = sheetPartSize.Width;
                }

                if (trimSize.Height != null && sheetPartSize.Height < trimSize.Height)
                {
                    trimmedTrimSize.Height = sheetPartSize.Height;
                }
            }
            else
            {
                if (trimSize.Width != null)
                {
                    if (sheetPartSize.Width/(shouldTrimFourSides ? 2 : 1) < trimSize.Width)
                    {
                        trimmedTrimSize.Width = sheetPartSize.Width/(shouldTrimFourSides ? 2 : 1);
                    }
                }

                if (trimSize.Height != null && sheetPartSize.Height/2 < trimSize.Height)
                {
                    trimmedTrimSize.Height = sheetPartSize.Height/2;
                }
            }

            return trimmedTrimSize;
        }

        /// <summary>
        /// Returns the margin to remove from each edge. In target mode, a 210 part with a 148
        /// target trimmed on both sides gives (210-148)/2 = 31. A null height stays null, and the
        /// Bottom and Up lines are then left out.
        /// </summary>
        private static TrimSize CalculateTrimSize(Size sheetPartSize, TrimSize trimSize, bool shouldTrimFourSides)
        {
            TrimSize trimmedTrimSize = ClipMaxTrimSize(sheetPartSize, trimSize, shouldTrimFourSides);
            // The result is always in margin mode; below, a target size is turned into the margin
            // for each edge.
            TrimSize currentTrimSize = new TrimSize(false, trimmedTrimSize.Width, trimmedTrimSize.Height);
         
            if (trimSize.TrimToTarget)
            {
                // Without four-sided trimming the whole difference goes to one edge: a 210 part
                // with a 148 target gives 62.
                currentTrimSize.Width = (sheetPartSize.Width - currentTrimSize.Width)/(shouldTrimFourSides ? 2 : 1);
             
                if (currentTrimSize.Height != null)
                {
                    currentTrimSize.Height = (sheetPartSize.Height - currentTrimSize.Height)/2;
                }
            }

            return currentTrimSize;
        }

        /// <summary>
        /// Does the same as CalculateTrimSize for a part rotated by 90 degrees. Here
        /// shouldTrimFourSides decides the divisor for height rather than width. Without a height
        /// the part's width is not trimmed.
        /// </summary>
        private static TrimSize CalculateTrimSizeRotate90(Size sheetPartSize, TrimSize trimSize, bool shouldTrimFourSides)
        {
            // Clip in the unrotated frame, then swap width and height -> rotation by 90 degree
            TrimSize trimmedTrimSize = ClipMaxTrimSize(sheetPartSize.Swapped(), trimSize, shouldTrimFourSides: shouldTrimFourSides);
            // The clipped height becomes the width margin and the clipped width becomes the
            // height. With no height, target mode uses the part's full width, so the margin below
            // is (W - W) / 2 = 0; margin mode uses zero.
            TrimSize currentTrimSize = new TrimSize(false, trimmedTrimSize.Height ?? (trimSize.TrimToTarget ? sheetPartSize.Width : Length.ZeroPT), trimmedTrimSize.Width);
            
            if (trimSize.TrimToTarget)
            {
                currentTrimSize.Width = (sheetPartSize.Width - currentTrimSize.Width) / 2;
                if (currentTrimSize.Height != null)
                {
                    currentTrimSize.Height = (sheetPartSize.Height - currentTrimSize.Height) / (shouldTrimFourSides ? 2 : 1);
                }
            }
            return currentTrimSize;
        }

        /// <summary>
        /// Each point places a trim line at a margin from its edge. The Bottom and Up lines exist
        /// only when a height margin is known, so callers that remove keys must allow for them
        /// being absent.
        /// </summary>
        private static Dictionary<Direction, Point> CalculateTrimmings(Size sheetPartSize, TrimSize trimDiff)
        {
            // Right and Left sit at width minus margin and at the margin, with y at 0 and at the
            // full height; Bottom and Up mirror this vertically. Example: width 210 and margin 31
            // put Right at x 179 and Left at x 31.
            Dictionary<Direction, Point> parLines = new Dictionary<Direction, Point>();
            
            parLines.Add( Direction.Right, new Point(sheetPartSize.Width - trimDiff.Width, Length.ZeroPT) );
            parLines.Add( Direction.Left, new Point(trimDiff.Width, sheetPartSize.Height) );

            if (trimDiff.Height != null)
            {
                parLines.Add(Direction.Bottom, new Point(sheetPartSize.Width,  sheetPartSize.Height - trimDiff.Height) );
                parLines.Add(Direction.Up, new Point(Length.ZeroPT, trimDiff.Height));
            }

            return parLines;
        }

        private static List<ParLine> ToParLineList(Dictionary<Direction, Point> parLines)
        {
            // Builds one ParLine for each remaining entry from its point and direction.
            return parLines.AsEnumerable().Select(source => new ParLine(source.Value, source.Key)).ToList();
        }
    }
}
