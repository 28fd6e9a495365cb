/*
 * Answers whether the current user may use a page or control, and caches each answer for the life
 * of the instance. A name is looked up in the role tree; when it is found and the user is not a
 * superuser, every permission on the node must be in the user's permission list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sollavo.Util.Roles
{
    public class RoleAccessCache
    {
        private RoleAccess m_roleAccessConfig = null;
        private List<string> m_adminUserPermissions;
        private bool m_loggedInUserIsSuperuser;
        private Dictionary<int, Boolean> m_roleHasAccess = new Dictionary<int, bool>();
        private bool m_loggedInUserIsBlocked;

        public RoleAccessCache(List<string> adminUserPermissions, RoleAccess roleAccessConfig, bool loggedInUserIsSuperUser, bool isBlockedUser)
        {
            m_adminUserPermissions = adminUserPermissions;
            m_roleAccessConfig = roleAccessConfig;
            m_loggedInUserIsSuperuser = loggedInUserIsSuperUser;
            m_loggedInUserIsBlocked = isBlockedUser;
        }

        public bool HasAccess(string controlName)
        {
            return this.HasAccess(controlName, null);
        }

        public bool HasAccess(string pageName, string controlName)
        {
            string fullyQualifiedName = pageName;

            // A blocked user is refused before the cache is consulted, even for names with no tree
            // entry.
            if (m_loggedInUserIsBlocked)
            {
                return false;
            }
            if (!String.IsNullOrEmpty(controlName))
            {
                fullyQualifiedName = pageName + '/' + controlName;
            }
            // Example: page Orders and control Save combine to Orders/Save. If Find returns null
            // for that name, access is granted, and the result is cached either way.
            int hash = fullyQualifiedName.GetHashCode();
            if (!m_roleHasAccess.ContainsKey(hash))
            {
                BaseRoleItem item = m_roleAccessConfig.Find(fullyQualifiedName);
                bool userHasAccess = true;

                if (item != null && !m_loggedInUserIsSuperuser)
                {
                    foreach (string perm in item.Permissions)
                    {
                        if (m_adminUserPermissions.Contains(perm) == false)
                        {
                            userHasAccess = false;
                            break;
                        }
                    }
                }
                m_roleHasAccess.Add(hash, userHasAccess);
            }
            return m_roleHasAccess[hash];
        }
    }
}
