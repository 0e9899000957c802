/*
 * Rotates a content page by a quarter turn when the canvas orientation differs from the page's
 * content orientation, and swaps the canvas size to match. The imposer keeps the content
 * orientation of the first content page it sees for its whole life; for booklet and multiple-up
 * jobs, that orientation decides whether a mismatch is rotated. Pages without settings or content
 * pass through. Every other page gets a tagged transformation, which is the identity when no
 * rotation applies.
 */
using System;
using Ixvera.Dorronex.Sheela.Lib.IFaces;
using Ixvera.Dorronex.Sheela.Lib.Logging;
using Ixvera.Dorronex.Sheela.Lib.Values;
using Ixvera.Dorronex.Sheela.Lib.Objects;

namespace Ixvera.Dorronex.Sheela.Lib.Simulator.Imposers
{
    internal class OrientationImposer : AbstractImposer
    {
        private readonly DeliversetSettings _deliversetSettings;
        /// <summary>
        /// Set once from the first content page and read later inside place functions.
        /// </summary>
        private ContentOrientation? _stackContentOrientation;

        public OrientationImposer(DeliversetSettings deliversetSettings)
        {
            _deliversetSettings = deliversetSettings;
        }

        public void InitializeWithFirstContent(ContentOrientation orientation)
        {
            // The ?? keeps the first value, so later calls change nothing.
            _stackContentOrientation = _stackContentOrientation ?? orientation;
        }

        private static readonly ILogger _log = Logger.Instance;

        protected override bool ProducePlacements()
        {
            if (InputQueue.Count == 0)
            {
                return false;
            }

            var inPlacement = InputQueue.Dequeue();
            var pdlPageSettings = inPlacement.PageSettings;
            if (pdlPageSettings == null || pdlPageSettings.Content == null)
            {
                OutputQueue.Enqueue(inPlacement);
            }
            else
            {
                InitializeWithFirstContent(pdlPageSettings.ContentOrientation);

                var placement =
                    inPlacement.With(context =>
                        {
                            // The canvas orientation is judged from its size at place time, not
                            // when the placement was queued.
                            var fedOrientation = context.Canvas.Size.AsContentOrientation();
                            var rotation = new Transformation(Translation.Origin(), Orientation.Rotate0);
                            var outputContentOrientation = pdlPageSettings.ContentOrientation;

                            if (fedOrientation != outputContentOrientation)
                            {
                                if (_deliversetSettings.LayoutBooklet != null)
                                {
                                    // Parses as (a == b) == false, so booklets rotate only when
                                    // this page's orientation differs from the first content
                                    // page's.
                                    if (_stackContentOrientation == outputContentOrientation == false)
                                    {
                                        rotation = RotationToMatchOrientation(context.Canvas.Face, context.Canvas.Size);
                                        // The rotation is computed from the size before the swap;
                                        // the original place function receives the swapped canvas.
                                        context.Canvas = context.Canvas.With(context.Canvas.Size.Swapped());
                                    }
                                }
                                else if (_deliversetSettings.MultipleUp?.NumberOfPages > 1)
                                {
                                    if (_stackContentOrientation == outputContentOrientation == false)
                                    {
                                        rotation = RotationToMatchOrientation(context.Canvas.Face, context.Canvas.Size);
                                        context.Canvas = context.Canvas.With(context.Canvas.Size.Swapped());
                                    }
                                }
                                else
                                {
                                    // This branch is inside the mismatch check, so its second
                                    // condition is always true and any mismatch rotates.
                                    if (_stackContentOrientation == outputContentOrientation == false ||
                                        fedOrientation != outputContentOrientation)
                                    {
                                        rotation = RotationToMatchOrientation(context.Canvas.Face, context.Canvas.Size);
                                        context.Canvas = context.Canvas.With(context.Canvas.Size.Swapped());
                                    }
                                }
                            }

                            var contextPlacementTransformation = Tuple.Create("OrientationImposer", rotation);
                            context.PlacementTransformations.Add(contextPlacementTransformation);
                            inPlacement.Place(context);
                        },
                        inPlacement.IsEmpty);
                OutputQueue.Enqueue(placement);
            }
            return true;
        }

        private static Transformation RotationToMatchOrientation(Face face, Size size)
        {
            // Recto turns by 90 and shifts by the width; other faces turn by 270 and shift by the
            // height. E.g. a 297x210 recto canvas gives translation (297, 0) with Rotate90.
            if (face == Face.Recto)
            {
                return new Transformation(new Translation(size.Width, Length.ZeroPT), Orientation.Rotate90);
            }
            return new Transformation(new Translation(Length.ZeroPT, size.Height), Orientation.Rotate270);
        }
    }
}
