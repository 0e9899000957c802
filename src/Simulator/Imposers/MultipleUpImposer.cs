/*
 * Combines runs of consecutive content pages into a single n-up placement whose canvas is split
 * into a grid of cells. ProducePlacements waits until enough pages are queued or the input is
 * finished. It then collects a group that stops at a media change, at a new leaf or at a page
 * without content, and queues the combined placement. CreatePlacement returns a placement whose
 * place function gives each grouped page a scaled cell canvas and the next translation, in grid
 * order, from CalculateTranslations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixvera.Dorronex.Sheela.Lib.IFaces;
using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.Lib.Values;

namespace Ixvera.Dorronex.Sheela.Lib.Simulator.Imposers
{
    internal class MultipleUpImposer : AbstractImposer
    {
        private readonly DeliversetSettings _deliversetSettings;

        public MultipleUpImposer(DeliversetSettings deliversetSettings)
        {
            _deliversetSettings = deliversetSettings;
        }

        protected override bool ProducePlacements()
        {
            if (InputQueue.Count == 0)
            {
                return false;
            }

            // Without multiple-up settings, or with one page per sheet, each call forwards one
            // placement unchanged.
            if (!_deliversetSettings.MultipleUp.HasValue)
            {
                Passthru();
                return true;
            }

            var multipleUp = _deliversetSettings.MultipleUp.Value;
            var combinationSize = multipleUp.NumberOfPages;
            if (combinationSize == 1)
            {
                Passthru();
                return true;
            }

            // Returning false leaves the pages queued until more arrive; once the input is
            // finished, a shorter group is formed from what remains.
            if (InputQueue.Count < combinationSize && InputQueue.IsFinished == false)
            {
                return false;
            }

            // a.b: a is number of pages placed in layoutDirection, b in the other direction
            int rows, columns;
            switch (combinationSize)
            {
                case 2:
                    rows = 1;
                    columns = 2;
                    break;
                case 4:
                    rows = 2;
                    columns = 2;
                    break;
                case 6:
                    rows = 2;
                    columns = 3;
                    break;
                case 9:
                    rows = 3;
                    columns = 3;
                    break;
                case 16:
                    rows = 4;
                    columns = 4;
                    break;
                default:
                    throw new NotImplementedException($"Cannot handle {combinationSize} up");
            }

            var group = new List<Placement>();
            Placement prevInPlacement = null;
            // The first page is always taken. Later pages are only peeked at first, so a page that
            // breaks the run stays queued and starts the next group.
            for (int i = 0; i < rows * columns && InputQueue.Count > 0; i++)
            {
                var inPlacement = InputQueue.Peek();
                if (prevInPlacement != null)
                {
                    var currentMediaDescription = inPlacement.PageSettings.SheetSettings.MediaDescription;
                    var prevMediaDescription = prevInPlacement.PageSettings.SheetSettings.MediaDescription;

                    if (inPlacement.PageSettings.Content == null
                        || currentMediaDescription != prevMediaDescription
                        || inPlacement.PageSettings.FirstPageOfLeaf == true)
                    {
                        break;
                    }
                }

                group.Add(InputQueue.Dequeue());

                // A page without content can only get here as the first page, because later ones
                // break above; it is emitted as a group of one.
                if (inPlacement.PageSettings.Content == null)
                {
                    break;
                }

                prevInPlacement = inPlacement;
            }

            // In a short group the remaining cells stay empty, because their translations are
            // never dequeued.
            var outputPlacement = CreatePlacement(group, rows, columns, multipleUp.LayoutDirection);
            OutputQueue.Enqueue(outputPlacement);
            
            return true;
        }

        private void Passthru()
        {
            OutputQueue.Enqueue(InputQueue.Dequeue());
        }

        public static Placement CreatePlacement(IEnumerable<Placement> inPlacements, int rows, int columns, LayoutDirection layoutDirection)
        {
            var firstPlacement = inPlacements.First();
            // For the non-square grids (2-up and 6-up) the combined page takes the opposite
            // content orientation to the first page's.
            var pageSettings = rows != columns ? SwapContentOrientation(firstPlacement.PageSettings) : firstPlacement.PageSettings;

            // The combined placement keeps the first page's other properties and is never marked
            // empty.
            return firstPlacement.With(pageSettings).With(context =>
            {
                double xScale, yScale;
                Queue<Translation> translations;
                var landscapeCanvas = context.Canvas.Size.Width > context.Canvas.Size.Height;
                // Square grids or a landscape canvas put columns across the width; a portrait
                // canvas with a non-square grid swaps them. E.g. 2-up on 210x297 gives xScale 1,
                // yScale 0.5, cells of 210x148.5 and translations (0, 148.5) then (0, 0). On
                // 297x210 it gives cells of 148.5x210 and translations (0, 0) then (148.5, 0).
                if (rows == columns || landscapeCanvas)
                {
                    xScale = 1.0 / columns;
                    yScale = 1.0 / rows;
                    translations = CalculateTranslations(context.Canvas.Size.Width * xScale, context.Canvas.Size.Height * yScale, layoutDirection, rows, columns);
                }
                else
                {
                    xScale = 1.0 / rows;
                    yScale = 1.0 / columns;

                    translations = CalculateTranslations(context.Canvas.Size.Width * xScale, context.Canvas.Size.Height * yScale, layoutDirection, columns, rows);
                }

                foreach (var inPlacement in inPlacements)
                {
                    var imposer_translation = translations.Dequeue();
                    // Each page gets its own copy of the context's transformation list with this
                    // stage's translation appended, so pages do not add to a shared list.
                    var placementTransformations = new List<Tuple<string, Transformation>>();
                    placementTransformations.AddRange(context.PlacementTransformations);
                    placementTransformations.Add(Tuple.Create("MultipleUpImposer", Transformation.Identity.Translate(imposer_translation)));
                    var transformation = context.PlacementTransformation;
                    inPlacement.Place(
                        new PlacementContext(
                            context.Canvas.Transform(transformation.Translate(imposer_translation), xScale, yScale),
                            placementTransformations));
                }
            }, false);
        }
        
        private static Queue<Translation> CalculateTranslations(Length width, Length height, LayoutDirection layoutDirection, int rows, int columns)
        {
            var translations = new Queue<Translation>();

            // Row 0 gets the highest y offset. XY fills rows first and other directions fill
            // columns first. E.g. 2x2 cells of 105x148.5: XY gives (0, 148.5), (105, 148.5), (0,
            // 0), (105, 0); otherwise (0, 148.5), (0, 0), (105, 148.5), (105, 0).
            if (layoutDirection == LayoutDirection.XY)
            {
                for (var row = 0; row < rows; row++)
                {
                    for (var column = 0; column < columns; column++)
                    {
                        translations.Enqueue(new Translation(width *  column, height * (rows - 1 - row)));
                    }
                }
            }
            else
            {
                for (var column = 0; column < columns; column++)
                {
                    for (var row = 0; row < rows; row++)
                    {
                        translations.Enqueue(new Translation(width * column, height * (rows - 1 - row)));
                    }
                }
            }

            return translations;
        }

        private static PdlPageSettings SwapContentOrientation(PdlPageSettings inputPageSettings)
        {
            // Any orientation other than LongEdge becomes LongEdge.
            var contentOrientation = inputPageSettings.ContentOrientation == ContentOrientation.LongEdge
                ? ContentOrientation.ShortEdge
                : ContentOrientation.LongEdge;

            return inputPageSettings.With(contentOrientation);
        }
    }
}
