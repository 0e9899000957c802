/*
 * Immutable settings records for a page, a delivery set and a sheet, each changed only through
 * With methods that build a new instance with one value replaced. A PdlPageSettings holds a
 * SheetSettings, so to change a page's sheet options you build a new SheetSettings and pass it to
 * With(SheetSettings). DeliversetSettings mostly holds nullable value types, where an unset option
 * has no value, and defines value equality over a subset of them. SheetSettings copies itself
 * through a copy constructor and then sets one property in an object initializer, which its
 * private setters allow inside the class.
 */
using Ixvera.Dorronex.Sheela.Lib.Values;

namespace Ixvera.Dorronex.Sheela.Lib.Objects
{
    /// <summary>
    /// Settings for one page, keyed by PdlPageId; every property is get-only, so an instance never
    /// changes after construction.
    /// </summary>
    public class PdlPageSettings
    {
        public int PdlPageId { get; }

        public Content Content { get; }

        public SheetSettings SheetSettings { get; }

        public ContentOrientation ContentOrientation { get; }

        public Point FrontImageOffset { get; }

        public Point BackImageOffset { get; }

        public bool FirstPageOfLeaf { get; }

        /// <summary>
        /// Only the two offsets and firstPageOfLeaf are optional: a null offset becomes
        /// Point.Origin() and a null firstPageOfLeaf becomes false, so a caller who passes nothing
        /// gets the origin and false.
        /// </summary>
        public PdlPageSettings(
            int pdlPageId,
            Content content,
            SheetSettings sheetSettings,
            ContentOrientation contentOrientation,
            Point frontImageOffset = null,
            Point backImageOffset = null,
            bool? firstPageOfLeaf = null)
        {
            PdlPageId = pdlPageId;
            Content = content;
            SheetSettings = sheetSettings;
            ContentOrientation = contentOrientation;
            FrontImageOffset = frontImageOffset ?? Point.Origin();
            BackImageOffset = backImageOffset ?? Point.Origin();
            FirstPageOfLeaf = firstPageOfLeaf ?? false;
        }

        /// <summary>
        /// Each With overload passes every current value to the constructor except the one it
        /// replaces; the offsets have no With method of their own and are always carried over
        /// unchanged.
        /// </summary>
        public PdlPageSettings With(int pdlPageId) => new PdlPageSettings(pdlPageId, Content, SheetSettings, ContentOrientation, FrontImageOffset, BackImageOffset, FirstPageOfLeaf);

        public PdlPageSettings With(Content content) => new PdlPageSettings(PdlPageId, content, SheetSettings, ContentOrientation, FrontImageOffset, BackImageOffset, FirstPageOfLeaf);

        /// <summary>
        /// Replaces only this object's ContentOrientation; the separate ContentOrientation held
        /// inside SheetSettings keeps its old value.
        /// </summary>
        public PdlPageSettings With(ContentOrientation contentOrientation) => new PdlPageSettings(PdlPageId, Content, SheetSettings, contentOrientation, FrontImageOffset, BackImageOffset, FirstPageOfLeaf);

        public PdlPageSettings With(SheetSettings sheetSettings) => new PdlPageSettings(PdlPageId, Content, sheetSettings, ContentOrientation, FrontImageOffset, BackImageOffset, FirstPageOfLeaf);

        /// <summary>
        /// A bool argument selects this overload rather than With(int), so With(true) sets
        /// FirstPageOfLeaf and leaves PdlPageId as it was.
        /// </summary>
        public PdlPageSettings With(bool firstPageOfLeaf) => new PdlPageSettings(PdlPageId, Content, SheetSettings, ContentOrientation, FrontImageOffset, BackImageOffset, firstPageOfLeaf);

        public override string ToString() => $"PageSettings<{PdlPageId}, {SheetSettings.MediaDescription}, {SheetSettings.MediaSource}>";
    }

    /// <summary>
    /// Finishing and layout options for a delivery set; each nullable option is either present or
    /// absent, and only PerfectBound is a plain flag.
    /// </summary>
    public class DeliversetSettings
    {
        public BookletLayout? LayoutBooklet { get; }

