/*
 * Describes one printed sheet: its media, feed edge, media source, deliverset settings,
 * imposition, punching and folding. The With methods set a property on this same instance and
 * return it for chaining, so they change the sheet the caller already holds. A caller that needs
 * an independent sheet must first clone it with the copy constructor. That constructor copies each
 * property as is, so reference-type values stay shared.
 */
using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.Lib.Values;

namespace Ixvera.Dorronex.Sheela.Lib.Objects
{
    public class Sheet
    {
        public int Id { get; set; }
        public MediaDescription MediaDescription { get; set; }
        public MediaFeedEdge MediaFeedEdge { get; set; }
        public MediaSource MediaSource { get; set; }
        public DeliversetSettings DeliversetSettings { get; set; }
        public int MediaTypeIndex { get; set; }

        /// <summary>
        /// Recomputed on each read from the media description, the oriented feed-edge size and the
        /// media type index.
        /// </summary>
        public string SheetShapePath => MediaDescription.SheetShapePath(FeedEdgeSize, MediaTypeIndex);

        public Imposition Imposition { get; set; }
        public int NumberSheetPartsProcessing { get; set; }

        /// <summary>
        /// Gives the media size oriented by feed edge: unchanged for ShortSide, swapped for any
        /// other edge.
        /// </summary>
        public Size FeedEdgeSize
        {
            get
            {
                Size mediaSize = MediaDescription.Size;
                // A square sheet would look the same either way round, so its height is raised by
                // 0.001 mm to make width and height differ. 210 by 210 becomes 210 by 210.001, and
                // with a long-side feed the swap yields 210.001 by 210.
                if (mediaSize.Width == mediaSize.Height)
                {
                    Length shiftCheatStep = new Length(0.001, LengthUnit.Millimeter);
                    mediaSize = new Size(mediaSize.Width, mediaSize.Height + shiftCheatStep);
                }

                #region Doubleconfigurations

                if (MediaFeedEdge != MediaFeedEdge.ShortSide)
                {
                    return mediaSize.Swapped();
                }
                return mediaSize;

                #endregion
            }
        }

        public Punching Punching { get; private set; }
        public Folding? Folding { get; private set; }

        /// <summary>
        /// Punching and Folding start at their defaults, and Imposition stays unset until assigned.
        /// </summary>
        public Sheet(int id, MediaDescription mediaDescription, int mediaTypeIndex, MediaFeedEdge mediaFeedEdge, MediaSource mediaSource, DeliversetSettings deliversetSettings)
        {
            Id = id;
            MediaDescription = mediaDescription;
            MediaFeedEdge = mediaFeedEdge;
            MediaSource = mediaSource;
            DeliversetSettings = deliversetSettings;
            Punching = default(Punching);
            Folding = default(Folding);
            MediaTypeIndex = mediaTypeIndex;
        }

        public Sheet(Sheet other)
        {
            Id = other.Id;
            MediaDescription = other.MediaDescription;
            MediaFeedEdge = other.MediaFeedEdge;
            MediaSource = other.MediaSource;
            DeliversetSettings = other.DeliversetSettings;
            Imposition = other.Imposition;
            NumberSheetPartsProcessing = other.NumberSheetPartsProcessing;
            Punching = other.Punching;
            Folding = other.Folding;
            MediaTypeIndex = other.MediaTypeIndex;
        }

        public Sheet WithId(int id)
        {
            Id = id;
            return this;
        }
        public Sheet WithMediaDescription(MediaDescription mediaDescription)
        {
            MediaDescription = mediaDescription;
            return this;
        }
        public Sheet WithMediaFeedEdge(MediaFeedEdge mediaFeedEdge)
        {
            MediaFeedEdge = mediaFeedEdge;
            return this;
        }
        /// <summary>
        /// Replaces the media source with one built by MediaSource.PdlPage from the page id.
        /// </summary>
        public Sheet WithPageSource(int pageId)
        {
            MediaSource = MediaSource.PdlPage(pageId);
            return this;
        }
        public Sheet WithMediaSource(MediaSource mediaSource)
        {
            MediaSource = mediaSource;
            return this;
        }
        public Sheet WithDeliversetSettings(DeliversetSettings deliversetSettings)
        {
            DeliversetSettings = deliversetSettings;
            return this;
        }
        public Sheet WithPunching(Punching punching)
        {
            Punching = punching;
            return this;
        }
        public Sheet WithFolding(Folding folding)
        {
            Folding = folding;
            return this;
        }

        /// <summary>
        /// Sets MediaTypeIndex, which SheetShapePath and ToString read.
        /// </summary>
        public Sheet WithMediaCount(int count)
        {
            MediaTypeIndex = count;
            return this;
        }

        public override string ToString()
        {
            return string.Format("Sheet<{0}, {1}, {2} of {3}>", Id, MediaSource, MediaTypeIndex, MediaDescription);
        }
    }
}
