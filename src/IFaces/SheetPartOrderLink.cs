/*
 * Records that one sheet part comes before another within a named stack, using SheetPartId.Top and
 * SheetPartId.Bottom as the stack's ends. The constructor rejects a link that starts at Bottom or
 * ends at Top. Reverse flips the direction but keeps each sentinel at its own end. Equality and
 * hashing cover both ids and the stack id.
 */
using System;

namespace Ixvera.Dorronex.Sheela.Lib.IFaces
{

    /// <summary>
    /// This class provides a mechanism to link SheetParts, which need to be ordered in the stack.
    /// </summary>
    public class SheetPartOrderLink
    {
        public SheetPartId First { get; }
        public SheetPartId Second { get; }
        public string StackId { get; }

        public SheetPartOrderLink(SheetPartId first, SheetPartId second, string stackId)
        {
            First = first;
            Second = second;
            StackId = stackId;
            // The properties are assigned before this check so that ToString can show them in the
            // exception message; e.g. (Top, 3) is accepted, while (3, Top) and (Bottom, 3) throw.
            if (First == SheetPartId.Bottom || Second == SheetPartId.Top)
            {
                throw new InvalidOperationException($"Invalid SheetPartOrderLink: {this}");
            }
        }

        protected bool Equals(SheetPartOrderLink other)
        {
            return First.Equals(other.First) && Second.Equals(other.Second) && string.Equals(StackId, other.StackId);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((SheetPartOrderLink) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = First.GetHashCode();
                hashCode = (hashCode * 397) ^ Second.GetHashCode();
                // Combines the three hashes by multiplying by 397 and XOR-ing, inside unchecked so
                // that overflow wraps.
                hashCode = (hashCode * 397) ^ StackId.GetHashCode();
                return hashCode;
            }
        }

        public static bool operator ==(SheetPartOrderLink left, SheetPartOrderLink right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(SheetPartOrderLink left, SheetPartOrderLink right)
        {
            return !Equals(left, right);
        }

        public override string ToString()
        {
            return $"({First}, {Second}; {StackId})";
        }

        public SheetPartOrderLink Reverse()
        {
            // A plain swap would put a sentinel at the wrong end and make the constructor throw.
            // So (Top, 3) becomes (3, Bottom), (3, Bottom) becomes (Top, 3), and (3, 5) becomes
            // (5, 3).
            if (First == SheetPartId.Top)
            {
                return new SheetPartOrderLink(Second, SheetPartId.Bottom, StackId);
            }
            else if (Second == SheetPartId.Bottom)
            {
                return new SheetPartOrderLink(SheetPartId.Top, First, StackId);
            }
            else
            {
                return new SheetPartOrderLink(Second, First, StackId);
            }
        }
    }
}