        public MultipleUp? MultipleUp { get; }

        public SameUp? SameUp { get; }

        public Stapling? Stapling { get; }

        public Trimming? Trimming { get; }

        public BarParameters? ColorBar { get; }

        public BarParameters? InfoBar { get; }

        public PageNumberParameters? PageNumber { get; }

        public bool PerfectBound { get; }

        public Folding? MultiFolding { get; }

        /// <summary>
        /// The parameter order differs from the property order: perfectBound comes before
        /// multiFolding, and pageNumber is last, so positional calls must follow this list and not
        /// the property list.
        /// </summary>
        public DeliversetSettings(
            BookletLayout? layoutBooklet,
            MultipleUp? multipleUp,
            SameUp? sameUp,
            Stapling? stapling,
            Trimming? trimming,
            BarParameters? colorBar,
            BarParameters? infoBar,
            bool perfectBound,
            Folding? multiFolding, PageNumberParameters? pageNumber)
        {
            LayoutBooklet = layoutBooklet;
            MultipleUp = multipleUp;
            SameUp = sameUp;
            Stapling = stapling;
            Trimming = trimming;
            ColorBar = colorBar;
            InfoBar = infoBar;
            PerfectBound = perfectBound;
            MultiFolding = multiFolding;
            PageNumber = pageNumber;
        }

        public DeliversetSettings With(Stapling s) => new DeliversetSettings(LayoutBooklet, MultipleUp, SameUp, s, Trimming, ColorBar, InfoBar, PerfectBound, MultiFolding, PageNumber);

        public DeliversetSettings WithBooklet(BookletLayout? layoutBooklet) => new DeliversetSettings(layoutBooklet, MultipleUp, SameUp, Stapling, Trimming, ColorBar, InfoBar, PerfectBound, MultiFolding, PageNumber);

        /// <summary>
        /// Builds a Stapling from the position and amount and goes through With(Stapling), so it
        /// replaces any existing stapling rather than adding to it.
        /// </summary>
        public DeliversetSettings WithStapling(FinishingPosition p, int amount) => With(new Stapling(p, amount));

        internal DeliversetSettings WithMultiFolding(FoldType foldType, FoldPrintSide foldPrintSide) => new DeliversetSettings(LayoutBooklet, MultipleUp, SameUp, Stapling, Trimming, ColorBar, InfoBar, PerfectBound, new Folding(foldType, foldPrintSide), PageNumber);

        public DeliversetSettings WithPerfectBinding(bool p) => new DeliversetSettings(LayoutBooklet, MultipleUp, SameUp, Stapling, Trimming, ColorBar, InfoBar, p, MultiFolding, PageNumber);

        public DeliversetSettings With(MultipleUp m) => new DeliversetSettings(LayoutBooklet, m, SameUp, Stapling, Trimming, ColorBar, InfoBar, PerfectBound, MultiFolding, PageNumber);

        internal DeliversetSettings With(SameUp sameUp) => new DeliversetSettings(LayoutBooklet, MultipleUp, sameUp, Stapling, Trimming, ColorBar, InfoBar, PerfectBound, MultiFolding, PageNumber);

        /// <summary>
        /// Takes a nullable Trimming, so passing null clears trimming; WithColorBar, WithInfoBar,
        /// WithPageNumber and With(SameUp) take non-nullable values, so they can set their option
        /// but never clear it.
        /// </summary>
        internal DeliversetSettings With(Trimming? trimming) => new DeliversetSettings(LayoutBooklet, MultipleUp, SameUp, Stapling, trimming, ColorBar, InfoBar, PerfectBound, MultiFolding, PageNumber);

        internal DeliversetSettings WithColorBar(BarParameters colorBar) => new DeliversetSettings(LayoutBooklet, MultipleUp, SameUp, Stapling, Trimming, colorBar, InfoBar, PerfectBound, MultiFolding, PageNumber);

