using System;
using Ixvera.Dorronex.Sheela.Lib.Values;

namespace Ixvera.Dorronex.Sheela.Lib.Utils
{
    internal static class CoverPlexityFunctions
    {
        /// <summary>
        /// The plexity and leaf side a cover page gets: a face-down cover shows its page on the back
        /// of the leaf. Blank and repeated covers keep their pages' own settings.
        /// </summary>
        public static Tuple<Plexity, RequiredLeafSide> AsPlexity(this CoverPlexity coverPlexity)
        {
            switch (coverPlexity)
            {
                case CoverPlexity.OneSided:
                    return Tuple.Create(Plexity.SingleSided, RequiredLeafSide.NoSpecificLeafSide);
                case CoverPlexity.TwoSided:
                    return Tuple.Create(Plexity.DoubleSided, RequiredLeafSide.NoSpecificLeafSide);
                case CoverPlexity.TwoSidedFaceDownInMedia:
                    return Tuple.Create(Plexity.SingleSided, RequiredLeafSide.Back);
                default:
                    throw new InvalidOperationException("No plexity for cover " + coverPlexity);
            }
        }
    }
}
