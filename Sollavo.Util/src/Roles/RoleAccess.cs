/*
 * Root of the role tree: holds the top-level containers and the '/' separator used in qualified
 * names, and finds a node by searching each container in order.
 */
using System;
using System.Xml.Serialization;

namespace Sollavo.Util.Roles
{
    [Serializable]
    public class RoleAccess
    {
        public const Char QUALIFIER = '/';
        private ContainerItem[] m_containerItems;

        [XmlElement("ContainerItem")]
        public ContainerItem[] ContainerItems
        {
            get { return m_containerItems; }
            set { m_containerItems = value; }
        }

        public BaseRoleItem Find(string qualifiedName)
        {
            BaseRoleItem retItem = null;
            // A null or empty name returns null without searching; the first container with a
            // match ends the loop.
            if (!string.IsNullOrEmpty(qualifiedName))
            {
                foreach (ContainerItem container in this.ContainerItems)
                {
                    retItem = container.Find(qualifiedName);
                    if (retItem != null)
                    {
                        break;
                    }
                }
            }
            return retItem;
        }
    }
}
