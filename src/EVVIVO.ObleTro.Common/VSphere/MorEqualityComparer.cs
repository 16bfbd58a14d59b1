/*
 * Compares managed object references by both type and Value, treating two nulls as equal. It is
 * meant as the comparer for sets and dictionaries keyed by references.
 */
using System.Collections.Generic;

namespace EVVIVO.ObleTro.Common.VSphere
{
    public sealed class MorEqualityComparer : IEqualityComparer<VimApi.ManagedObjectReference>
    {
        public bool Equals(VimApi.ManagedObjectReference x, VimApi.ManagedObjectReference y)
        {
            if (x == null && y == null)
            {
                return true;
            }

            if (x == null || y == null)
            {
                return false;
            }

            if (x.type == y.type && x.Value == y.Value)
            {
                return true;
            }

            return false;
        }

        public int GetHashCode(VimApi.ManagedObjectReference obj)
        {
            // Hashes the concatenation of type and Value, so references that Equals treats as
            // equal always share a hash.
            return (obj.type + obj.Value).GetHashCode();
        }
    }
}
