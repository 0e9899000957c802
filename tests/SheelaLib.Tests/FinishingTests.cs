/*
 * Checks the finishing marks that flattening adds to a sheet: staples, punches, trim lines, folds,
 * colour and info bars, and page numbers. Each test builds deliverset or sheet settings with the
 * Job helpers, runs pages through a new session, flattens the resulting sheet and compares mark
 * boxes or origins written in millimetres. A box is the mark's Size rectangle mapped through its
 * Transformation, so it shows where the mark lands after turns and mirrors. The helpers pick
 * instructions by mark id or type and sort them as strings, so instruction order never matters.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Ixvera.Dorronex.Sheela.Lib;
using Ixvera.Dorronex.Sheela.Lib.IFaces;
using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.Lib.Values;
using Ixvera.Dorronex.Sheela.RenderValues;
using Xunit;
using static SheelaLib.Tests.Job;
using ValueType = Ixvera.Dorronex.Sheela.Lib.Extractor.ValueType;

namespace SheelaLib.Tests
{
    public class FinishingTests
    {
        /// <summary>
        /// Shared by the page number tests. The back mirrors the first factor, so 0.2 becomes 0.8.
        /// </summary>
        private static readonly Alignment NumberAlignment = new Alignment(0.2, 0.1);

        [Fact]
        public void StaplingPutsAStitchMarkAtTheTurnedCornerOfBothFaces()
        {
            var sheet = Assert.Single(Run(Deliverset(stapling: new Stapling(FinishingPosition.TopLeft, 1)), Pages(2)));

            // Portrait content on short-edge-fed A4 turns the finishing position a quarter: top left lands at bottom left.
            var rendering = Flatten(sheet);
            AssertBoxes(Marks(rendering.Front, "stitch_front"), "0 0 25 25");
            // The back box is the front one mirrored across the 210 mm width: 210 - 25 = 185 and
            // 210 - 0 = 210.
            AssertBoxes(Marks(rendering.Back, "stitch_front"), "185 0 210 25");
        }

        [Theory]
        [InlineData(FinishingPosition.TopLeft, 1, MediaFeedEdge.LongEdgeFed, "0 185 25 210")]
        [InlineData(FinishingPosition.LeftTwo, 2, MediaFeedEdge.ShortEdgeFed, "25 0 50 25", "160 0 185 25")]
        [InlineData(FinishingPosition.Middle, 2, MediaFeedEdge.ShortEdgeFed, "92.5 68.5 117.5 93.5", "92.5 203.5 117.5 228.5")]
        public void StaplePositionsPlaceTheirStitchMarks(FinishingPosition position, int amount, MediaFeedEdge feedEdge, params string[] boxes)
        {
            // With long-edge feeding the top left mark sits at the top of a face 210 mm high. The
            // middle pair is centred on x = 105 and placed symmetrically about y = 148.5, with
            // centres at 81 and 216 (297 - 216 = 81).
            var sheet = Assert.Single(Run(Deliverset(stapling: new Stapling(position, amount)), Pages(2, Sheet(feedEdge: feedEdge))));

            AssertBoxes(Marks(Flatten(sheet).Front, "stitch_front"), boxes);
        }

        [Theory]
        [InlineData(FinishingPosition.TopLeft, 2)]
        [InlineData(FinishingPosition.LeftTwo, 1)]
        [InlineData(FinishingPosition.Middle, 3)]
        public void StapleCountThatDoesNotFitThePositionThrows(FinishingPosition position, int amount)
        {
            // A count that does not match the position, such as two staples at top left or one at
            // left two, fails the whole run.
            Assert.Throws<InvalidOperationException>(() => Run(Deliverset(stapling: new Stapling(position, amount)), Pages(2)));
        }

        [Fact]
        public void PunchingPutsAPunchMarkSevenMillimetresInFromTheTurnedEdge()
        {
            var sheet = Assert.Single(Run(Deliverset(), Pages(2, Punched(FinishingPosition.MiddleLeft, PunchType.Two))));

            // The left edge turns to the bottom edge, as for staples.
            var rendering = Flatten(sheet);
            // At reads the mark's origin rather than its box: x = 105 is half the 210 mm width and
            // y = 7 is the distance in from the edge. Front and back agree because the mirror maps
            // x = 105 onto itself.
            Assert.Equal("105 7", At(Assert.Single(Marks(rendering.Front, "punch_two"))));
            Assert.Equal("105 7", At(Assert.Single(Marks(rendering.Back, "punch_two"))));
        }

        [Theory]
        [InlineData(FinishingPosition.MiddleTop, PunchType.Three, MediaFeedEdge.ShortEdgeFed, "punch_three", "7 148.5", 0)]
        [InlineData(FinishingPosition.MiddleRight, PunchType.Four, MediaFeedEdge.ShortEdgeFed, "punch_four", "105 290", 270)]
        [InlineData(FinishingPosition.MiddleBottom, PunchType.Two, MediaFeedEdge.ShortEdgeFed, "punch_two", "203 148.5", 0)]
        [InlineData(FinishingPosition.MiddleLeft, PunchType.Two, MediaFeedEdge.LongEdgeFed, "punch_two", "7 105", 0)]
        public void PunchPositionsTurnWithTheFinishingOrientation(FinishingPosition position, PunchType type, MediaFeedEdge feedEdge,
            string markId, string at, double angle)
        {
            // On short-edge feed, top lands at x = 7, bottom at x = 210 - 7 = 203, and right at y
            // = 297 - 7 = 290 with the mark turned 270 degrees. The middle of the long side is at
            // 148.5, and long-edge feed puts the middle of the left edge at half of 210.
            var sheet = Assert.Single(Run(Deliverset(), Pages(2, Punched(position, type).WithMediaFeedEdge(feedEdge))));

            var mark = Assert.Single(Marks(Flatten(sheet).Front, markId));
            Assert.Equal(at, At(mark));
            // Orientation equality tolerates tiny angle differences, so the turn read back from
            // the matrix compares cleanly with an exact angle.
            Assert.Equal(new Orientation(angle, false), mark.Transformation.Orient);
        }

        [Theory]
        [InlineData(FinishingPosition.TopLeft)]
        [InlineData(FinishingPosition.Middle)]
        public void CornerAndMiddlePunchesThrow(FinishingPosition position)
        {
            // A top left corner and the centre are both refused for punching with
            // InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => Run(Deliverset(), Pages(2, Punched(position, PunchType.Two))));
        }

        [Fact]
        public void PrePunchedMediaPutsItsPunchMarkOnEverySheet()
        {
            // Four duplex pages fill two sheets. The mark comes from the media's punch count, with
            // no punching setting given.
            var sheets = Run(Deliverset(), Pages(4, Sheet(media: new MediaDescription(A4, punchCount: 4))));

            Assert.Equal(2, sheets.Count);
            foreach (var rendering in sheets.Select(s => Flatten(s)))
            {
                Assert.Equal("7 148.5", At(Assert.Single(Marks(rendering.Front, "punch_fixed"))));
                // The back mark is 203 mm in because the back is mirrored: 210 - 7 = 203.
                Assert.Equal("203 148.5", At(Assert.Single(Marks(rendering.Back, "punch_fixed"))));
            }
        }

        [Fact]
        public void TrimmingByMarginWithoutMarksShrinksAndShiftsThePart()
        {
            // The first argument turns trim marks off, and the TrimSize holds margins rather than
            // a target size.
            var trimming = new Trimming(false, new TrimSize(false, new Length(10), new Length(10)));
            var rendering = Flatten(Assert.Single(Run(Deliverset(trimming: trimming), Pages(2))));

            // 210 x 297 less 10 mm on every side: 190 x 277 at (10, 10).
            var leaf = Assert.Single(rendering.LeafList);
            Assert.Equal("10 10 200 287", Box(leaf.Transformation.Transform(leaf.Size.AsRectangle())));
            Assert.Empty(Marks(rendering.Front, "trim"));
            // The previews are zero-width or zero-height boxes, that is, cut lines across the
            // whole face: x = 10 and x = 200 over 0..297, and y = 10 and y = 287 over 0..210.
            AssertBoxes(Marks(rendering.Front, "trim_preview"), "10 0 10 297", "200 0 200 297", "0 10 210 10", "0 287 210 287");
        }

        [Fact]
        public void TrimmingToATargetWithoutAHeightLeavesTheWidthOfALandscapePart()
        {
            var trimming = new Trimming(false, new TrimSize(true, new Length(190), null));
            var rendering = Flatten(Assert.Single(Run(Deliverset(trimming: trimming), Pages(2, Sheet(feedEdge: MediaFeedEdge.LongEdgeFed)))));

            // The trim width runs across the turned part: 297 x 210 keeps its 297 and loses 10 mm at top and bottom.
            var leaf = Assert.Single(rendering.LeafList);
            Assert.Equal("0 10 297 200", Box(leaf.Transformation.Transform(leaf.Size.AsRectangle())));
        }

        [Theory]
        [InlineData(false, 10, 20)]
        [InlineData(true, 190, 257)]
        public void TrimMarksAppearOnPrintedFacesOnly(bool toTarget, double width, double height)
        {
            // Both cases cut the same lines. The margins are 10 and 20 directly, and a 190 x 257
            // target centred on 210 x 297 leaves (210 - 190) / 2 = 10 and (297 - 257) / 2 = 20.
            var trimming = new Trimming(true, new TrimSize(toTarget, new Length(width), new Length(height)));
            var sheet = Assert.Single(Run(Deliverset(trimming: trimming), Pages(1, plexity: Plexity.SingleSided)));

            var rendering = Flatten(sheet);
            AssertBoxes(Marks(rendering.Front, "trim"), "10 20 10 277", "200 20 200 277", "10 20 200 20", "10 277 200 277");
            Assert.Equal(4, Marks(rendering.Front, "trim_preview").Count);
            Assert.True(rendering.Front.Imposition.HasPdlContent);
            // The single one-sided page leaves the back unprinted, so the back gets previews but
            // no trim marks and reports no PDL content.
            Assert.Empty(Marks(rendering.Back, "trim"));
            Assert.Equal(4, Marks(rendering.Back, "trim_preview").Count);
            Assert.False(rendering.Back.Imposition.HasPdlContent);
        }

        [Theory]
        [InlineData(false, MediaFeedEdge.ShortEdgeFed, "0 148.5 210 148.5")]
        [InlineData(true, MediaFeedEdge.LongEdgeFed, "148.5 0 148.5 210")]
        public void SheetFoldingPutsMountainMarksOnTheFrontAndValleyMarksOnTheBack(bool onSheet, MediaFeedEdge feedEdge, string line)
        {
            var folding = new Folding(FoldType.Book, default);
            var sheetSettings = Sheet(feedEdge: feedEdge);
            // onSheet moves the same book fold from the deliverset to the sheet settings, and the
            // marks must come out the same either way.
            var deliverset = onSheet ? Deliverset() : Deliverset(multiFolding: folding);
            var sheet = Assert.Single(Run(deliverset, Pages(2, onSheet ? sheetSettings.WithFolding(folding) : sheetSettings)));

            // A fold mark is a line along its own y axis, as long as its height.
            var rendering = Flatten(sheet);
            // Short-edge feed folds across at y = 148.5, half of 297. Long-edge feed folds at x =
            // 148.5 on a face 210 mm high.
            Assert.Equal(line, Line(Assert.Single(Marks(rendering.Front, "fold_mountain"))));
            Assert.Empty(Marks(rendering.Front, "fold_valley"));
            Assert.Equal(line, Line(Assert.Single(Marks(rendering.Back, "fold_valley"))));
            Assert.Empty(Marks(rendering.Back, "fold_mountain"));
        }

        [Fact]
        public void ColourAndInfoBarsLandOnTheirTurnedEdges()
        {
            var sheet = Assert.Single(Run(Bars(), Pages(2)));

            // Bottom turns to the right edge and top to the left edge; each bar sits 5 mm in from its edge and its end.
            var rendering = Flatten(sheet);
            // The colour bar, 100 long after the turn, runs y 5..105 along its edge and x 200..205
            // inside the 210 mm edge. The info bar ends 5 mm below 297, at 292, so it starts at
            // 192.
            AssertBoxes(Instructions(rendering.Front).Where(i => i.Type == ValueType.ColorBarPart), "200 5 205 105");
            AssertBoxes(Instructions(rendering.Front).Where(i => i.Type == ValueType.InfoBarPart), "5 192 10 292");
            // The back carries the info bar alone, with no colour bar.
            Assert.Equal("InfoBarPart", BarTypes(rendering.Back));
        }

        [Theory]
        [InlineData(Plexity.SingleSided, RequiredLeafSide.Unknown, MediaTab.None, "ColorBarPart InfoBarPart", "")]
        [InlineData(Plexity.DoubleSided, RequiredLeafSide.Back, MediaTab.None, "", "ColorBarPart InfoBarPart")]
        [InlineData(Plexity.DoubleSided, RequiredLeafSide.Unknown, MediaTab.Tab, "", "")]
        public void BarsGoOnlyOnTheFacesTheirPoliciesAllow(Plexity plexity, RequiredLeafSide side, MediaTab tab, string front, string back)
        {
            // A one-sided page takes both bars on its front. A page required on the back side
            // takes them on the back. Tab media takes none on either face.
            var page = Page(1, Content(plexity: plexity).WithPlexity(plexity, side), Sheet(media: new MediaDescription(A4, tab: tab)));
            var sheet = Assert.Single(Run(Bars(), new[] { page }));

            var rendering = Flatten(sheet);
            Assert.Equal(front, BarTypes(rendering.Front));
            Assert.Equal(back, BarTypes(rendering.Back));
        }

        [Fact]
        public void PageNumbersCountPrintedFacesAndMirrorTheBackAlignment()
        {
            var backOnly = Content().WithPlexity(Plexity.DoubleSided, RequiredLeafSide.Back);
            var pages = new[] { Page(1, Content()), Page(2, Content()), Page(3, backOnly) };
            // Page 3 must start on a back side, so the second sheet has an empty front.
            var sheets = Run(Deliverset(pageNumber: new PageNumberParameters(5, NumberAlignment)), pages);

            var renderings = sheets.Select(s => Flatten(s)).ToList();
            Assert.Equal(2, renderings.Count);
            Assert.Equal("5@0.2/0.1", Numbers(renderings[0].Front));
            Assert.Equal("6@0.8/0.1", Numbers(renderings[0].Back));
            // The empty front gets no number and does not use one up, so page 3 is numbered 7,
            // right after 6.
            Assert.Equal("", Numbers(renderings[1].Front));
            Assert.Equal("7@0.8/0.1", Numbers(renderings[1].Back));
            // The number instruction is sized to the whole face, 0 0 210 297, not to the digits.
            var number = Assert.Single(Instructions(renderings[0].Front), i => i.Type == ValueType.PageNumber);
            Assert.Equal("0 0 210 297", Box(number.Transformation.Transform(number.Size.AsRectangle())));
        }

        [Fact]
        public void FirstPageNumberedDeliversetWithoutStartingNumberThrows()
        {
            // With a null starting number the first deliverset has nothing to continue from, so
            // the run throws NotSupportedException.
            Assert.Throws<NotSupportedException>(() => Run(Deliverset(pageNumber: new PageNumberParameters(null, NumberAlignment)), Pages(2)));
        }

        [Theory]
        [InlineData(null, "7@0.2/0.1")]
        [InlineData(1, "1@0.2/0.1")]
        public void LaterDeliversetsKeepCountingUnlessGivenAStartingNumber(int? start, string numbers)
        {
            var session = new SessionFactory(new Job()).CreateSheetSession();
            var job = new JobSettings(null, null);
            // The first deliverset numbers its two faces 5 and 6 on one sheet, and that sheet is
            // collected before the second deliverset opens.
            session.OpenDeliverset(true, Deliverset(pageNumber: new PageNumberParameters(5, NumberAlignment)), job);
            AddPages(session, Pages(2));
            session.CloseDeliverset(false);
            Assert.Single(Collect(session));
            // A null start carries the count on at 7, while a given start restarts it, here at 1.
            session.OpenDeliverset(false, Deliverset(pageNumber: new PageNumberParameters(start, NumberAlignment)), job);
            AddPages(session, Pages(2));
            session.CloseDeliverset(true);

            Assert.Equal(numbers, Numbers(Flatten(Assert.Single(Collect(session))).Front));
        }

        private static void AddPages(ISheetSession session, IEnumerable<PdlPageSettings> pages)
        {
            foreach (var page in pages)
            {
                session.AddPdlPage(page);
            }
        }

        private static SheetSettings Punched(FinishingPosition position, PunchType type) =>
            Sheet().WithPunching(new Punching(position, type));

        private static DeliversetSettings Bars() => Deliverset(
            colorBar: new BarParameters("colour", new Size(new Length(100), new Length(5)), SheetEdge.Bottom, HorizontalAlignment.Left, BarType.ColorBar),
            infoBar: new BarParameters("info", new Size(new Length(100), new Length(5)), SheetEdge.Top, HorizontalAlignment.Right, BarType.InfoBar));

        private static List<RenderInstruction> Marks(SheetFace face, string markId) =>
            Job.Marks(face).Where(m => m.MarkType?.MarkId == markId).ToList();

        private static string BarTypes(SheetFace face) => string.Join(" ", Instructions(face)
            .Where(i => i.Type == ValueType.ColorBarPart || i.Type == ValueType.InfoBarPart).Select(i => i.Type));

        private static string Numbers(SheetFace face) => string.Join(" ", Instructions(face)
            .Where(i => i.Type == ValueType.PageNumber).Select(i => i.PageNumber.Value)
            .Select(n => $"{n.PageNumber}@{Round(n.Alignment.ToFactors()[0])}/{Round(n.Alignment.ToFactors()[1])}"));

        private static void AssertBoxes(IEnumerable<RenderInstruction> instructions, params string[] boxes) =>
            Assert.Equal(boxes.OrderBy(b => b, StringComparer.Ordinal),
                instructions.Select(i => Box(i.Transformation.Transform(i.Size.AsRectangle()))).OrderBy(b => b, StringComparer.Ordinal));

        private static string Line(RenderInstruction mark) =>
            Box(mark.Transformation.Transform(new Size(Length.ZeroPT, mark.Size.Height).AsRectangle()));

        private static string At(RenderInstruction instruction) =>
            $"{Mm(instruction.Transformation.Trans.X.AsPT)} {Mm(instruction.Transformation.Trans.Y.AsPT)}";

        private static string Box(Rectangle r) =>
            $"{Mm(r.LowerLeft.X.AsPT)} {Mm(r.LowerLeft.Y.AsPT)} {Mm(r.UpperRight.X.AsPT)} {Mm(r.UpperRight.Y.AsPT)}";

        /// <summary>
        /// 72 points are 25.4 mm, so 72 pt prints as 25.4.
        /// </summary>
        private static string Mm(double points) => Round(points * 25.4 / 72);

        /// <summary>
        /// Rounded to hundredths and written without a negative zero.
        /// </summary>
        private static string Round(double value) => (Math.Round(value, 2) + 0.0).ToString("0.##", CultureInfo.InvariantCulture);
    }
}