        internal DeliversetSettings WithInfoBar(BarParameters infoBar) => new DeliversetSettings(LayoutBooklet, MultipleUp, SameUp, Stapling, Trimming, ColorBar, infoBar, PerfectBound, MultiFolding, PageNumber);

        internal DeliversetSettings WithPageNumber(PageNumberParameters pageNumber) => new DeliversetSettings(LayoutBooklet, MultipleUp, SameUp, Stapling, Trimming, ColorBar, InfoBar, PerfectBound, MultiFolding, pageNumber);

        /// <summary>
        /// LayoutBooklet and PerfectBound are always printed, and each other option only when it
        /// has a value, prefixed with a comma; with only stapling set the result is
        /// DeliversetSetting(LayoutBooklet(), then the stapling text, then PerfectBound(False)).
        /// </summary>
        public override string ToString() => "DeliversetSetting(" +
            $"LayoutBooklet({LayoutBooklet})" +
            $"{(MultipleUp.HasValue ? $", {MultipleUp}" : "")}" +
            $"{(SameUp.HasValue ? $", {SameUp}" : "")}" +
            $"{(Stapling.HasValue ? $", {Stapling}" : "")}" +
            $"{(Trimming.HasValue ? $", {Trimming}" : "")}" +
            $"{(ColorBar.HasValue ? $", {ColorBar}" : "")}" +
            $"{(InfoBar.HasValue ? $", {InfoBar}" : "")}" +
            $", PerfectBound({PerfectBound})" +
            $"{(MultiFolding.HasValue ? $", {MultiFolding}" : "")}" +
            $"{(PageNumber.HasValue ? $", {PageNumber}" : "")}" + ")";

        /// <summary>
        /// Compares LayoutBooklet, MultipleUp, SameUp, Stapling, Trimming, PerfectBound and
        /// MultiFolding; ColorBar, InfoBar and PageNumber are not compared, so two settings that
        /// differ only in those are equal. Nullable Equals treats two absent values as equal and an
        /// absent and a present value as different.
        /// </summary>
        protected bool Equals(DeliversetSettings other) => LayoutBooklet == other.LayoutBooklet && MultipleUp.Equals(other.MultipleUp) && SameUp.Equals(other.SameUp) && Stapling.Equals(other.Stapling) && Trimming.Equals(other.Trimming) && PerfectBound == other.PerfectBound && MultiFolding.Equals(other.MultiFolding);

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((DeliversetSettings)obj);
        }

        /// <summary>
        /// Hashes the same seven fields that Equals compares, so equal settings get equal hashes;
        /// each step multiplies the running value by 397 and XORs in the next field's hash, and an
        /// absent nullable contributes 0.
        /// </summary>
        public override int GetHashCode() => ((((((((((LayoutBooklet.GetHashCode() * 397) ^ MultipleUp.GetHashCode()) * 397) ^ SameUp.GetHashCode()) * 397) ^ Stapling.GetHashCode()) * 397) ^ Trimming.GetHashCode()) * 397) ^ PerfectBound.GetHashCode()) * 397 ^ MultiFolding.GetHashCode();

        /// <summary>
        /// The static object.Equals returns true for two nulls or the same reference, false when
        /// only one side is null, and otherwise calls the Equals override, so these operators
        /// accept null on either side.
        /// </summary>
        public static bool operator ==(DeliversetSettings left, DeliversetSettings right) => Equals(left, right);

