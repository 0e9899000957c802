/*
 * Builds the print parameters for each sheet part from the delivery-set settings. The delegate
 * from CreateSheetPartParameterConverter re-expresses the part's front and back image shifts
 * through ConvertImageShift. For media without tabs it also places the info and color bars through
 * ConvertBarParameters. Each bar's placement is one transformation built in a fixed order: move to
 * an anchor on the chosen edge, rotate, shift along the edge by alignment, then step in from the
 * edge by an offset. Both conversions ask FinishingOrientationConverter whether the orientation is
 * swapped, and if it is they work in a coordinate frame turned by a quarter turn.
 */
using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.Lib.Simulator.Actions;
using Ixvera.Dorronex.Sheela.Lib.Values;

namespace Ixvera.Dorronex.Sheela.Lib.ParameterConverters
{
    internal class PrintActorParameterConverter
    {
        private readonly DeliversetSettings _deliversetSettings;

        public PrintActorParameterConverter(DeliversetSettings deliversetSettings)
        {
            _deliversetSettings = deliversetSettings;
        }

        /// <summary>
        /// The returned delegate only captures the settings. Each sheet part is converted from its
        /// own sheet settings, and nothing is cached between calls.
        /// </summary>
        public PrintActorSheetPartParametersSupplier CreateSheetPartParameterConverter()
        {
            return sheetPart =>
            {
                var sheetSettings = sheetPart.SheetSettings;
                // Return the converted parameters
                var rotate180 = false;
                var frontImageShift = ConvertImageShift(_deliversetSettings, sheetSettings, sheetSettings.FrontImageShift);
                var backImageShift = ConvertImageShift(_deliversetSettings, sheetSettings, sheetSettings.BackImageShift);

                BarSpec? optionalInfoBarSpec = default(BarSpec?);
                BarSpec? optionalColorBarSpec = default(BarSpec?);

                // Bars are only placed on media without tabs. For tabbed media both bar specs stay
                // null, so the parameters carry no bars.
                if (sheetPart.SheetSettings.MediaDescription.Tab == MediaTab.None)
                {
                    // Both bars share this 5 mm inset. ApplyBarOffset turns it into a step off the
                    // edge whose signs depend on the edge and the alignment.
                    var barOffset = new Length(5D, LengthUnit.MM);
                    // Each call yields null when that bar is not configured.
                    optionalInfoBarSpec = ConvertBarParameters(_deliversetSettings, _deliversetSettings.InfoBar, barOffset, sheetPart);
                    optionalColorBarSpec = ConvertBarParameters(_deliversetSettings, _deliversetSettings.ColorBar, barOffset, sheetPart);
                }

                // The same value is passed for all four dummy strip sizes.
                var dummystripsSize = new Length(2);

                // rotate180 is always false here. Note that the color bar spec comes before the
                // info bar spec in the argument order.
                return new PrintActorSheetPartParameters(rotate180,
                    frontImageShift,
                    backImageShift,
                    dummystripsSize, dummystripsSize, dummystripsSize, dummystripsSize,
                    optionalColorBarSpec,
                    optionalInfoBarSpec);
            };
        }

        /// <summary>
        /// Conjugates the shift by the orientation transformation (T * shift * inverse of T) and
        /// keeps only the translation part. Without a swap, T is the identity and the shift comes
        /// back unchanged. With a swap, the shift vector is turned by a quarter turn, so a shift
        /// along one sheet axis ends up along the other.
        /// </summary>
        internal static Translation ConvertImageShift(DeliversetSettings deliversetSettings, SheetSettings sheetSettings, Translation imageShift)
        {
            var transformation = Transformation.Identity;

            // Correct with regards to the stitch orientation if it is rotated
            if (FinishingOrientationConverter.IsOrientationSwapped(sheetSettings, deliversetSettings))
            {
                transformation = transformation * Orientation.Rotate90;
            }
            // Use a coordination system placed parallel to the printer to correct
            // with regards to the sheet origin
            return (transformation * imageShift * transformation.Inverse()).Trans;
        }

