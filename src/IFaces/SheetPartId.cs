/*
 * Identifies a sheet part by an immutable path of ints, where Extend builds a child id by copying
 * the path and appending one more int. The sentinels Top (-1) and Bottom (-2) stand for a stack's
 * ends and are never extended. Equality and hashing both compare the whole path, so separately
 * built ids with the same path are equal and work as dictionary keys.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Ixvera.Dorronex.Sheela.Lib.IFaces
{

    /// <summary>
    /// This class provides ids for sheet parts. It is a wrapper around a list of ints.
    /// </summary>
    public class SheetPartId
    {
        private readonly ReadOnlyCollection<int> _ids;

        public static readonly SheetPartId Top = new SheetPartId(-1);
        public static readonly SheetPartId Bottom = new SheetPartId(-2);
        public override string ToString()
        {
            // The path is joined with dots and the sentinel values are then replaced by their
            // names, e.g. the path 4.5 prints as ID[4.5] and Top prints as ID[Top].
            return $"ID[{string.Join(".", _ids)}]".Replace("-1", "Top").Replace("-2", "Bottom");
        }

        public SheetPartId(int id)
            : this(new List<int>{id})
        {
        }

        private SheetPartId(List<int> ids)
        {
            _ids = ids.AsReadOnly();
        }

        public SheetPartId Extend(int id)
        {
            var extendedIds = new List<int>(_ids);
            // Each public way of building an id yields at least one element, so _ids[0] exists.
            // Extending a sentinel returns a copy of that same single-element path: Top.Extend(5)
            // equals Top, while new SheetPartId(4).Extend(5) is the path 4.5.
            if (_ids[0] != -1 && _ids[0] != -2)
            {
                extendedIds.Add(id);
            }
            return new SheetPartId(extendedIds);
        }

        protected bool Equals(SheetPartId other)
        {
            return _ids.SequenceEqual(other._ids);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((SheetPartId) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                const int hashOffsetBasis = 19;
                const int hashMultiplier = 31;
                // Folds the path left to right; for the path 4.5 the hash is (19*31+4)*31+5 =
                // 18388, and unchecked lets long paths wrap around instead of throwing.
                return _ids.Aggregate(hashOffsetBasis, ((current, id) => current * hashMultiplier + id.GetHashCode()));
            }
        }

        /// <summary>
        /// The static object.Equals returns true for two nulls and false for one null before
        /// calling the virtual Equals, so comparing with null never throws.
        /// </summary>
        public static bool operator ==(SheetPartId left, SheetPartId right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(SheetPartId left, SheetPartId right)
        {
            return !Equals(left, right);
        }
    }
}