        public static bool operator !=(DeliversetSettings left, DeliversetSettings right) => !Equals(left, right);
    }

    /// <summary>
    /// Physical sheet options; the setters are private, so only the constructors and the object
    /// initializers in the With methods, which run on a fresh copy, ever assign them.
    /// </summary>
    public class SheetSettings
    {
        public MediaFeedEdge MediaFeedEdge { get; private set; }

        public MediaDescription MediaDescription { get; private set; }

        public MediaSource MediaSource { get; private set; }

        public ContentOrientation ContentOrientation { get; private set; }

        public Punching Punching { get; private set; }

        public Folding? Folding { get; private set; }

        public Translation FrontImageShift { get; private set; }

        public Translation BackImageShift { get; private set; }

        public bool Rotate180 { get; private set; }

        public BindingEdge BindingEdge { get; private set; }

        /// <summary>
        /// Folding and both image shifts are optional; a null shift becomes Translation.Origin().
        /// </summary>
        public SheetSettings(
            MediaFeedEdge mediaFeedEdge,
            MediaDescription mediaDescription,
            MediaSource mediaSource,
            ContentOrientation contentOrientation,
            Punching punching,
            Folding? folding = null,
            Translation frontImageShift = null,
            Translation backImageShift = null,
            bool rotate180 = false)
        {
            MediaFeedEdge = mediaFeedEdge;
            MediaDescription = mediaDescription;
            MediaSource = mediaSource;
            ContentOrientation = contentOrientation;
            Punching = punching;
            Folding = folding;
            FrontImageShift = frontImageShift ?? Translation.Origin();
            BackImageShift = backImageShift ?? Translation.Origin();
            Rotate180 = rotate180;
            // BindingEdge is not a constructor parameter and always starts as Left;
            // WithBindingEdge is the only way to change it.
            BindingEdge = BindingEdge.Left;
        }

        /// <summary>
        /// Copies every property, BindingEdge included, so the With methods keep the source's
        /// binding edge; the shift objects are shared by reference with the source, not duplicated.
        /// </summary>
        public SheetSettings(SheetSettings other)
        {
            MediaFeedEdge = other.MediaFeedEdge;
            MediaDescription = other.MediaDescription;
            MediaSource = other.MediaSource;
            ContentOrientation = other.ContentOrientation;
            Punching = other.Punching;
            Folding = other.Folding;
            FrontImageShift = other.FrontImageShift;
            BackImageShift = other.BackImageShift;
            Rotate180 = other.Rotate180;
            BindingEdge = other.BindingEdge;
        }

        public override string ToString() => $"SheetSettings<{MediaFeedEdge}, MediaDescription, {MediaSource}, {ContentOrientation}, {FrontImageShift}, {BackImageShift}, rot180 {Rotate180}>";

        /// <summary>
        /// Each With method copies this instance and sets one property in the initializer, so the
        /// original instance is left unchanged.
        /// </summary>
        public SheetSettings WithMediaFeedEdge(MediaFeedEdge mediaFeedEdge) => new SheetSettings(this)
        {
            MediaFeedEdge = mediaFeedEdge
        };

        public SheetSettings WithMediaDescription(MediaDescription mediaDescription) => new SheetSettings(this)
        {
            MediaDescription = mediaDescription
        };

        public SheetSettings WithMediaSource(MediaSource mediaSource) => new SheetSettings(this)
        {
            MediaSource = mediaSource
        };

        /// <summary>
        /// Sets MediaSource to the value MediaSource.PdlPage returns for the page id and copies
        /// every other property.
        /// </summary>
        public SheetSettings WithPageSource(int pageId) => new SheetSettings(this)
        {
            MediaSource = MediaSource.PdlPage(pageId)
        };

        public SheetSettings WithContentOrientation(ContentOrientation contentOrientation) => new SheetSettings(this)
        {
            ContentOrientation = contentOrientation
        };

        public SheetSettings WithPunching(Punching punching) => new SheetSettings(this)
        {
            Punching = punching
        };

        public SheetSettings WithFolding(Folding folding) => new SheetSettings(this)
        {
            Folding = folding
        };

        public SheetSettings WithBindingEdge(BindingEdge bindingEdge) => new SheetSettings(this)
        {
            BindingEdge = bindingEdge
        };

        public SheetSettings WithRotate180(bool rotate180) => new SheetSettings(this)
        {
            Rotate180 = rotate180
        };

        public SheetSettings WithFrontImageShift(Translation frontImageShift) => new SheetSettings(this)
        {
            FrontImageShift = frontImageShift
        };

        public SheetSettings WithBackImageShift(Translation backImageShift) => new SheetSettings(this)
        {
            BackImageShift = backImageShift
        };
    }
}