        /// <summary>
        /// Returns null when no bar parameters are given. Otherwise it multiplies four steps whose
        /// order matters: edge anchor, rotation, alignment shift, inward offset. Example: an
        /// unswapped, centered Top bar 100 mm wide and 10 mm high on a 210 by 297 mm part, with a 5
        /// mm offset, gets anchor (0, 287), Rotate0, alignment (55, 0) and offset (0, -5).
        /// </summary>
        internal static BarSpec? ConvertBarParameters(DeliversetSettings deliversetSettings, BarParameters? optionalBarParameters, Length barOffset,
                                                      SheetPart sheetPart)
        {
            if (!optionalBarParameters.HasValue)
                return default(BarSpec?);

            var barParameters = optionalBarParameters.Value;

            var orientationTransformation = Transformation.Identity;

            bool orientationSwapped =
                FinishingOrientationConverter.IsOrientationSwapped(sheetPart.SheetSettings, deliversetSettings);

            if (orientationSwapped)
            {
                // Correct with respect to rotated non-swapped paper orientation.
                switch (barParameters.Edge)
                {
                    // The anchors in this branch differ from those in the unswapped branch because
                    // the bars are then turned by 180 degrees (left and right edges) or 90 degrees
                    // (top and bottom) instead of by 90 or 0.
                    case SheetEdge.Left:
                        orientationTransformation *= new Translation(sheetPart.Size.Width, barParameters.Size.Height);
                        break;
                    case SheetEdge.Right:
                        orientationTransformation *= new Translation(sheetPart.Size.Width, sheetPart.Size.Height);
                        break;
                    case SheetEdge.Top:
                        orientationTransformation *= new Translation(barParameters.Size.Height, Length.ZeroPT);
                        break;
                    case SheetEdge.Bottom:
                        orientationTransformation *= new Translation(sheetPart.Size.Width, Length.ZeroPT);
                        break;
                }

                switch (barParameters.Edge)
                {
                    case SheetEdge.Left:
                    case SheetEdge.Right:
                        orientationTransformation *= Orientation.Rotate180;
                        break;
                    case SheetEdge.Top:
                    case SheetEdge.Bottom:
                        orientationTransformation *= Orientation.Rotate90;
                        break;
                }
                // Alignment is measured against the swapped size, so width and height exchange
                // roles compared with the unswapped branch.
                orientationTransformation *= ApplyHorizontalAlign(barParameters, sheetPart.Size.Swapped());
            }
            else
            {
                // Correct with respect to non-swapped, non-rotated paper orientation.
                switch (barParameters.Edge)
                {
                    case SheetEdge.Left:
                        orientationTransformation *= new Translation(barParameters.Size.Height, Length.ZeroPT);
                        break;
                    case SheetEdge.Right:
                        orientationTransformation *= new Translation(sheetPart.Size.Width, Length.ZeroPT);
                        break;
                    case SheetEdge.Top:
                        // A top bar's anchor is lowered by the bar's own height, so its far side
                        // lies on the part's top edge.
                        orientationTransformation *= new Translation(Length.ZeroPT, sheetPart.Size.Height - barParameters.Size.Height);
                        break;
                    // A bottom bar starts at the origin, so no anchor translation is added.
                    case SheetEdge.Bottom:
                        break;
                }

                switch (barParameters.Edge)
                {
                    case SheetEdge.Left:
                    case SheetEdge.Right:
                        orientationTransformation *= Orientation.Rotate90;
                        break;
                    case SheetEdge.Top:
                    case SheetEdge.Bottom:
                        orientationTransformation *= Orientation.Rotate0;
                        break;
                }
                // An unswapped part aligns against its size as is.
                orientationTransformation *= ApplyHorizontalAlign(barParameters, sheetPart.Size);
            }
            // The offset is multiplied in last in both branches, after the rotation and the
            // alignment shift.
            orientationTransformation *= ApplyBarOffset(barParameters, barOffset);

            // Name, size and type pass through unchanged; only the placement transformation is
            // computed here.
            return new BarSpec(barParameters.Name,
                barParameters.Size,
                orientationTransformation,
                barParameters.Type);
        }

        /// <summary>
        /// Shifts the bar along its edge. Center takes half of the free length and Right takes all
        /// of it, while Left and any unmatched value fall through to the origin. Left and right
        /// bars measure the free length against the part's height, top and bottom bars against its
        /// width. Example: a centered top bar 100 wide on a 210-wide part gives (210 - 100) / 2 =
        /// 55 along x.
        /// </summary>
        private static Translation ApplyHorizontalAlign(BarParameters barParameters, Size sheetPartSize)
        {
            switch (barParameters.Edge)
            {
                case SheetEdge.Left:
                case SheetEdge.Right:
                    switch (barParameters.Alignment)
                    {
                        case HorizontalAlignment.Center:
                            return new Translation((sheetPartSize.Height - barParameters.Size.Width) / 2.0, Length.ZeroPT);
                        case HorizontalAlignment.Right:
                            return new Translation(sheetPartSize.Height - barParameters.Size.Width, Length.ZeroPT);
                    }
                    break;
                case SheetEdge.Top:
                case SheetEdge.Bottom:
                    switch (barParameters.Alignment)
                    {
                        case HorizontalAlignment.Center:
                            return new Translation((sheetPartSize.Width - barParameters.Size.Width) / 2.0, Length.ZeroPT);
                        case HorizontalAlignment.Right:
                            return new Translation(sheetPartSize.Width - barParameters.Size.Width, Length.ZeroPT);
                    }
                    break;
            }
            return Translation.Origin();
        }

        /// <summary>
        /// The y component moves the bar off its edge: negative for left and top edges, positive
        /// for right and bottom. The x component is +offset for Left alignment, -offset for Right
        /// and zero for Center. Example with 5 mm: a right-aligned top bar gets (-5, -5). Any
        /// unmatched edge or alignment yields the origin.
        /// </summary>
        private static Translation ApplyBarOffset(BarParameters barParameters, Length barOffset)
        {
            switch (barParameters.Edge)
            {
                case SheetEdge.Left:
                case SheetEdge.Top:
                    switch (barParameters.Alignment)
                    {
                        case HorizontalAlignment.Left:
                            return new Translation(barOffset, -barOffset);
                        case HorizontalAlignment.Center:
                            return new Translation(Length.ZeroPT, -barOffset);
                        case HorizontalAlignment.Right:
                            return new Translation(-barOffset, -barOffset);
                    }
                    break;
                case SheetEdge.Right:
                case SheetEdge.Bottom:
                    switch (barParameters.Alignment)
                    {
                        case HorizontalAlignment.Left:
                            return new Translation(barOffset, barOffset);
                        case HorizontalAlignment.Center:
                            return new Translation(Length.ZeroPT, barOffset);
                        case HorizontalAlignment.Right:
                            return new Translation(-barOffset, barOffset);
                    }
                    break;
            }
            return Translation.Origin();
        }
    }
}
