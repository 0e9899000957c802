/*
 * Gives each content page a tagged transformation: a 180-degree turn when its sheet settings ask
 * for one, otherwise the identity. Pages without settings or content pass through unchanged.
 */
using System;
using Ixvera.Dorronex.Sheela.Lib.IFaces;
using Ixvera.Dorronex.Sheela.Lib.Logging;
using Ixvera.Dorronex.Sheela.Lib.Values;

namespace Ixvera.Dorronex.Sheela.Lib.Simulator.Imposers
{
    internal class RotatePageImposer : AbstractImposer
    {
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
                // Captured by the place function, so the value is decided when the placement is
                // placed, not when it is queued.
                var imposer_transformation = Transformation.Identity;

                var placement =
                    inPlacement.With(context =>
                        {
                            if (pdlPageSettings.SheetSettings.Rotate180)
                            {
                                // The shift uses the content size, not the canvas size: content of
                                // 210x297 gets translation (210, 297) with Rotate180.
                                var size = pdlPageSettings.Content.ContentSize;
                                imposer_transformation = new Transformation(new Translation(size.Width, size.Height), Orientation.Rotate180);
                            }
                            var contextPlacementTransformation = Tuple.Create("RotatePageImposer", imposer_transformation);

                            context.PlacementTransformations.Add(contextPlacementTransformation);
                            _log.Trace2($"page {pdlPageSettings.PdlPageId} gets Rotate180: {context.PlacementTransformations}");

                            inPlacement.Place(context);
                        },
                        inPlacement.IsEmpty);
                OutputQueue.Enqueue(placement);
            }
            // Returns false only when the input is empty, so the drain loop forwards every queued
            // placement.
            return true;
        }

    }
}
