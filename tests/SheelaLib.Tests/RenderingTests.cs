/*
 * Drives small jobs through Run and Flatten and checks the rendered sheet faces, the spreads built
 * from flattened sheets, and where the library's traces go. Faces are checked for size, colour,
 * outline, clip and the transformations that place pages and marks. Transformations are compared
 * by where they send three points, not by equality. Spreads follows the caller's loop over
 * SheetToSpreadConvertor: Add and Get alternate, and Finish releases the last spread. The two
 * logging tests change the process-wide logger and trace listeners, then put them back in finally
 * blocks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Ixvera.Dorronex.Sheela.Lib;
using Ixvera.Dorronex.Sheela.Lib.Extractor;
using Ixvera.Dorronex.Sheela.Lib.IFaces;
using Ixvera.Dorronex.Sheela.Lib.Logging;
using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.Lib.Values;
using Ixvera.Dorronex.Sheela.RenderValues;
using Xunit;
using static SheelaLib.Tests.Job;
using ValueType = Ixvera.Dorronex.Sheela.Lib.Extractor.ValueType;

namespace SheelaLib.Tests
{
    /// <summary>
    /// The logger is process-wide, so these tests run alone.
    /// </summary>
    [CollectionDefinition(nameof(RenderingTests), DisableParallelization = true)]
    public class RenderingCollection
    {
    }

    [Collection(nameof(RenderingTests))]
    public class RenderingTests
    {
        /// <summary>
        /// Points per millimetre: 72 pt per inch over 25.4 mm per inch, about 2.8346, so 210 mm ×
        /// Pt gives the 595.276 of the outlines below.
        /// </summary>
        private const double Pt = 72 / 25.4;
        /// <summary>
        /// Outlines are paths in points with y up: 595.276 × 841.890 is portrait A4 (210 × 297 mm),
        /// and the turned outline swaps width and height.
        /// </summary>
        private const string A4Outline = "M0,0 H595.276 V841.890 H0 z";
        private const string TurnedA4Outline = "M0,0 H841.890 V595.276 H0 z";
        // A 223 mm tab sheet: a 210 mm body and the first tab of the bank, on the top fifth of the right edge.
        private const string FirstTabOutline = "M0,0 H595.276 V673.512 H632.126 V841.890 H595.276 V841.890 H0 z";
        /// <summary>
        /// 223 mm is 13 mm wider than A4, so in FirstTabOutline the tab spans 595.276 to 632.126 pt
        /// across and 673.512 (four fifths of 841.890) to 841.890 pt up.
        /// </summary>
        private static readonly MediaDescription TabMedia =
            new MediaDescription(new Size(new Length(223), new Length(297)), tab: MediaTab.Tab);

        [Fact]
        public void FlattenGivesEachFaceItsSheetContentAndMarks()
        {
            // The face colour is later checked against the RGB value, not the colour name.
            var media = new MediaDescription(A4, color: "Yellow", rgbColor: "#FFFF00");
            // One staple at the top left gives each face exactly one mark.
            var stapled = Deliverset(stapling: new Stapling(FinishingPosition.TopLeft, 1));
            // Long-edge feeding turns the sheet, so its faces come out 297 × 210 mm.
            var sheet = Assert.Single(Run(stapled, Pages(2, Sheet(feedEdge: MediaFeedEdge.LongEdgeFed, media: media))));

            var rendering = Flatten(sheet);

            foreach (var face in new[] { rendering.Front, rendering.Back })
            {
                Assert.Equal(A4.Swapped(), face.Size);
                Assert.Equal("#FFFF00", face.Color);
                Assert.Equal(TurnedA4Outline, face.SheetShape);
                Assert.True(face.Imposition.HasPdlContent);
                var content = PageOn(face);
                // The first named step takes sheet coordinates into imposition coordinates, and
                // combining every step in list order must give the stored Transformation.
                Assert.Equal("sheet_to_imposition_coord", content.TransformationInSteps.First().Item1);
                AssertSame(Transformation.CombineSteps(content.TransformationInSteps), content.Transformation);
                // Carried through its transformation, the content clip covers exactly the 297 ×
                // 210 mm face.
                Assert.Equal(A4.Swapped().AsRectangle(), content.Transformation.Transform(content.ClipPath));
            }
            Assert.Equal(new[] { 1 }, PageIds(rendering.Front));
            Assert.Equal(new[] { 2 }, PageIds(rendering.Back));
            // Page 1 fills the leaf the sheet was turned into; page 2 is that leaf seen turned over
            // its left edge. The back face, its marks and its staple are the sheet seen from behind.
            var leaf = Assert.Single(rendering.LeafList).Transformation;
            AssertSame(leaf, PageOn(rendering.Front).Transformation);
            // CtmToSheet maps back-face coordinates onto the sheet; Mirror(297 mm) reverses x
            // across the turned sheet's width, as when the sheet is turned over.
            var back = rendering.Back.Imposition.CtmToSheet;
            AssertSame(Mirror(297 * Pt), back);
            // Placing page 2 on the back and then mirroring to the sheet equals placing the leaf
            // after a mirror across the 210 mm page width, which is the leaf turned over its left
            // edge.
            AssertSame(leaf * Mirror(210 * Pt), back * PageOn(rendering.Back).Transformation);
            AssertSame(Mirror(297 * Pt), rendering.Back.SheetMarks.CtmToSheet);
            var staple = Assert.Single(Marks(rendering.Front)).Transformation;
            // The back's single staple is the front's staple seen through the same sheet mirror.
            AssertSame(Mirror(297 * Pt) * staple, Assert.Single(Marks(rendering.Back)).Transformation);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TheBackOfTabMediaIsClippedAwayUnlessDuplexOnTabMediaIsAllowed(bool duplexOnTabs)
        {
            // Only the duplex-on-tabs flag changes between the two cases.
            var sheet = Assert.Single(Run(Deliverset(), Pages(2, Sheet(media: TabMedia))));

            var rendering = Flatten(sheet, duplexOnTabs);

            Assert.Equal(FirstTabOutline, rendering.Front.SheetShape);
            Assert.True(Shows(rendering.Front.Imposition.ClipPath));
            // Page 2 is assigned to the back in both cases, so only its clip decides whether it
            // shows.
            Assert.Equal(new[] { 2 }, PageIds(rendering.Back));
            Assert.Equal(duplexOnTabs, Shows(rendering.Back.Imposition.ClipPath));
        }

        [Fact]
        public void InsertMediaCarryNoContent()
        {
            var pages = Pages(3).ToList();
            // Page 2 is given insert media, so the second sheet produced is the insert.
            pages[1] = Page(2, null, Sheet(media: new MediaDescription(A4, insert: true)));
            var sheets = Run(Deliverset(), pages);

            var insert = Flatten(sheets[1]);

            Assert.True(sheets[1].MediaDescription.Insert);
            // The insert's front is clipped to nothing and holds no pages, so nothing prints on
            // it.
            Assert.False(Shows(insert.Front.Imposition.ClipPath));
            Assert.False(insert.Front.Imposition.HasPdlContent);
            Assert.Empty(PageIds(insert.Front));
            Assert.Empty(PageIds(insert.Back));
        }

        [Fact]
        public void AFaceWithoutPagesHasNoPdlContent()
        {
            // Three stapled pages make two sheets, and the second holds only page 3 on its front.
            var sheets = Run(Deliverset(stapling: new Stapling(FinishingPosition.TopLeft, 1)), Pages(3));

            var last = Flatten(sheets[1]);

            Assert.Equal(new[] { 3 }, PageIds(last.Front));
            Assert.True(last.Front.Imposition.HasPdlContent);
            Assert.Empty(PageIds(last.Back));
            // The empty back still carries one mark, so a mark alone does not give a face PDL
            // content.
            Assert.Single(Marks(last.Back));
            Assert.False(last.Back.Imposition.HasPdlContent);
        }

        [Fact]
        public void ATransitionsOwnContentIsPrintedOnItsOwnFaceWhateverItsChildrenTurnTo()
        {
            // The child's only transition turns to the back, while its parent applies on the front
            // and carries an A4 Validity attribute.
            var child = new ObjectHistory();
            child.Transitions.Add(new Transition { ApplyOnFace = Face.Back });
            var transition = new Transition { ApplyOnFace = Face.Front };
            transition.Children.Add(child);
            transition.Parameters.Add(new Ixvera.Dorronex.Sheela.Lib.Extractor.Attribute { Type = ValueType.Validity, Size = A4 });
            var history = new ObjectHistory();
            history.Transitions.Add(transition);

            // Start reports the face where the outer transition's own content prints, not the face
            // its child turns to.
            Assert.Equal(Face.Front, PrintedFacesQuery.Create().Start(history));
        }

        [Fact]
        public void LeavesArePairedIntoSpreadsOfTheSheetsTheyCameFrom()
        {
            // Three pages make two sheets: pages 1 and 2 on sheet 1, and page 3 on the front of
            // sheet 2.
            var sheets = Run(Deliverset(), Pages(3));

            var spreads = Spreads(sheets);

            // A spread is the back of one leaf and the front of the next; the last one waits for
            // Finish.
            Assert.Equal(new[] { "- | 1:1", "1:2 | 2:3", "finish", "2: | -" }, spreads.Select(Describe));
            // The first spread has no left leaf face. The empty back of sheet 2 shows as "2:" and
            // comes only after Finish.
            Assert.All(spreads.Where(s => s != null), s => Assert.Equal(SpreadPositioning.LeftToLeft, s.Spread.Positioning));
            Assert.Equal(A4Outline, spreads[1].Spread.First.LeafShape);
        }

        [Theory]
        [InlineData(LeafEdge.Left, BindingEdge.Right, SpreadPositioning.RightToRight)]
        [InlineData(LeafEdge.Top, BindingEdge.TOP, SpreadPositioning.TopToTop)]
        [InlineData(LeafEdge.Bottom, BindingEdge.BOTTOM, SpreadPositioning.BottomToBottom)]
        public void SpreadsArePositionedByTheLeafAndBindingEdge(LeafEdge leafEdge, BindingEdge bindingEdge, SpreadPositioning expected)
        {
            // Both spreads of the one sheet share a positioning, named after the binding edge in
            // each case.
            var pages = Pages(2).Select(p => p.With(p.Content.WithLeafEdge(leafEdge).WithBindingEdge(bindingEdge)));

            // Two pages give one sheet and two spreads, one before Finish and one after it; the
            // Finish marker is dropped.
            var spreads = Spreads(Run(Deliverset(), pages)).Where(s => s != null).ToList();

            Assert.Equal(2, spreads.Count);
            Assert.All(spreads, s => Assert.Equal(expected, s.Spread.Positioning));
        }

        [Fact]
        public void ALeafTakesTheSheetOutlineOnlyWhenItHasTheSheetsSize()
        {
            // A tab sheet's leaf is the whole 223 × 297 mm sheet, so the leaf keeps the tab
            // outline.
            var tab = Run(Deliverset(), Pages(2, Sheet(media: TabMedia)));
            // This sheet is turned to 297 × 210 mm while its leaves stay 210 × 297 mm, so the face
            // takes the turned outline and the leaf the plain A4 one.
            var turned = Run(Deliverset(), Pages(2, Sheet(feedEdge: MediaFeedEdge.LongEdgeFed)));

            Assert.Equal(FirstTabOutline, Spreads(tab)[0].Spread.Second.LeafShape);
            Assert.Equal(TurnedA4Outline, Flatten(turned[0]).Front.SheetShape);
            Assert.Equal(A4Outline, Spreads(turned)[0].Spread.Second.LeafShape);
        }

        [Fact]
        public void ACallersLoggerReceivesTheLibrarysTraces()
        {
            // Library classes that keep the logger take the default one first.
            Flatten(Assert.Single(Run(Deliverset(), Pages(2))));
            // The logger's private static field is reached by reflection so it can be cleared and
            // later restored.
            var field = typeof(Logger).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static);
            var previous = Logger.Instance;
            var caller = new CallerLogger();
            // As in a process where the caller sets its logger before the first trace.
            field.SetValue(null, null);
            try
            {
                // SetLogger is accepted only because the field was just cleared; the next test
                // shows it throws once a logger is in place.
                Logger.SetLogger(caller);
                Run(Deliverset(), Pages(2));
            }
            finally
            {
                // Restoring the earlier logger leaves later tests in this collection with the
                // logger they would otherwise have had.
                field.SetValue(null, previous);
            }

            // CallerLogger lines read "level file:line member: info", so these match level 2
            // traces from ToPick in the extractor and GetNextSheet in the simulator.
            Assert.Contains(caller.Lines, l => l.StartsWith("2 Extractor.cs:") && l.Contains(" ToPick: "));
            Assert.Contains(caller.Lines, l => l.StartsWith("2 Simulator.cs:") && l.Contains(" GetNextSheet: "));
        }

        [Fact]
        public void WithoutACallersLoggerTracesGoThroughSystemDiagnosticsTraceAndNoLoggerCanBeSetAfterwards()
        {
            // The listener is removed in finally so it collects lines from this one job only.
            var listener = new LineListener();
            Trace.Listeners.Add(listener);
            try
            {
                Flatten(Assert.Single(Run(Deliverset(), Pages(2))));
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }

            // Lines through Trace carry the module name before the level, file, line and member;
            // the flattener traces at level 3.
            Assert.Contains(listener.Lines, l => l.StartsWith($"{Defines.ModuleName} 2 Extractor.cs:") && l.Contains(" ToPick: "));
            Assert.Contains(listener.Lines, l => l.StartsWith($"{Defines.ModuleName} 3 Flattener.cs:") && l.EndsWith(" Flatten: Flatten 1"));
            // Once tracing has run on the default logger, SetLogger throws
            // InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => Logger.SetLogger(new CallerLogger()));
        }

        /// <summary>
        /// The caller's loop: Start, Add each flattened sheet and Get until null, Finish, Get again.
        /// A null entry marks Finish.
        /// </summary>
        private static List<SpreadRenderingWithAssociatedSheets> Spreads(List<Sheet> sheets)
        {
            // Each Add takes a flattened sheet together with the sheet it came from, so each
            // spread can report both sheets.
            var convertor = new SheetToSpreadConvertor();
            var spreads = new List<SpreadRenderingWithAssociatedSheets>();
            convertor.Start();
            foreach (var sheet in sheets)
            {
                convertor.Add(Flatten(sheet), sheet);
                Drain(convertor, spreads);
            }
            convertor.Finish();
            // The null goes in between Finish and the last drain, so the list shows which spreads
            // only Finish released.
            spreads.Add(null);
            Drain(convertor, spreads);
            return spreads;
        }

        private static void Drain(SheetToSpreadConvertor convertor, List<SpreadRenderingWithAssociatedSheets> spreads)
        {
            // Get returns null once no spread is ready, which ends this drain; more can follow the
            // next Add or Finish.
            for (var spread = convertor.Get(); spread != null; spread = convertor.Get())
            {
                spreads.Add(spread);
            }
        }

        /// <summary>
        /// "sheet:pages | sheet:pages" for the two leaf faces, "-" for a missing one.
        /// </summary>
        private static string Describe(SpreadRenderingWithAssociatedSheets spread) => spread == null ? "finish" :
            Describe(spread.FirstSheet, spread.Spread.First) + " | " + Describe(spread.SecondSheet, spread.Spread.Second);

        /// <summary>
        /// A face with no pages gives "sheet:" with nothing after the colon.
        /// </summary>
        private static string Describe(Sheet sheet, LeafFace leaf) =>
            leaf.SheetFace == null ? "-" : $"{sheet.Id}:{string.Join(",", PageIds(leaf.SheetFace))}";

        /// <summary>
        /// Fails unless the face has exactly one content instruction, and returns that instruction.
        /// </summary>
        private static RenderInstruction PageOn(SheetFace face) => Assert.Single(Instructions(face), i => i.Type == ValueType.Content);

        /// <summary>
        /// A zero width or height means the clip hides everything; Intersect of disjoint rectangles
        /// gives such a zero size.
        /// </summary>
        private static bool Shows(Rectangle clip) => clip.Size.Width.AsPT > 0 && clip.Size.Height.AsPT > 0;

        /// <summary>
        /// Flip180 reverses x only (ValuesTests maps (1, 2) to (-1, 2) with it), and the shift by
        /// width moves the result back onto 0 to width, so x becomes width − x.
        /// </summary>
        private static Transformation Mirror(double width) =>
            new Transformation(new Translation(new Length(width, LengthUnit.PT), Length.ZeroPT), Orientation.Flip180);

        /// <summary>
        /// Affine maps that agree on the origin and on the points 1 mm along x and along y agree
        /// everywhere, so this checks translation, turn, flip and scale together.
        /// </summary>
        private static void AssertSame(Transformation expected, Transformation actual)
        {
            foreach (var p in new[] { new Point(Length.ZeroPT, Length.ZeroPT), new Point(new Length(1), Length.ZeroPT), new Point(Length.ZeroPT, new Length(1)) })
            {
                var point = new Rectangle(p, p);
                Assert.Equal(expected.Transform(point), actual.Transform(point));
            }
        }

        /// <summary>
        /// Keeping only the file name of the source path makes the lines independent of where the
        /// library was built.
        /// </summary>
        private class CallerLogger : ILogger
        {
            public List<string> Lines { get; } = new List<string>();

            public void Trace1(string info, string memberName = "", string sourceFilePath = "", int sourceLineNumber = 0) =>
                Write(1, info, memberName, sourceFilePath, sourceLineNumber);

            public void Trace2(string info, string memberName = "", string sourceFilePath = "", int sourceLineNumber = 0) =>
                Write(2, info, memberName, sourceFilePath, sourceLineNumber);

            public void Trace3(string info, string memberName = "", string sourceFilePath = "", int sourceLineNumber = 0) =>
                Write(3, info, memberName, sourceFilePath, sourceLineNumber);

            private void Write(int level, string info, string memberName, string sourceFilePath, int sourceLineNumber) =>
                Lines.Add($"{level} {Path.GetFileName(sourceFilePath)}:{sourceLineNumber} {memberName}: {info}");
        }

        private class LineListener : TraceListener
        {
            public List<string> Lines { get; } = new List<string>();

            /// <summary>
            /// Partial writes are dropped, so each kept entry is one complete WriteLine.
            /// </summary>
            public override void Write(string message)
            {
            }

            public override void WriteLine(string message) => Lines.Add(message);
        }
    }
}
