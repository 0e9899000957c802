/*
 * Checks how a sheet session lays out pages: duplex pairing, multiple-up grids, booklets, same-up
 * parts, covers, alignment and zoom, image shifts, and delivery while pages are still arriving.
 * Most tests run pages through Job.Run, flatten each sheet, and compare either the Layout string
 * of page ids or content boxes in face coordinates. Back boxes are compared with front ones
 * through Mirror. Grids and left-to-right order are judged after Upright turns the face so the
 * first page reads upright. One test drives the cover imposer directly through placement queues,
 * with Sink taking the place of the next stage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixvera.Dorronex.Sheela.Lib;
using Ixvera.Dorronex.Sheela.Lib.IFaces;
using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.Lib.Simulator.Imposers;
using Ixvera.Dorronex.Sheela.Lib.Values;
using Ixvera.Dorronex.Sheela.RenderValues;
using Xunit;
using static SheelaLib.Tests.Job;
using ValueType = Ixvera.Dorronex.Sheela.Lib.Extractor.ValueType;

namespace SheelaLib.Tests
{
    /// <summary>
    /// Sheets are written "front|back" with the page ids of each face. Boxes are in face
    /// coordinates, a back face seen from the back.
    /// </summary>
    public class LayoutTests
    {
        /// <summary>
        /// A4 in blue. A page on it starts a new sheet, as the plexity and multiple-up tests
        /// expect.
        /// </summary>
        private static readonly SheetSettings Blue = Sheet(media: new MediaDescription(A4, color: "Blue"));

        [Fact]
        public void PlexityPairsPagesIntoLeavesAndStartsALeafWhereAPageRequiresIt()
        {
            var pages = new[]
            {
                Page(1, Content()), Page(2, Content()), Page(3, Content().WithPlexity(Plexity.DoubleSided, RequiredLeafSide.Back)),
                Page(4, Content(plexity: Plexity.SingleSided)), Page(5, Content()), Page(6, Content(), firstPageOfLeaf: true),
                Page(7, Content(), Blue), Page(8, Content(), Blue), Page(9, Content(), Blue)
            };

            var sheets = Run(Deliverset(), pages);

            // Page 3 needs a back side, so sheet two is "|3". Page 4 is one-sided, page 6 starts a
            // leaf and page 7 changes media, and each leaves the sheet before it with an empty
            // back.
            Assert.Equal("1|2 |3 4| 5| 6| 7|8 9|", Layout(sheets));
            // These are the first letters of each sheet's media colour: five white sheets, then
            // two blue.
            Assert.Equal("WWWWWBB", string.Concat(sheets.Select(s => s.MediaDescription.Color[0])));
        }

        [Theory]
        [InlineData(2, LayoutDirection.XY, 2, 1)]
        [InlineData(4, LayoutDirection.XY, 2, 2)]
        [InlineData(4, LayoutDirection.YX, 2, 2)]
        [InlineData(6, LayoutDirection.XY, 3, 2)]
        [InlineData(6, LayoutDirection.YX, 3, 2)]
        [InlineData(9, LayoutDirection.XY, 3, 3)]
        [InlineData(16, LayoutDirection.XY, 4, 4)]
        public void MultipleUpScalesThePagesIntoTheCellsOfEachFaceInLayoutOrder(int n, LayoutDirection direction, int columns, int rows)
        {
            // The 2n auto-zoomed pages fill exactly one sheet, 1..n on the front and n+1..2n on
            // the back.
            var pages = Enumerable.Range(1, 2 * n).Select(id => Page(id, Fit()));

            var rendering = Flatten(Assert.Single(Run(Deliverset(multipleUp: new MultipleUp(n, direction)), pages)));

            AssertCells(rendering.Front, Enumerable.Range(1, n), direction, columns, rows);
            AssertCells(rendering.Back, Enumerable.Range(n + 1, n), direction, columns, rows);
        }

        [Fact]
        public void MultipleUpOfAnUnsupportedCountThrows() =>
            Assert.Throws<NotImplementedException>(() => Run(Deliverset(multipleUp: new MultipleUp(3)), Pages(3)));

        [Fact]
        public void AMultipleUpGroupEndsAtAPageThatStartsALeafOrChangesMedia()
        {
            var pages = new[]
            {
                Page(1, Fit()), Page(2, Fit()), Page(3, Fit(), firstPageOfLeaf: true), Page(4, Fit()),
                Page(5, Fit(), Blue), Page(6, Fit(), Blue)
            };

            // This is four-up, but page 3 starts a leaf and page 5 changes media, so three sheets
            // each carry two pages on their front.
            var sheets = Run(Deliverset(multipleUp: new MultipleUp(4)), pages);

            Assert.Equal("1,2| 3,4| 5,6|", Layout(sheets));
            Assert.Equal("Blue", sheets[2].MediaDescription.Color);
        }

        [Fact]
        public void BookletFoldsEachSheetAndNestsTheLeavesInReadingOrder()
        {
            var sheets = Run(Deliverset(booklet: default(BookletLayout)), Pages(8, Sheet(A3)));

            var renderings = sheets.Select(s => Flatten(s)).ToList();
            // The outer sheet carries the outermost pages, 8,1 on its front and 2,7 behind them.
            // The inner sheet holds 6,3 and 4,5.
            Assert.Equal("8,1|2,7 6,3|4,5", string.Join(" ", renderings.Select(r => LeftToRight(r.Front) + "|" + LeftToRight(r.Back))));
            foreach (var (sheet, rendering) in sheets.Zip(renderings))
            {
                // Each page fills its half, back to back with the other page of its leaf.
                var backs = Contents(rendering.Back);
                Assert.All(Contents(rendering.Front).Concat(backs), i => Assert.Equal(Part(i), Box(i)));
                foreach (var front in Contents(rendering.Front))
                {
                    // (id + 1) / 2 pairs the two pages of a leaf: 1 and 2 give 1, and 7 and 8 give
                    // 4.
                    var back = Assert.Single(backs, i => (i.PdlPageId + 1) / 2 == (front.PdlPageId + 1) / 2);
                    Assert.Equal(Box(front), Mirror(Box(back), sheet));
                }
            }
        }

        [Fact]
        public void AnOrderLinkThatLeavesTheBottomOrReachesTheTopThrows()
        {
            // A link may neither start at the bottom id nor end at the top id.
            Assert.Throws<InvalidOperationException>(() => new SheetPartOrderLink(SheetPartId.Bottom, new SheetPartId(1), "Stack"));
            Assert.Throws<InvalidOperationException>(() => new SheetPartOrderLink(new SheetPartId(1), SheetPartId.Top, "Stack"));
        }

        [Fact]
        public void AFaceWithoutPagesIsNotReportedAsPrinted()
        {
            // A single page in a booklet leaves the back of its one A3 sheet without pages.
            var rendering = Flatten(Assert.Single(Run(Deliverset(booklet: default(BookletLayout)), Pages(1, Sheet(A3)))));

            Assert.True(rendering.Front.Imposition.HasPdlContent);
            Assert.Empty(PageIds(rendering.Back));
            Assert.False(rendering.Back.Imposition.HasPdlContent);
        }

        [Theory]
        [InlineData(2, 148.5, 210)]
        [InlineData(4, 148.5, 210)]
        [InlineData(6, 99, 140)]
        [InlineData(9, 99, 140)]
        [InlineData(16, 74.25, 105)]
        public void SameUpCutsEachSheetIntoPartsThatCarryTheSamePages(int n, double width, double height)
        {
            // Each n uses a page size that fits inside one part of A3, so n copies of page 1 cover
            // the front.
            var content = Content(new Size(new Length(width), new Length(height)));
            var sheet = Assert.Single(Run(Deliverset(sameUp: new SameUp(n)), new[] { Page(1, content, Sheet(A3)), Page(2, content, Sheet(A3)) }));

            var rendering = Flatten(sheet);

            Assert.Equal(Enumerable.Repeat(1, n), PageIds(rendering.Front));
            Assert.Equal(Enumerable.Repeat(2, n), PageIds(rendering.Back));
            // The parts tile the sheet, each copy lies on its own part and has page 2 behind it.
            var copies = Contents(rendering.Front);
            // Tiling is checked by area: the part areas add up to the sheet's, and every pair of
            // parts intersects with zero area, both to 3 decimal places.
            Assert.Equal(Area(sheet.FeedEdgeSize.AsRectangle()), copies.Sum(i => Area(Part(i))), 3);
            Assert.All(copies, a => Assert.All(copies.Where(b => b != a), b => Assert.Equal(0, Area(Rectangle.Intersect(Part(a), Part(b))), 3)));
            // A box that lies inside its part is unchanged by intersecting with it.
            Assert.All(copies, i => Assert.Equal(Box(i), Rectangle.Intersect(Box(i), Part(i))));
            // Sorting by rounded corner compares the two sets without depending on instruction
            // order.
            Assert.Equal(Sorted(copies.Select(Box)), Sorted(Contents(rendering.Back).Select(i => Mirror(Box(i), sheet))));
        }

        [Theory]
        [InlineData(Same2UpLayout.left_slash_right, true)]
        [InlineData(Same2UpLayout.right_slash_left, false)]
        public void SameTwoUpLeftSlashRightTurnsOneStackOver(Same2UpLayout layout, bool leftTurned)
        {
            var single = Contents(Flatten(Assert.Single(Run(Deliverset(sameUp: new SameUp(2)), Pages(2, Sheet(A3))))).Front);
            var turned = Contents(Flatten(Assert.Single(Run(Deliverset(sameUp: new SameUp(2, layout)), Pages(2, Sheet(A3))))).Front);

            var upright = single[0].Transformation.Orient;
            // Undoing Upright restores the copy's own orientation, and Orientation then appends a
            // half turn, so over is that orientation turned a further 180 degrees.
            var over = Upright(single[0]).Inverse().Orientation(Orientation.Rotate180).Orient;
            // Copies are ordered left to right as seen with the first plain copy upright.
            // left_slash_right expects the left copy turned over.
            Assert.Equal(leftTurned ? new[] { over, upright } : new[] { upright, over },
                turned.OrderBy(i => Upright(single[0]).Transform(Box(i)).LowerLeft.X.AsPT).Select(i => i.Transformation.Orient));
            // Turning a stack over leaves every copy's box where the plain layout put it.
            Assert.Equal(Sorted(single.Select(Box)), Sorted(turned.Select(Box)));
        }

        [Theory]
        [InlineData(true, CoverPlexity.OneSided, "1| 2|3 4|5")]
        [InlineData(true, CoverPlexity.TwoSided, "1|2 3|4 5|")]
        [InlineData(true, CoverPlexity.TwoSidedFaceDownInMedia, "|1 2|3 4|5")]
        [InlineData(true, CoverPlexity.TwoSidedRepetition, "1|2 3|4 5|")]
        [InlineData(true, CoverPlexity.Blank, "| 1|2 3|4 5|")]
        [InlineData(false, CoverPlexity.OneSided, "1|2 3|4 5|")]
        [InlineData(false, CoverPlexity.TwoSided, "1|2 3| 4|5")]
        [InlineData(false, CoverPlexity.TwoSidedFaceDownInMedia, "1|2 3|4 |5")]
        [InlineData(false, CoverPlexity.Blank, "1|2 3|4 5| |")]
        public void CoverPagesLandOnTheCoverMediaOfTheFirstOrLastSheet(bool front, CoverPlexity plexity, string expected)
        {
            var cover = new Cover(plexity, new MediaDescription(A4, color: "Red"));

            // A front cover goes in the first JobSettings slot and a back cover in the second.
            var sheets = Run(Deliverset(), Pages(5), new JobSettings(front ? cover : null, front ? null : cover));

            // A one-sided front cover carries page 1 alone, a two-sided one takes pages 1 and 2,
            // face-down puts page 1 on the cover's back, and Blank adds an empty cover. A
            // two-sided back cover takes pages 4 and 5, which leaves the back of sheet two empty.
            Assert.Equal(expected, Layout(sheets));
            var coverSheet = front ? sheets.First() : sheets.Last();
            // The cover sheet takes its media from the front or back origin and is red, while
            // every other sheet stays white.
            Assert.Equal(front ? MediaOrigin.Front : MediaOrigin.Back, coverSheet.MediaSource.Origin);
            Assert.Equal(sheets.Select(s => s == coverSheet ? "Red" : "White"), sheets.Select(s => s.MediaDescription.Color));
        }

        [Fact]
        public void ABackCoverKeepsItsTwoPagesWhenTheFrontCoverIsMadeInTheSameCall()
        {
            var media = new MediaDescription(A4, color: "Red");
            // Both covers are given at once: one-sided at the front and two-sided at the back.
            var imposer = new CoverImposer(() => new CoverImposerParameters(
                new Cover(CoverPlexity.OneSided, media), MediaOrigin.Front, new Cover(CoverPlexity.TwoSided, media), MediaOrigin.Back));
            var input = new PlacementQueue(new Sink());
            var output = new PlacementQueue(new Sink());
            imposer.InputQueue = input;
            imposer.OutputQueue = output;
            foreach (var page in Pages(3))
            {
                input.Enqueue(Placement.Empty.With(page));
            }
            input.Finish(true);

            imposer.NewPlacementsAvailable();

            var placements = output.Dequeue(4).ToList();
            Assert.Equal(new[] { 1, 2, 3 }, placements.Select(p => p.PageSettings.PdlPageId));
            // Page 1 goes to the front cover, and pages 2 and 3, the two faces of the two-sided
            // back cover, are forced to the last leaf.
            Assert.Equal(new[] { false, true, true }, placements.Select(p => p.ForceToLastLeaf));
        }

        [Theory]
        [InlineData(100, 200, 0.5, 0.5, 1.0, false, 55, 48.5, 155, 248.5, 0)]
        [InlineData(100, 200, 0.0, 1.0, 1.0, false, 0, 97, 100, 297, 0)]
        [InlineData(100, 200, 0.5, 0.5, 0.5, false, 80, 98.5, 130, 198.5, 0)]
        [InlineData(100, 200, 0.5, 0.5, null, false, 30.75, 0, 179.25, 297, 0)]
        [InlineData(100, 200, 0.5, 0.5, 1.0, true, 55, 48.5, 155, 248.5, 180)]
        [InlineData(297, 210, 0.5, 0.5, 1.0, false, 0, 0, 210, 297, 90)]
        public void PagesAreAlignedZoomedAndTurnedOntoTheSheetBackToBack(double width, double height, double alignX, double alignY,
            double? zoom, bool rotate180, double left, double bottom, double right, double top, double turn)
        {
            // For 100 x 200 on 210 x 297 at zoom 1, centring gives left (210 - 100) / 2 = 55 and
            // bottom (297 - 200) / 2 = 48.5. Alignment 0, 1 gives left 0 and bottom 97, and zoom
            // 0.5 gives 50 x 100 at 80, 98.5. Automatic zoom scales by 297 / 200 = 1.485 to 148.5
            // x 297, which puts the left edge at 30.75.
            var content = Content(new Size(new Length(width), new Length(height))).WithAlignment(new Alignment(alignX, alignY));
            content = zoom.HasValue ? content.WithZoomFactor(zoom.Value) : content.WithAutomaticZoom();
            // Declaring 297 x 210 content as landscape lets it be turned a quarter to fill the
            // portrait sheet.
            var orientation = width > height ? ContentOrientation.Landscape : ContentOrientation.Portrait;
            var sheet = Assert.Single(Run(Deliverset(), new[] { 1, 2 }.Select(id => Page(id, content, Sheet().WithRotate180(rotate180), orientation))));

            var rendering = Flatten(sheet);

            var front = Assert.Single(Contents(rendering.Front));
            var back = Assert.Single(Contents(rendering.Back));
            Assert.Equal(Mm(left, bottom, right, top), Box(front));
            Assert.Equal(Box(front), Mirror(Box(back), sheet));
            // A landscape page may be turned a quarter either way; the back turns as a mirror image.
            Assert.Equal(turn, Angle(front) == 270 ? 90 : Angle(front));
            // The back angle mirrors the front one: 90 on the front gives (360 - 90) % 360 = 270
            // on the back, and 0 stays 0.
            Assert.Equal((360 - Angle(front)) % 360, Angle(back));
        }

        [Fact]
        public void ImageShiftsMoveEachFaceOnTheSheetAndTheEraseMarginClipsThePage()
        {
            // Long-edge feed makes the face 297 x 210.
            var settings = Sheet(feedEdge: MediaFeedEdge.LongEdgeFed)
                .WithFrontImageShift(new Translation(new Length(10), new Length(20)))
                .WithBackImageShift(new Translation(new Length(0), new Length(4)));
            var erase = Mm(10, 10, 200, 287);

            var rendering = Flatten(Assert.Single(Run(Deliverset(), new[] { Page(1, Content().WithMarginEraseBox(erase), settings), Page(2, Content(), settings) })));

            var front = Assert.Single(Contents(rendering.Front));
            // Through CtmToSheet the front page appears moved by (10, 20), so 0..297 becomes
            // 10..307 and 0..210 becomes 20..230. The back moves by (0, 4).
            Assert.Equal(Mm(10, 20, 307, 230), rendering.Front.Imposition.CtmToSheet.Transform(Box(front)));
            Assert.Equal(Mm(0, 4, 297, 214), rendering.Back.Imposition.CtmToSheet.Transform(Box(Assert.Single(Contents(rendering.Back)))));
            // The erase box is kept unchanged as the clip path of the front page.
            Assert.Equal(erase, front.ClipPath);
        }

        [Theory]
        [InlineData("duplex")]
        [InlineData("multipleUp")]
        [InlineData("booklet")]
        [InlineData("sameUp")]
        public void AnOpenDeliversetAsksForMorePagesAndOnceClosedYieldsEverySheet(string layout)
        {
            var deliverset = layout switch
            {
                "multipleUp" => Deliverset(multipleUp: new MultipleUp(4)),
                "booklet" => Deliverset(booklet: default(BookletLayout)),
                "sameUp" => Deliverset(sameUp: new SameUp(4)),
                _ => Deliverset()
            };
            var pages = Pages(11, Sheet(A3)).ToList();
            // The layout from a plain run is the reference that the step-by-step run must
            // reproduce.
            var expected = Layout(Run(deliverset, pages));
            var session = new SessionFactory(new Job()).CreateSheetSession();

            session.OpenDeliverset(true, deliverset, new JobSettings(null, null));
            session.AddPdlPage(pages[0]);
            // Asked after a single page of an open deliverset, the session answers
            // MorePdlPagesNeeded with no sheet.
            var answer = session.GetNextSheet();
            pages.Skip(1).ToList().ForEach(session.AddPdlPage);
            session.CloseDeliverset(true);

            Assert.Equal(SheetAvailability.MorePdlPagesNeeded, answer.SheetAvailability);
            Assert.Null(answer.Sheet);
            // The reference must contain page 11, so the last page is not dropped.
            Assert.Contains("11", expected);
            Assert.Equal(expected, Layout(Collect(session)));
            // After Collect has drained the session, another call still reports
            // NoMoreSheetsAvailable.
            Assert.Equal(SheetAvailability.NoMoreSheetsAvailable, session.GetNextSheet().SheetAvailability);
        }

        // The pages, read upright, fill the cells of a columns by rows grid in layout order.
        private static void AssertCells(SheetFace face, IEnumerable<int> ids, LayoutDirection direction, int columns, int rows)
        {
            var pages = Contents(face);
            Assert.Equal(ids, pages.Select(i => i.PdlPageId));
            var view = Upright(pages[0]);
            var sheet = view.Transform(face.Size.AsRectangle());
            var size = new Size(sheet.Size.Width / columns, sheet.Size.Height / rows);
            for (var k = 0; k < pages.Count; k++)
            {
                // XY fills rows first and YX fills columns first. For four-up XY, k = 1 gives
                // column 1, row 0, the top right cell.
                var (column, row) = direction == LayoutDirection.XY ? (k % columns, k / columns) : (k / rows, k % rows);
                // Rows count from the top, so the cell's lower edge sits rows - 1 - row cells
                // above the lower left corner.
                var corner = sheet.LowerLeft + new Point(size.Width * column, size.Height * (rows - 1 - row));
                var cell = new Rectangle(corner, corner + size.AsPoint());
                var box = view.Transform(Box(pages[k]));
                Assert.Equal(cell, view.Transform(Part(pages[k])));
                Assert.Equal(box, Rectangle.Intersect(box, cell));
                Assert.Equal(corner + size.AsPoint() / 2, box.LowerLeft + box.Size.AsPoint() / 2);
                // Each page must fill at least 95 percent of its cell along its tighter side.
                Assert.True(Math.Max(box.Size.Width / size.Width, box.Size.Height / size.Height) > 0.95);
            }
        }

        /// <summary>
        /// Each sheet is written as comma-separated ids for the front and back around a bar, and
        /// sheets are joined by spaces.
        /// </summary>
        private static string Layout(IEnumerable<Sheet> sheets) => string.Join(" ", sheets.Select(sheet =>
        {
            var rendering = Flatten(sheet);
            return string.Join(",", PageIds(rendering.Front)) + "|" + string.Join(",", PageIds(rendering.Back));
        }));

        private static List<RenderInstruction> Contents(SheetFace face) =>
            Instructions(face).Where(i => i.Type == ValueType.Content && i.Size.IsValid).ToList();

        private static string LeftToRight(SheetFace face) =>
            string.Join(",", Contents(face).OrderBy(i => Upright(Contents(face)[0]).Transform(Box(i)).LowerLeft.X.AsPT).Select(i => i.PdlPageId));

        // Turns face coordinates so that the given page reads upright.
        private static Transformation Upright(RenderInstruction page) =>
            new Transformation(Translation.Origin(), page.Transformation.Orient).Inverse();

        private static Rectangle Box(RenderInstruction page) => page.Transformation.Transform(page.Size.AsRectangle());

        // The area of the face the page is clipped to: its sheet part, cell or fold half.
        private static Rectangle Part(RenderInstruction page) => page.Transformation.Transform(page.ClipPath);

        // A box of a back face in the coordinates of the front.
        private static Rectangle Mirror(Rectangle box, Sheet sheet) =>
            new Transformation(new Translation(sheet.FeedEdgeSize.Width, Length.ZeroPT), Orientation.Flip180).Transform(box);

        /// <summary>
        /// Orient normalises angles into [0, 360), so quarter turns compare as 0, 90, 180 or 270.
        /// </summary>
        private static double Angle(RenderInstruction page) => page.Transformation.Orient.Angle;

        private static double Area(Rectangle r) => r.Size.Width.AsPT * r.Size.Height.AsPT;

        private static List<Rectangle> Sorted(IEnumerable<Rectangle> boxes) =>
            boxes.OrderBy(b => Math.Round(b.LowerLeft.X.AsPT, 2)).ThenBy(b => Math.Round(b.LowerLeft.Y.AsPT, 2)).ToList();

        /// <summary>
        /// Content with automatic zoom, so each page scales to fit the area it is placed in.
        /// </summary>
        private static Content Fit() => Content().WithAutomaticZoom();

        // Takes the place of the next imposer, so a test decides when the cover imposer runs.
        private class Sink : IPlacementConsumer
        {
            public IPlacementInputQueue InputQueue { get; set; }
            public void NewPlacementsAvailable() { }
            public void Start(bool firstSetOfJob) { }
            public void Finish(bool lastSetOfJob) { }
        }

        private static Rectangle Mm(double left, double bottom, double right, double top) =>
            new Rectangle(new Point(new Length(left), new Length(bottom)), new Point(new Length(right), new Length(top)));
    }
}
