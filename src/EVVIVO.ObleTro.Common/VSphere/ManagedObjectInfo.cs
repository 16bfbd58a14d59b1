/*
 * Immutable pairing of a managed object reference with its display name and a path. Equality and
 * hashing look only at the reference's Value, so type, name and path are ignored when comparing.
 */
using System;
using EVVIVO.ObleTro.Common.ErrorHandling;

namespace EVVIVO.ObleTro.Common.VSphere
{
    public sealed class ManagedObjectInfo : IEquatable<ManagedObjectInfo>
    {
        public ManagedObjectInfo(VimApi.ManagedObjectReference managedObjectReference, string managedObjectName, string path)
        {
            Invariant.IsNotNull(managedObjectReference, "managedObjectReference");
            // Path is not validated and may be null; only the reference and name are required.
            Invariant.IsValidString(managedObjectName, "managedObjectName");

            Reference = managedObjectReference;
            Name = managedObjectName;
            Path = path;
        }

        public VimApi.ManagedObjectReference Reference { get; private set; }

        public string Name { get; private set; }

        public string Path { get; private set; }

        public bool Equals(ManagedObjectInfo other)
        {
            if (other == null || other.Reference == null)
            {
                return false;
            }

            return Reference.Value == other.Reference.Value;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ManagedObjectInfo);
        }

        public override int GetHashCode()
        {
            // Consistent with Equals, because both use Reference.Value alone.
            return Reference.Value.GetHashCode();
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
