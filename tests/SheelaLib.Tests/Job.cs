/*
 * Test helpers that stand in for the system configuration and build every input with A4 portrait
 * defaults. Deliverset, Sheet, Content, Page and Pages produce settings. Run adds all pages to a
 * new session and closes the deliverset, then Collect drains the sheets. Flatten and the
 * instruction filters turn a sheet into render instructions that tests can inspect.
 */
using System.Collections.Generic;
using System.Linq;
using Ixvera.Dorronex.Sheela;
using Ixvera.Dorronex.Sheela.Lib;
using Ixvera.Dorronex.Sheela.Lib.IFaces;
using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.Lib.Values;
using Ixvera.Dorronex.Sheela.RenderValues;
using ValueType = Ixvera.Dorronex.Sheela.Lib.Extractor.ValueType;

namespace SheelaLib.Tests
{
    /// <summary>
    /// Plays the print server: builds pages, runs them through a session and flattens the sheets.
    /// </summary>
    internal class Job : ISystemConfiguration
    {
        public static readonly Size A4 = new Size(new Length(210), new Length(297));
        public static readonly Size A3 = new Size(new Length(297), new Length(420));

        /// <summary>
        /// Set only through Flatten. The Job handed to sessions leaves it false.
        /// </summary>
        public bool CanPrintDuplexOnTabMedia { get; set; }

        /// <summary>
        /// Every layout option defaults to null, and the eighth constructor argument is always
        /// false here.
        /// </summary>
        public static DeliversetSettings Deliverset(BookletLayout? booklet = null, MultipleUp? multipleUp = null,
            SameUp? sameUp = null, Stapling? stapling = null, Trimming? trimming = null, BarParameters? colorBar = null,
            BarParameters? infoBar = null, Folding? multiFolding = null, PageNumberParameters? pageNumber = null) =>
            new DeliversetSettings(booklet, multipleUp, sameUp, stapling, trimming, colorBar, infoBar, false, multiFolding, pageNumber);

        /// <summary>
        /// A given media description wins over mediaSize. With neither, the media is A4, and every
        /// sheet takes its media source from PdlPage(1).
        /// </summary>
        public static SheetSettings Sheet(Size mediaSize = null, MediaFeedEdge feedEdge = MediaFeedEdge.ShortEdgeFed,
            MediaDescription media = null, ContentOrientation orientation = ContentOrientation.Portrait) =>
            new SheetSettings(feedEdge, media ?? new MediaDescription(mediaSize ?? A4), MediaSource.PdlPage(1), orientation, null);

        public static Content Content(Size size = null, Plexity plexity = Plexity.DoubleSided)
        {
            // The same full-size rectangle is passed for all four boxes below.
            var box = (size ?? A4).AsRectangle();
            return new Content(box, box, box, box, size ?? A4, BindingEdge.Left, LeafEdge.Left, plexity,
                RequiredLeafSide.Unknown, new Alignment(0.5, 0.5), new Zooming(null, false));
        }

        public static PdlPageSettings Page(int id, Content content = null, SheetSettings sheet = null,
            ContentOrientation orientation = ContentOrientation.Portrait, bool firstPageOfLeaf = false) =>
            new PdlPageSettings(id, content, sheet ?? Sheet(), orientation, firstPageOfLeaf: firstPageOfLeaf);

        public static IEnumerable<PdlPageSettings> Pages(int count, SheetSettings sheet = null, Plexity plexity = Plexity.DoubleSided) =>
            Enumerable.Range(1, count).Select(id => Page(id, Content(plexity: plexity), sheet));

        /// <summary>
        /// Opens a deliverset, adds the pages, closes it and collects every sheet, asking again on
        /// MorePdlPagesNeeded.
        /// </summary>
        public static List<Sheet> Run(DeliversetSettings deliverset, IEnumerable<PdlPageSettings> pages, JobSettings jobSettings = null)
        {
            // Each run builds its own session from a new Job.
            var session = new SessionFactory(new Job()).CreateSheetSession();
            session.OpenDeliverset(true, deliverset, jobSettings ?? new JobSettings(null, null));
            foreach (var page in pages)
            {
                session.AddPdlPage(page);
            }
            session.CloseDeliverset(true);
            return Collect(session);
        }

        public static List<Sheet> Collect(ISheetSession session)
        {
            var sheets = new List<Sheet>();
            // Other answers, such as MorePdlPagesNeeded, are skipped and the session is asked
            // again. The 1000 tries bound the loop, so a session that never finishes fails the
            // test instead of hanging.
            for (var tries = 0; tries < 1000; tries++)
            {
                var result = session.GetNextSheet();
                if (result.SheetAvailability == SheetAvailability.NoMoreSheetsAvailable)
                {
                    return sheets;
                }
                if (result.SheetAvailability == SheetAvailability.SheetAvailable)
                {
                    sheets.Add(result.Sheet);
                }
            }
            throw new System.InvalidOperationException("The session never ran out of sheets");
        }

        public static SheetRendering Flatten(Sheet sheet, bool canPrintDuplexOnTabMedia = false) =>
            Flattener.CreateInstance(new Job { CanPrintDuplexOnTabMedia = canPrintDuplexOnTabMedia }).Flatten(sheet);

        public static List<RenderInstruction> Instructions(SheetFace face) =>
            face.Imposition?.RenderInstructions?.ToList() ?? new List<RenderInstruction>();

        public static List<RenderInstruction> Marks(SheetFace face) =>
            Instructions(face).Where(i => i.Type == ValueType.Marker).ToList();

        /// <summary>
        /// The page ids whose content lands on the face, in render order.
        /// </summary>
        public static List<int> PageIds(SheetFace face) =>
            Instructions(face).Where(i => i.Type == ValueType.Content && i.Size.IsValid).Select(i => i.PdlPageId).ToList();
    }
}
