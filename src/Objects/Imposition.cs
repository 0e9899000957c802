/*
 * Holds the rotation and the front and back image shifts used in imposition, together with a
 * settable clip path and object history.
 */
using Ixvera.Dorronex.Sheela.Lib.Extractor;
using Ixvera.Dorronex.Sheela.Lib.Values;


namespace Ixvera.Dorronex.Sheela.Lib.Objects
{
    public class Imposition
    {
        public ObjectHistory ObjectHistory { get; set; }
        public Rectangle ClipPath { get; set; }
        public Transformation Rotation { get; }
        public Translation FrontImageShift { get; }
        public Translation BackImageShift { get; }

        /// <summary>
        /// Omitted or null arguments become Transformation.Identity and Translation.Origin().
        /// </summary>
        public Imposition(Transformation? rotation = null,
            Translation frontImageShift = null,
            Translation backImageShift = null)
        {
            Rotation = rotation ?? Transformation.Identity;
            FrontImageShift = frontImageShift ?? Translation.Origin();
            BackImageShift = backImageShift ?? Translation.Origin();
        }
    }
}
