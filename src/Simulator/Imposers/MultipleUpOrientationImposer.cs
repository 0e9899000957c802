/*
 * Forwards placements one per call, and on multiple-up layouts rotates each page whose canvas
 * orientation differs from its logical content orientation. The rotation is deferred: the
 * placement is wrapped in a callback that runs when the page is placed. The callback records a
 * named transformation in the context, swaps the canvas size if it rotated, and then lets the
 * original placement draw.
 */
using System;
using Ixvera.Dorronex.Sheela.Lib.IFaces;
using Ixvera.Dorronex.Sheela.Lib.Logging;
using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.Lib.Values;

namespace Ixvera.Dorronex.Sheela.Lib.Simulator.Imposers
{
    internal class MultipleUpOrientationImposer : AbstractImposer
    {
        private static readonly ILogger _log = Logger.Instance;
        private readonly DeliversetSettings _deliversetSettings;
        private ContentOrientation? _stackContentOrientation; 
        public MultipleUpOrientationImposer(DeliversetSettings deliversetSettings)
        {
            _deliversetSettings = deliversetSettings;
        }

        /// <summary>
        /// Only the first call takes effect, because ?? keeps any value already stored.
        /// </summary>
        public void InitializeWithFirstContent(ContentOrientation orientation)
        {
            _stackContentOrientation = _stackContentOrientation ?? orientation;
        }
    
        protected override bool ProducePlacements()
        {
            if (InputQueue.Count == 0)
            {
                return false;
            }


            var inPlacement = InputQueue.Dequeue();
            var pdlPageSettings = inPlacement.PageSettings;
            // Pages without content pass through untouched and get no transformation entry.
            if (pdlPageSettings?.Content == null)
            {
                OutputQueue.Enqueue(inPlacement);
            }
            else
            {
                var modifiedPlacement = inPlacement.With(context =>
                {
                    var currentContentOrientation = context.Canvas.Size.AsContentOrientation();
                    var transformation = new Transformation(
                        Translation.Origin(),
                        Orientation.Rotate0);
                    var logicalOrientation = pdlPageSettings.ContentOrientation;
                    // A null MultipleUp makes the comparison false, so a layout without
                    // multiple-up keeps the identity transformation.
                    if (_deliversetSettings.MultipleUp?.NumberOfPages > 1 && currentContentOrientation != logicalOrientation)
                    {
                        // The rotation uses the canvas size from before the swap on the next line;
                        // swapping first would translate along the wrong edge.
                        transformation = RotationToMatchOrientation(context.Canvas.Face, context.Canvas.Size);
                        context.Canvas = context.Canvas.With(context.Canvas.Size.Swapped());
                    }
                    // Added even when it is the identity, so this stage always leaves one entry in
                    // the context.
                    context.PlacementTransformations.Add(new Tuple<string, Transformation>("MultipleUpOrientationImposer", transformation));
                    inPlacement.Place(context);
                }, inPlacement.IsEmpty);
                OutputQueue.Enqueue(modifiedPlacement);
            }
            return true;
        }

        /// <summary>
        /// Front faces rotate 90 degrees with a shift of the width along x, and back faces rotate
        /// 270 degrees with a shift of the height along y. For example, a 595 by 842 front canvas
        /// gives Translation(595, 0) and Rotate90.
        /// </summary>
        private static Transformation RotationToMatchOrientation(Face face, Size size)
        {
            Transformation transformation;
            if (face == Face.Front)
            {
                transformation = new Transformation(
                    new Translation(size.Width, Length.ZeroPT),
                    Orientation.Rotate90);
            }
            else
            {
                transformation = new Transformation(
                    new Translation(Length.ZeroPT, size.Height),
                    Orientation.Rotate270);
            }
            return transformation;
        }
    }
}
