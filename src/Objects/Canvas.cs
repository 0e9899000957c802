/*
 * Describes a drawing area tied to a sheet part: its size, an optional clip path and the
 * transformation from sheet part to face. Each With and Transform call builds a new Canvas and
 * carries the other values over.
 */
using Ixvera.Dorronex.Sheela.Lib.Values;

namespace Ixvera.Dorronex.Sheela.Lib.Objects
{
    class Canvas
    {
        public SheetPart SheetPart { get; }
        /// <summary>
        /// Back when the transformation reports itself flipped, otherwise Front; this is worked out
        /// on each read, not stored.
        /// </summary>
        public Face Face => SheetPartToFace.IsFlipped ? Face.Back : Face.Front;
        public Transformation SheetPartToFace { get; }
        public Size Size { get; }
        public Rectangle ClipPath { get; private set; }

        private Canvas(SheetPart sheetPart, Transformation sheetPartToFace, Size size, Rectangle clipPath)
        {
            SheetPart = sheetPart;
            Size = size;
            ClipPath = clipPath;
            SheetPartToFace = sheetPartToFace;
        }

        /// <summary>
        /// Starts without a clip path; only Transform sets one, and the With methods carry it over.
        /// </summary>
        public Canvas(SheetPart sheetPart, Transformation sheetPartToFace, Size size): this(sheetPart, sheetPartToFace, size, clipPath: null)
        {
        }

        public Canvas With(Transformation sheetPartToFace)
        {
            return new Canvas(SheetPart, sheetPartToFace, Size, ClipPath);
        }

        internal Canvas With(Size size, MediaFeedEdge? feedEdge)
        {
            return new Canvas(SheetPart, SheetPartToFace, size, ClipPath);
        }

        internal Canvas With(Size size)
        {
            return new Canvas(SheetPart, SheetPartToFace, size, ClipPath);
        }

        /// <summary>
        /// Scales both dimensions, then sets the clip path to the scaled rectangle run through tr;
        /// 100 by 200 with factors 0.5 and 2 gives 50 by 400.
        /// </summary>
        internal Canvas Transform(Transformation tr, double widthFactor, double heightFactor)
        {
            Size newSize = new Size(Size.Width * widthFactor, Size.Height * heightFactor);
            Rectangle newRectangle = tr.Transform(newSize.AsRectangle());
            return new Canvas(SheetPart, SheetPartToFace, newSize, newRectangle);
        }
    }
}
