/*
 * Immutable description of a host, identified by its managed object id. Equality and hashing use
 * only that id, so two instances with different names or versions but the same id count as equal
 * and collide in sets and dictionaries.
 */
using System;
using EVVIVO.ObleTro.Common.ErrorHandling;

namespace EVVIVO.ObleTro.Common
{
    public sealed class HostInfo : IEquatable<HostInfo>
    {
        public HostInfo(string name, string esxVersion, VimApi.ManagedObjectReference hostReference)
        {
            // Name must pass IsValidString, while esxVersion only has to be non-null. The
            // reference and its Value are checked because Moid is read from them.
            Invariant.IsValidString(name, "name");
            Invariant.IsNotNull(esxVersion, "esxVersion");
            Invariant.IsNotNull(hostReference, "hostReference");
            Invariant.IsNotNull(hostReference.Value, "hostReference.Value");

            Name = name;
            EsxVersion = esxVersion;

            ServerObjectReference = hostReference;
            Moid = hostReference.Value;
        }

        public string Name { get; private set; }

        public string EsxVersion { get; private set; }

        public VimApi.ManagedObjectReference ServerObjectReference { get; private set; }

        public string Moid { get; private set; }

        public bool Equals(HostInfo other)
        {
            if (Object.ReferenceEquals(null, other))
            {
                return false;
            }

            if (Object.ReferenceEquals(this, other))
            {
                return true;
            }

            return String.Equals(Moid, other.Moid);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as HostInfo);
        }

        public override int GetHashCode()
        {
            // Moid is never null here, because the constructor checks hostReference.Value.
            return Moid.GetHashCode();
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
