using System;
using System.Collections.Generic;
using System.Linq;
using VimApi;
using EVVIVO.ObleTro.Common.ErrorHandling;

namespace EVVIVO.ObleTro.Common
{
    /// <summary>
    /// Stores results of CheckPrivileges operation.
    /// </summary>
    public class PrivilegeCheckResult
    {
        /// <summary>
        /// Missing privileges
        /// </summary>
        public string[] Missing { get; private set; }

        /// <summary>
        /// Excessive privileges
        /// </summary>
        public string[] Excessive { get; private set; }

        /// <summary>
        /// Returns true when privileges are minimal and sufficient for performing action (not exact).
        /// </summary>
        public bool IsMinimal
        {
            // Excessive privileges are ignored here; only missing ones matter.
            get { return Missing.Length == 0; }
        }

        /// <summary>
        /// Returns true when actual privileges exactly match required privileges (minimal and not-excessive).
        /// </summary>
        public bool IsExact
        {
            get { return Missing.Length == 0 && Excessive.Length == 0; }
        }

        /// <summary>
        /// Creates an instance of PrivilegeCheckResult.
        /// </summary>
        /// <param name="missing">Missing privileges array.</param>
        /// <param name="excessive">Excessive privileges array.</param>
        public PrivilegeCheckResult(string[] missing, string[] excessive)
        {
            // Both arrays must be non-null so that IsMinimal and IsExact can read Length.
            if (missing == null || excessive == null)
            {
                throw new ArgumentNullException();
            }

            Missing = missing;
            Excessive = excessive;
        }
    }

    /// <summary>
    /// Provides methods to operate with privileges.
    /// </summary>
    public class PrivilegeChecker
    {
        private VimService _service;
        private ServiceContent _content;

        /// <summary>
        /// Creates an instance of PrivilegeChecker
        /// </summary>
        /// <param name="service">Vim service instance.</param>
        /// <param name="content">Service content object.</param>
        public PrivilegeChecker(VimService service, ServiceContent content)
        {
            _service = service;
            _content = content;
        }

        /// <summary>
        /// Checks privileges of specified vSphere entity whether they are minimal and sufficient to perform an operation.
        /// Criterion is "privilegesNeeded \ actualPrivileges == empty set"
        /// </summary>
        /// <param name="entity">Entity to check privileges on.</param>
        /// <param name="privilegesNeeded">Minimal required privileges.</param>
        /// <returns>PrivilegeCheckResult object that contains information about missing and excessive privileges.</returns>
        public PrivilegeCheckResult CheckPrivileges(ManagedObjectReference entity, string[] privilegesNeeded)
        {
            string[] privilegesActual = GetEffectivePrivileges(entity);
            // Set differences by ordinal string equality; duplicates in either input are removed.
            string[] missingPrivileges = privilegesNeeded.Except(privilegesActual).ToArray();
            string[] excessivePrivileges = privilegesActual.Except(privilegesNeeded).ToArray();

            return new PrivilegeCheckResult(missingPrivileges, excessivePrivileges);
        }

        /// <summary>
        /// Gets effective privileges of a given managed object.
        /// </summary>
        /// <returns>Array of privilege strings.</returns>
        public string[] GetEffectivePrivileges(ManagedObjectReference obj)
        {
            // effectiveRole holds the role ids the session has on this entity; they are mapped to
            // privilege names through the role list.
            var effectiveRolePackLoader = LoadProperty(PropertyLoader.CreateSimpleFilter(obj, new[] { "effectiveRole" }));
            var effectiveRolePack = effectiveRolePackLoader.GetObject(obj).GetProperty<int[]>("effectiveRole");

            var roleListLoader = LoadProperty(PropertyLoader.CreateSimpleFilter(_content.authorizationManager, new[] { "roleList" }));
            roleListLoader.LoadAll();

            // An empty role list would leave every privilege unknown, so it is treated as an
            // error.
            if (roleListLoader.Objects.Count == 0)
            {
                throw new VCenterException("Get an empty list of roles from AuthorizationManager");
            }

            var roleList = roleListLoader.Objects.First().GetProperty<AuthorizationRole[]>("roleList");
            var privilegeNames = new Dictionary<string, int>();

            foreach (var roleId in effectiveRolePack)
            {
                // Role ids missing from the role list contribute no privileges.
                var role = roleList.FirstOrDefault(r => r.roleId == roleId);
                if (role != null && role.privilege != null)
                {
                    foreach (var privilege in role.privilege)
                    {
                        // The dictionary is used as a set: the same privilege from several roles
                        // is kept once.
                        privilegeNames[privilege] = 1;
                    }
                }
            }

            return privilegeNames.Keys.ToArray();
        }

        private PropertyLoader LoadProperty(PropertyFilterSpec spec)
        {
            var loader = new PropertyLoader(_service, _content, spec);
            loader.LoadAll();
            return loader;
        }
    }
}
