/*
 * Compares the privileges a user effectively holds on a managed entity with a required list.
 * GetEffectivePrivileges reads the entity's effectiveRole ids, loads the authorization manager's
 * full role list and unions the privileges of the matching roles. CheckPrivileges then takes set
 * differences both ways and wraps them in a PrivilegeCheckResult.
 */
using System;
using System.Linq;
using VimApi;

namespace EVVIVO.ObleTro.Common
{
    public class PrivilegeCheckResult
    {
        public String[] Missing { get; private set; }
        public String[] Excessive { get; private set; }

        /// <summary>
        /// IsMinimal only asks that nothing is missing, so extra privileges are allowed; IsExact
        /// also demands that nothing extra is held.
        /// </summary>
        public bool IsMinimal { get { return (Missing.Length == 0); } }
        public bool IsExact { get { return (Missing.Length == 0) && (Excessive.Length == 0); } }

        public PrivilegeCheckResult(string[] missing, string[] excessive)
        {
            // Both arrays are required so that the Length checks in the properties above never
            // meet null.
            if ( (missing == null) || (excessive == null) )
            {
                throw new ArgumentNullException();
            }

            Missing = missing;
            Excessive = excessive;
        }
    }

    public class PrivilegeChecker
    {
        private VimService _service;
        private ServiceContent _content;

        public PrivilegeChecker(VimService service, ServiceContent content)
        {
            _service = service;
            _content = content;
        }

        public PrivilegeCheckResult CheckPrivileges(ManagedObjectReference entity, String[] privilegesNeeded)
        {
            String[] privilegesHas = GetEffectivePrivileges(entity);

            // Except is a set difference that also drops duplicates. Example: needed {A, B} and
            // held {B, C} give missing {A} and excessive {C}.
            String[] privilegesMissing = privilegesNeeded.Except(privilegesHas).ToArray();
            String[] privilegesExcessive = privilegesHas.Except(privilegesNeeded).ToArray();

            return new PrivilegeCheckResult(privilegesMissing, privilegesExcessive);
        }

        public String[] GetEffectivePrivileges(ManagedObjectReference obj)
        {
            PropertyLoader effectiveRolePackLoader = 
                LoadProperty(PropertyLoader.CreateSimpleFilter(obj, "effectiveRole"));
            var roleIds = effectiveRolePackLoader.GetObject(obj).GetProperty<int[]>("effectiveRole");

            PropertyLoader roleListLoader = 
                LoadProperty(PropertyLoader.CreateSimpleFilter(_content.authorizationManager, "roleList"));
            // LoadProperty has already loaded everything, so this second LoadAll returns at once
            // without another server call.
            roleListLoader.LoadAll();
            // First throws if the role list query returned no object.
            AuthorizationRole[] roles = roleListLoader.Objects.First().GetProperty<AuthorizationRole[]>("roleList");

            // The dictionary serves as a set, so a privilege granted by several roles appears
            // once. Role ids with no matching role are ignored.
            var privileges = new System.Collections.Generic.Dictionary<String, int>();
            foreach (int roleId in roleIds)
            {
                AuthorizationRole role = roles.FirstOrDefault(r => r.roleId == roleId);
                if (role != null)
                {
                    foreach (String privilege in role.privilege)
                    {
                        privileges[privilege] = 1;
                    }
                }
            }
            
            return privileges.Keys.ToArray();
        }

        /// <summary>
        /// Each call builds a new loader and runs a full retrieval, so GetEffectivePrivileges makes
        /// two separate queries in sequence.
        /// </summary>
        private PropertyLoader LoadProperty(PropertyFilterSpec spec)
        {
            var pl = new PropertyLoader(_service, _content, spec);
            pl.LoadAll();
            return pl;
        }
    }
}
