/*
 * Immutable pair of a spread and its availability status, both set once by the constructor and
 * never changed afterwards.
 */
using Ixvera.Dorronex.Sheela.Lib.Objects;

namespace Ixvera.Dorronex.Sheela.Lib.IFaces
{
    public class SpreadResult
    {
        public SpreadAvailability SpreadAvailability { get; }
        public Spread Spread { get; }

        public SpreadResult(SpreadAvailability spreadAvailability, Spread spread)
        {
            SpreadAvailability = spreadAvailability;
            Spread = spread;
        }
    }
}
