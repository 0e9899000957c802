/*
 * Turns each PDL page of a deliver set into a Placement and enqueues it on OutputQueue. Each
 * Placement carries a callback that runs later with a placement context. OpenDeliverset and
 * CloseDeliverset bracket the queue with Start and Finish, so OutputQueue must be assigned before
 * any call. For pages with content, the callback first appends a translation that moves the
 * alignment box to the origin. It then composes every transformation step, maps the canvas clip
 * into content space, intersects it with the erase-margin box when needed, and records the result
 * in the action log.
 */
namespace Ixvera.Dorronex.Sheela.Lib.Simulator.Imposers
{
    using IFaces;
    using Values;

    /// <summary>
    /// Immutable record of one placement, passed to the action log's ToPlace. The steps list is
    /// stored as passed, not copied.
    /// </summary>
    internal class PlaceActorData
    {
        #region constructor/destructor

        public PlaceActorData(string actorName, int pdlPageId, Objects.Content content,
            Objects.SheetPart sheetPart, Transformation sheetPartToSheetPartFace,
            System.Collections.Generic.List<System.Tuple<string, Transformation>> sheetPartFaceToContentSteps,
            Rectangle clipPath)
        {
            ActorName = actorName;
            PdlPageId = pdlPageId;
            Content = content;
            SheetPart = sheetPart;
            SheetPartToSheetPartFace = sheetPartToSheetPartFace;
            SheetPartFaceToContentSteps = sheetPartFaceToContentSteps;
            ClipPath = clipPath;
        }

        #endregion



        #region properties

        public string ActorName { get; }
        public int PdlPageId { get; }
        public Objects.Content Content { get; }
        public Objects.SheetPart SheetPart { get; }
        public Transformation SheetPartToSheetPartFace { get; }
        public System.Collections.Generic.List<System.Tuple<string, Transformation>> SheetPartFaceToContentSteps { get; }
        public Rectangle ClipPath { get; }

        #endregion
    }

    internal class SinglePagePlacer : IDeliverSetConsumer, IPlacementProducer
    {
        #region static data/logging

        private static readonly ILogger _log = Logging.Logger.Instance;

        #endregion
        #region volatile data

        private readonly IActionLog _actionLog;
        private readonly PageChimneyAlignmentBoxSupplier _alignmentBoxSupplier;
        private readonly PageChimneyMarginEraseBoxSupplier _marginEraseBoxSupplier;

        #endregion



        public SinglePagePlacer(IActionLog actionLog, PageChimneyAlignmentBoxSupplier alignmentBoxSupplier,
            PageChimneyMarginEraseBoxSupplier marginEraseBoxSupplier)
        {
            _actionLog = actionLog;
            _alignmentBoxSupplier = alignmentBoxSupplier;
            _marginEraseBoxSupplier = marginEraseBoxSupplier;
        }



        /// <summary>
        /// Assigned from outside. Every other public method dereferences it, so it must be set
        /// first.
        /// </summary>
        public IPlacementOutputQueue OutputQueue { get; set; }

        public void AddPdlPage(Objects.PdlPageSettings pdlPageSettings)
        {
            if (pdlPageSettings.Content == null)    // PS Nup special
            {
                // A page without content logs a placement with null content and null clip, and
                // adds no transformation step of its own.
                var placement = Placement.Empty.With(pdlPageSettings).With((context) =>
                {
                    _actionLog.ToPlace(new PlaceActorData("ToPlace", pdlPageSettings.PdlPageId, null,
                        context.Canvas.SheetPart, context.Canvas.SheetPartToFace, context.PlacementTransformations, null));
                }, true);
                OutputQueue.Enqueue(placement);
            }
            else
            {
                // The erase-margin box is applied only if, in default units, it differs from the
                // full content rectangle.
                var eraseMarginclipPath = _marginEraseBoxSupplier.Invoke(pdlPageSettings.Content)
                    .Convert(LengthUnit.DefaultLengthUnit);
                var applyEraseMargin = (eraseMarginclipPath != pdlPageSettings.Content.ContentSize.AsRectangle().Convert(
                    LengthUnit.DefaultLengthUnit));
                _log.Trace2($"eraseMarginclipPath = {eraseMarginclipPath} == {pdlPageSettings.Content.ContentSize.AsRectangle().Convert(LengthUnit.DefaultLengthUnit)}");

                var alignmentbox = _alignmentBoxSupplier.Invoke(pdlPageSettings.Content);
                // This moves the alignment box's lower-left corner to the origin. For example, a
                // lower-left of (10, 20) gives Translation(-10, -20).
                var translation = new Translation(-alignmentbox.LowerLeft.X, -alignmentbox.LowerLeft.Y);
                // The lambda runs later with the placement context, using the erase box, the flag
                // and the translation captured here.
                var placement = Placement.Empty.With(pdlPageSettings).With((context) =>
                {
                    // This step goes onto the context's shared list, so steps added earlier come
                    // before it when composed.
                    context.PlacementTransformations.Add(new System.Tuple<string, Transformation>("SinglePagePlacer", Transformation.Identity * translation));

                    var currentSheetPartToContent = Transformation.Identity;
                    // The product of all steps, in list order and starting from identity, maps
                    // sheet part to content.
                    foreach (var step in context.PlacementTransformations)
                    {
                        currentSheetPartToContent *= step.Item2;
                    }
                    // The inverse of that product maps the canvas clip into content space. A null
                    // canvas clip stays null before any intersection.
                    var clippath = (context.Canvas.ClipPath == null) ? null :
                        currentSheetPartToContent.Inverse().Transform(context.Canvas.ClipPath);
                    if (applyEraseMargin)
                    {
                        clippath = Rectangle.Intersect(clippath, eraseMarginclipPath);
                    }

                    _actionLog.ToPlace(new PlaceActorData("ToPlace", pdlPageSettings.PdlPageId, pdlPageSettings.Content,
                    context.Canvas.SheetPart, context.Canvas.SheetPartToFace, context.PlacementTransformations, clippath));
                }, false);
                OutputQueue.Enqueue(placement);
            }
        }

        public void CloseDeliverset(bool lastSetOfJob)
        {
            // The queue is finished with the flag saying whether this set was the last of the job.
            OutputQueue.Finish(lastSetOfJob);
        }

        public void OpenDeliverset(bool firstSetOfJob, Objects.DeliversetSettings deliversetSettings, Objects.JobSettings jobSettings)
        {
            // The queue is started with the flag saying whether this is the job's first set.
            OutputQueue.Start(firstSetOfJob);
        }
    }
}
