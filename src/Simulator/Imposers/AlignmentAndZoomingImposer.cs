/*
 * Scales each content page, either to fit the canvas or by a set zoom factor, and shifts it to its
 * alignment point on the canvas. Pages without content pass through unchanged. For every other
 * page a new placement is queued whose place function runs later with a context: it computes the
 * scale and translation, appends them as one tagged transformation, then runs the original place
 * function. Align and Zoom hold the arithmetic and can be used on their own, through properties or
 * static calls.
 */
using System;
using Ixvera.Dorronex.Sheela.Lib.IFaces;
using Ixvera.Dorronex.Sheela.Lib.Logging;
using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.Lib.Values;

namespace Ixvera.Dorronex.Sheela.Lib.Simulator.Imposers
{
    internal class AlignmentAndZoomingImposer : AbstractImposer
    {
        private readonly DeliversetSettings _deliversetSettings;
        private readonly PageChimneyAlignmentBoxSupplier _alignmentBoxSupplier;
        public AlignmentAndZoomingImposer(DeliversetSettings deliversetSettings, PageChimneyAlignmentBoxSupplier alignmentBoxSupplier)
        {
            _deliversetSettings = deliversetSettings;
            _alignmentBoxSupplier = alignmentBoxSupplier;
        }
        private static readonly ILogger _log = Logger.Instance;

        /// <summary>
        /// Handles one placement per call and returns false only when the input is empty, which
        /// stops the drain loop.
        /// </summary>
        protected override bool ProducePlacements()
        {
            if (InputQueue.Count == 0)
            {
                return false;
            }

            var inPlacement = InputQueue.Dequeue();
            var pageSettings = inPlacement.PageSettings;

            if (pageSettings.Content == null)
            {
                OutputQueue.Enqueue(inPlacement);
                return true;
            }

            var placement = inPlacement.With(
                context =>
                {
                    var contentSize = _alignmentBoxSupplier(pageSettings.Content).Size;
                    var canvasSize = context.Canvas.Size;
                    var alignment = pageSettings.Content.Alignment;
                    // On a verso face the alignment is swapped over the content's binding edge
                    // before use.
                    if (context.Canvas.Face == Face.Verso)
                    {
                        alignment = alignment.SwapOver(pageSettings.Content.BindingEdge);
                    }

                    // True only when multiple-up is set with more than one page; with no
                    // multiple-up setting the lifted comparison yields false.
                    var zoomAdjust = _deliversetSettings.MultipleUp?.NumberOfPages > 1;
                    var scaling = Zoom.Calculate(canvasSize, contentSize, context.PlacementTransformation, inPlacement.PageSettings.Content.ZoomFactor, zoomAdjust);

                    // Alignment works on the scaled size, e.g. content of 297x420 scaled by 0.5 is
                    // aligned as 148.5x210.
                    var scaledSize = contentSize * scaling;
                    var translation = Align.Calculate(canvasSize, scaledSize, context.PlacementTransformation,  alignment);
                    // The scaling applies first, so the translation, computed from the already
                    // scaled size, is not scaled again.
                    var zoomTransformation = new Transformation(Translation.Origin(), Orientation.Rotate0).Translate(translation) * scaling;
                    
                    context.PlacementTransformations.Add(Tuple.Create("AlignmentAndZoomingImposer", zoomTransformation));
                    // The original place function runs after this stage's entry is appended, so it
                    // receives the context with the transformation already in the list.
                    inPlacement.Place(context);
                },
                inPlacement.IsEmpty
            );
            OutputQueue.Enqueue(placement);

            return true;
        }

        public class Align
        {
            public Size CanvasSize { get; set; }
            public Size ContentSize { get; set; }
            public Transformation ContextTransformation { get; set; }
            public Alignment Alignment { get; set; }
            /// <summary>
            /// Uses the stored properties; a non-null alignment argument replaces the Alignment
            /// property for this call only.
            /// </summary>
            public Translation Calculate(Alignment alignment=null)
            {
                return Calculate(this.CanvasSize, this.ContentSize, this.ContextTransformation, alignment??this.Alignment);
            }
            public static Translation Calculate(Size canvasSize, Size contentSize, Transformation contextTransformation,  Alignment alignment)
            {
                // Both points use the same factors, so the result moves the content's alignment
                // point onto the canvas's. E.g. with factors (0.5, 0.5), canvas 210x297 and
                // content 200x280 give (105, 148.5) - (100, 140) = (5, 8.5).
                var alignmentPoint = AlignmentPoint(alignment, contentSize);
                var sheetAlignmentPoint = AlignmentPoint(alignment, canvasSize);
                var translationToDo = sheetAlignmentPoint - alignmentPoint;
                return new Translation(translationToDo.X, translationToDo.Y);
            }
            private static Point AlignmentPoint(Alignment a, Size s)
            {
                var factors = a.ToFactors();
                return new Point(s.Width * factors[0], s.Height * factors[1]);
            }
        }
        public class Zoom
        {
            public Size CanvasSize { get; set; }
            public Size ContentSize { get; set; }
            public Transformation ContextTransformation { get; set; }
            public Values.Zooming Zooming { get; set; }
            public bool ZoomAdjust { get; set; }

            /// <summary>
            /// zoomAdjust is ORed with the property, so a false argument cannot turn off a true
            /// ZoomAdjust property.
            /// </summary>
            public double Calculate(Values.Zooming zooming=null, bool zoomAdjust=false)
            {
                return Calculate(this.CanvasSize, this.ContentSize, this.ContextTransformation, 
                    zooming??this.Zooming,
                    zoomAdjust||this.ZoomAdjust 
                    );
            }
            public static double Calculate(Size canvasSize, Size contentSize, Transformation contextTransformation,  Zooming zooming, bool zoomAdjust)
            {
                var result = 0.0;
                if (zooming.AutomaticZoom)
                {
                    // Automatic zoom fits the content inside the canvas and keeps its aspect
                    // ratio: canvas 210x297 and content 297x420 give 0.707 on both axes, so 0.707,
                    // which zoomAdjust lowers to 0.697 below.
                    var xScale = canvasSize.Width / contentSize.Width;
                    var yScale = canvasSize.Height / contentSize.Height;
                    result = Math.Min(xScale, yScale);

                    // Sheela 18.5.1187.3 transformed the input A-content from 297x210mm
                    // to 296.99x209.999mm thus introducing a tiny scaling into the output.
                    // Solution:We need to take some contigency to prevent scaling, when 
                    // almost the same size is given and there is a uniscale.
                    // see also WIVU-29994
                    if (zoomAdjust == true && result > 0.259 && result < 1.0)
                       result -= 0.01;  // introducion of 1% margin to prevent scaling
                }
                else
                {
                    // Without automatic zoom the explicit factor is used, and a null factor means
                    // no scaling.
                    result = zooming.ZoomFactor ?? 1.0;
                }
                return result;
            }
        }
    }
}
