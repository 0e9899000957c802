/*
 * Holds the boxes, sizes, edges, plexity, alignment and zoom settings that describe how a piece of
 * content is placed. All properties but RequiredLeafSide have private setters, so changes go
 * through the With methods. Each With method copies every property with the copy constructor and
 * then overrides one or two in an object initializer. The original instance is left untouched.
 */
using Ixvera.Dorronex.Sheela.Lib.Values;

namespace Ixvera.Dorronex.Sheela.Lib.Objects
{
    public class Content
    {
        public Rectangle TrimBox { get; private set; }
        public Rectangle MediaBox { get; private set; }
        public Rectangle BleedBox { get; private set; }
        public Rectangle MarginEraseBox { get; private set; }
        public Size ContentSize { get; private set; }
        public BindingEdge BindingEdge { get; private set; }
        public LeafEdge LeafEdge { get; private set; }
        public Plexity Plexity { get; private set; }
        /// <summary>
        /// This is the only property with a public setter, so it can be changed in place; the rest
        /// change only through With copies.
        /// </summary>
        public RequiredLeafSide RequiredLeafSide { get; set; }
        public Alignment Alignment { get; private set; }
        public Zooming ZoomFactor { get; private set; }

        public Content(
            Rectangle trimBox,
            Rectangle mediaBox,
            Rectangle bleedBox,
            Rectangle marginEraseBox,
            Size contentSize,
            BindingEdge bindingEdge,
            LeafEdge leafEdge,
            Plexity plexity,
            RequiredLeafSide requiredLeafSide,
            Alignment alignment,
            Zooming zoomFactor)
        {
            TrimBox = trimBox;
            MediaBox = mediaBox;
            BleedBox = bleedBox;
            MarginEraseBox = marginEraseBox;
            BindingEdge = bindingEdge;
            LeafEdge = leafEdge;
            ContentSize = contentSize;
            Plexity = plexity;
            RequiredLeafSide = requiredLeafSide;
            Alignment = alignment;
            ZoomFactor = zoomFactor;
        }

        /// <summary>
        /// Copies each of the eleven properties; a property not listed here would come back at its
        /// default in every With copy.
        /// </summary>
        public Content(Content other)
        {
            TrimBox           = other.TrimBox;
            MediaBox          = other.MediaBox;
            BleedBox          = other.BleedBox;
            MarginEraseBox    = other.MarginEraseBox;
            BindingEdge       = other.BindingEdge;
            LeafEdge          = other.LeafEdge;
            ContentSize       = other.ContentSize;
            Plexity           = other.Plexity;
            RequiredLeafSide  = other.RequiredLeafSide;
            Alignment         = other.Alignment;
            ZoomFactor        = other.ZoomFactor;
        }

        public Content WithTrimBox(Rectangle trimBox)
        {
            // The initializer runs after the copy constructor, so its value replaces the copied
            // one; the same holds for every With method below.
            return new Content(this) { TrimBox = trimBox };
        }

        public Content WithMediaBox(Rectangle mediaBox)
        {
            return new Content(this) { MediaBox = mediaBox };
        }

        public Content WithBleedBox(Rectangle bleedBox)
        {
            return new Content(this) { BleedBox = bleedBox };
        }

        public Content WithMarginEraseBox(Rectangle marginEraseBox)
        {
            return new Content(this) { MarginEraseBox = marginEraseBox };
        }

        public Content WithContentSize(Size contentSize)
        {
            return new Content(this) { ContentSize = contentSize };
        }

        public Content WithBindingEdge(BindingEdge bindingEdge)
        {
            return new Content(this) { BindingEdge = bindingEdge };
        }

        public Content WithLeafEdge(LeafEdge leafEdge)
        {
            return new Content(this) { LeafEdge = leafEdge };
        }

        /// <summary>
        /// Sets plexity and required leaf side together; leaving out the second argument resets the
        /// leaf side to Unknown instead of keeping the current one.
        /// </summary>
        public Content WithPlexity(Plexity plexity, RequiredLeafSide requiredLeafSide = RequiredLeafSide.Unknown)
        {
            return new Content(this) { Plexity = plexity, RequiredLeafSide = requiredLeafSide };
        }

        public Content WithAlignment(Alignment alignment)
        {
            return new Content(this) { Alignment = alignment };
        }
        
        public Content WithZoomFactor(Zooming zooming)
        {
            return new Content(this) { ZoomFactor = zooming };
        }
        /// <summary>
        /// Wraps a fixed number as a Zooming with false as its second argument, the counterpart of
        /// WithAutomaticZoom, which passes null and true.
        /// </summary>
        public Content WithZoomFactor(double zooming)
        {
            return new Content(this) { ZoomFactor = new Zooming(zooming, false) }; 
        }
        public Content WithAutomaticZoom()
        {
            return new Content(this) { ZoomFactor = new Zooming(null, true) };
        }
    }
}
