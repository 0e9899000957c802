using System.Globalization;

namespace Ixvera.Dorronex.Sheela.Lib.Values
{
    /// <summary>
    /// The paper a sheet is printed on. The size of tab media includes its tab, which sticks out by
    /// TabExtent on the right of the portrait sheet; successive tab sheets take the positions of a
    /// bank of five, top to bottom.
    /// </summary>
    public class MediaDescription
    {
        private static readonly Length TabExtent = new Length(13);
        private const int TabsPerBank = 5;

        public Size Size { get; }
        public int PunchCount { get; }
        public MediaTab Tab { get; }
        public bool Insert { get; }
        public string Color { get; }
        public string RgbColor { get; }

        public MediaDescription(Size size, int punchCount = 0, MediaTab tab = MediaTab.None, bool insert = false,
            string color = "White", string rgbColor = "#FFFFFF")
        {
            Size = size;
            PunchCount = punchCount;
            Tab = tab;
            Insert = insert;
            Color = color;
            RgbColor = rgbColor;
        }

        public MediaDescription WithSize(Size size) => new MediaDescription(size, PunchCount, Tab, Insert, Color, RgbColor);

        public bool HasTab() => Tab == MediaTab.Tab;

        public Size SizeExcludingTab() => HasTab() ? new Size(Size.Width - TabExtent, Size.Height) : Size;

        /// <summary>
        /// The outline of a sheet of the given size in points, such as "M0,0 H595.276 V841.890 H0 z".
        /// A tab sheet fed unturned has its tab on the right, a turned one on the top.
        /// </summary>
        public string SheetShapePath(Size size, int mediaTypeIndex)
        {
            double w = size.Width.AsPT, h = size.Height.AsPT, tab = TabExtent.AsPT;
            var position = mediaTypeIndex % TabsPerBank;
            if (!HasTab())
            {
                return Path("M0,0 H{0} V{1} H0 z", w, h);
            }
            if (size == Size)
            {
                double step = h / TabsPerBank;
                return Path("M0,0 H{0} V{1} H{2} V{3} H{0} V{4} H0 z", w - tab, h - (position + 1) * step, w, h - position * step, h);
            }
            double across = w / TabsPerBank;
            return Path("M0,0 H{0} V{1} H{2} V{3} H{4} V{1} H0 z", w, h - tab, (position + 1) * across, h, position * across);
        }

        private static string Path(string format, params object[] values)
        {
            for (var i = 0; i < values.Length; i++)
            {
                values[i] = ((double)values[i]).ToString("0.000", CultureInfo.InvariantCulture);
            }
            return string.Format(format, values);
        }

        public static bool operator ==(MediaDescription a, MediaDescription b) => Equals(a, b);
        public static bool operator !=(MediaDescription a, MediaDescription b) => !Equals(a, b);

        public override bool Equals(object obj) => obj is MediaDescription other && Size == other.Size &&
            PunchCount == other.PunchCount && Tab == other.Tab && Insert == other.Insert &&
            Color == other.Color && RgbColor == other.RgbColor;

        public override int GetHashCode() => (Size.GetHashCode() * 397 ^ PunchCount) * 397 ^ (int)Tab ^ (Color ?? "").GetHashCode();

        public override string ToString() => $"Media<{Size}, {Color}{(HasTab() ? ", tab" : "")}{(Insert ? ", insert" : "")}{(PunchCount != 0 ? $", {PunchCount} holes" : "")}>";
    }

    /// <summary>
    /// Where the media of a sheet is taken from: the PDL page itself or a cover.
    /// </summary>
    public class MediaSource
    {
        public MediaOrigin Origin { get; }
        public int PageId { get; }

        public MediaSource(MediaOrigin origin, int pageId)
        {
            Origin = origin;
            PageId = pageId;
        }

        public static MediaSource PdlPage(int pageId) => new MediaSource(MediaOrigin.PdlPage, pageId);

        public override string ToString() => $"{Origin}:{PageId}";
    }
}
