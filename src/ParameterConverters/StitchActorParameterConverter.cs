/*
 * Turns the delivery set's stapling request into staple rectangles for each sheet part.
 * FinishingOrientationConverter converts the stapling only once, using the first sheet part's
 * settings. That result is kept in instance fields and reused for every later part handled by the
 * same instance, including through other delegates it creates. Each call then checks the staple
 * count the converted position requires, places anchors on the part's size and returns the
 * stapling together with the staple list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.Lib.Simulator.Actions;
using Ixvera.Dorronex.Sheela.Lib.Values;

namespace Ixvera.Dorronex.Sheela.Lib.ParameterConverters
{
    internal class StitchActorParameterConverter
    {
        /// <summary>
        /// Converted stapling shared by all sheet parts; it is assigned on the first conversion
        /// only.
        /// </summary>
        private Stapling _sessionStapling;

        private readonly DeliversetSettings _deliversetSettings;

        /// <summary>
        /// Stays true until the first sheet part is converted and is never reset, so the settings
        /// of later parts cannot change the stapling.
        /// </summary>
        private bool _freshStapleSession = true;

        public StitchActorParameterConverter(DeliversetSettings deliversetSettings)
        {
            _deliversetSettings = deliversetSettings;
        }

        /// <summary>
        /// Reports whether stapling is configured. The delegate reads Stapling.Value on first use,
        /// so it relies on this being true.
        /// </summary>
        public bool Enabled()
        {
            return _deliversetSettings.Stapling.HasValue;
        }

        public StitchActorSheetPartParametersSupplier CreateSheetPartParameterConverter()
        {
            return sheetPart =>
            {
                var sheetSettings = sheetPart.SheetSettings;

                // The first part's sheet settings decide the converted position for the whole
                // session.
                if (_freshStapleSession)
                {
                    _freshStapleSession = false;
                    _sessionStapling = FinishingOrientationConverter.ConvertStaplePositions(_deliversetSettings.Stapling.Value, sheetSettings, _deliversetSettings);
                }

                var sheetSize = sheetPart.Size;
                // face is fixed to RectoVerso, so the face == Face.Recto argument passed to every
                // StapleSpec below is false.
                var face = Face.RectoVerso;
                var feedEdge = sheetSettings.MediaFeedEdge;
                var staples = new List<StapleSpec>();
                // Staples are 25 by 25 squares. stapleOffset is half of that, (12.5, 12.5), and is
                // used to center a staple on a middle line.
                var staplesizeInmm = 25d;

                var stapleSize = new Size(new Length(staplesizeInmm), new Length(staplesizeInmm));
                var stapleOffset = stapleSize.AsPoint() / 2.0;
                // With a zero border offset, corner and edge staples sit flush against the part's
                // edges.
                var borderOffset = new Length(0);
                // Distance from an edge's midpoint to the near side of each staple in the
                // two-staple cases: 25 + 30 = 55. Example for LeftTwo on a part 297 high: the
                // middle is at 148.5, the lower anchor at 148.5 - 55 - 25 = 68.5 and the upper
                // anchor at 148.5 + 55 = 203.5, so both staples lie 55 from the middle.
                var stapleLegendOffset = new Length(staplesizeInmm + 30); // 2 staples from border scenario

                // Corner positions require exactly one staple and all other positions exactly two;
                // any other amount, or an unlisted position, throws InvalidOperationException.
                switch (_sessionStapling.StaplePosition)
                {
                    // left top
                    case FinishingPosition.TopLeft:

                        if (_sessionStapling.StapleAmount != 1)
                            throw new InvalidOperationException("Only 1 staple supported");
                        // Anchors mark the staple's lower-left corner. A top-left staple therefore
                        // starts at y = height - 25, so its top lies on the top edge.
                        var staple = new StapleSpec(new Point(Length.ZeroMM, sheetSize.Height)
                                                                    + new Point(borderOffset, -borderOffset - stapleSize.Height),
                            face == Face.Recto, stapleSize, 0);
                        staples.Add(staple);
                        break;
                    // top right
                    case FinishingPosition.TopRight:
                        if (_sessionStapling.StapleAmount != 1)
                            throw new InvalidOperationException("Only 1 staple supported");

                        staple = new StapleSpec(new Point(sheetSize.Width, sheetSize.Height)
                                                             + new Point(-borderOffset - stapleSize.Width, -borderOffset - stapleSize.Height),
                            face == Face.Recto, stapleSize, 0);
                        staples.Add(staple);
                        break;
                    // bottom left
                    case FinishingPosition.BottomLeft:
                        if (_sessionStapling.StapleAmount != 1)
                            throw new InvalidOperationException("Only 1 staple supported");

                        staple = new StapleSpec(Point.Origin() + new Point(borderOffset, borderOffset),
                            face == Face.Recto, stapleSize, 0);
                        staples.Add(staple);
                        break;
                    // bottom right
                    case FinishingPosition.BottomRight:
                        if (_sessionStapling.StapleAmount != 1)
                            throw new InvalidOperationException("Only 1 staple supported");

                        staple = new StapleSpec(new Point(sheetSize.Width, Length.ZeroMM)
                                                            + new Point(-borderOffset - stapleSize.Width, borderOffset),
                            face == Face.Recto, stapleSize, 0);
                        staples.Add(staple);
                        break;
                    // left two
                    case FinishingPosition.LeftTwo:
                        if (_sessionStapling.StapleAmount != 2)
                            throw new InvalidOperationException("Only 2 staples supported");

                        // The two staples sit symmetrically about the left edge's midpoint with
                        // rotation 0; the right edge mirrors this with x = width - 25.
                        var leftMiddle = new Point(Length.ZeroMM, sheetSize.Height / 2);
                        staple = new StapleSpec(leftMiddle
                                                            + new Point(borderOffset, -stapleLegendOffset - stapleSize.Height),
                            face == Face.Recto, stapleSize, 0);
                        staples.Add(staple);

                        staple = new StapleSpec(leftMiddle
                                                            + new Point(borderOffset, stapleLegendOffset),
                            face == Face.Recto, stapleSize, 0);
                        staples.Add(staple);
                        break;
                    // right two
                    case FinishingPosition.RightTwo:
                        if (_sessionStapling.StapleAmount != 2)
                            throw new InvalidOperationException("Only 2 staples supported");

                        var rightMiddle = new Point(sheetSize.Width, sheetSize.Height / 2);
                        staple = new StapleSpec(rightMiddle
                                                            + new Point(-borderOffset - stapleSize.Width, -stapleLegendOffset - stapleSize.Height),
                            face == Face.Recto, stapleSize, 0);
                        staples.Add(staple);
                        staple = new StapleSpec(rightMiddle
                                                            + new Point(-borderOffset - stapleSize.Width, stapleLegendOffset),
                            face == Face.Recto, stapleSize, 0);
                        staples.Add(staple);
                        break;
                    // top two
                    case FinishingPosition.TopTwo:
                        if (_sessionStapling.StapleAmount != 2)
                            throw new InvalidOperationException("Only 2 staples supported");

                        // Along the top and bottom edges, staples get rotation 90. Their anchors
                        // are at x = W/2 - 55 and x = W/2 + 80, because the second anchor adds an
                        // extra staple width.
                        var topMiddle = new Point(sheetSize.Width / 2, sheetSize.Height);
                        staple = new StapleSpec(topMiddle
                                                        + new Point(-stapleLegendOffset, -borderOffset - stapleSize.Height),
                            face == Face.Recto, stapleSize, 90);
                        staples.Add(staple);

                        staple = new StapleSpec(topMiddle
                                                        + new Point(stapleLegendOffset + stapleSize.Width, -borderOffset - stapleSize.Height),
                            face == Face.Recto, stapleSize, 90);
                        staples.Add(staple);
                        break;
                    // bottom two
                    case FinishingPosition.BottomTwo:
                        if (_sessionStapling.StapleAmount != 2)
                            throw new InvalidOperationException("Only 2 staples supported");

                        var bottomMiddle = new Point(sheetSize.Width / 2, Length.ZeroMM);
                        staple = new StapleSpec(bottomMiddle
                                                            + new Point(-stapleLegendOffset, borderOffset),
                            face == Face.Recto, stapleSize, 90);
                        staples.Add(staple);

                        staple = new StapleSpec(bottomMiddle
                                                            + new Point(stapleLegendOffset + stapleSize.Width, borderOffset),
                            face == Face.Recto, stapleSize, 90);
                        staples.Add(staple);
                        break;
                    // middle two
                    case FinishingPosition.MiddleTwo:
                        if (_sessionStapling.StapleAmount != 2)
                            throw new InvalidOperationException("Only 2 staples supported");

                        // Both staples are placed about the part's centre; the feed edge decides
                        // along which axis they are spread.
                        var middle = new Point(sheetSize.Width / 2, sheetSize.Height / 2);

                        // When the media feeds by sheet width, the staples are stacked vertically
                        // with rotation 0 and centered on x by subtracting half a staple width.
                        if (feedEdge == MediaFeedEdge.SheetWidth)
                        {
                            staple = new StapleSpec(middle
                                                            + new Point(-stapleOffset.X, -stapleLegendOffset - stapleSize.Height),
                                face == Face.Recto, stapleSize, 0);
                            staples.Add(staple);

                            staple = new StapleSpec(middle
                                                            + new Point(-stapleOffset.X, stapleLegendOffset),
                                face == Face.Recto, stapleSize, 0);
                            staples.Add(staple);
                        }
                        else
                        {
                            // Otherwise they lie side by side on the horizontal centre line with
                            // rotation 90. They are centered on y by half a staple height and use
                            // the same x offsets as the top and bottom cases.
                            staple = new StapleSpec(middle
                                                            + new Point(-stapleLegendOffset, -stapleOffset.Y),
                                face == Face.Recto, stapleSize, 90);
                            staples.Add(staple);


                            staple = new StapleSpec(middle
                                                            + new Point(stapleLegendOffset + stapleSize.Width, -stapleOffset.Y),
                                face == Face.Recto, stapleSize, 90);
                            staples.Add(staple);
                        }
                        break;
                    default:
                        throw new InvalidOperationException("Invalid FinishingPosition " + _sessionStapling.StaplePosition);
                }

                // Every part's parameters carry the same session stapling, along with the staples
                // computed from this part's size.
                return new StitchActorSheetPartParameters(_sessionStapling, staples);
            };
        }
    }
}
