/*
 * Container node of the role tree that owns child controls and nested containers. Its array
 * setters make this container the Parent of each child, so a tree built through these setters, as
 * XML deserialization does for array properties, gets the links that qualified names and
 * permission inheritance walk. Find searches the subtree depth-first for a qualified name.
 */
using System;
using System.Xml.Serialization;

namespace Sollavo.Util.Roles
{
    [Serializable]
    public class ContainerItem : BaseRoleItem
    {
        private ControlItem[] m_controlItems;
        private ContainerItem[] m_containerItems;


        [XmlElement("ControlItem")]
        public ControlItem[] ControlItems 
        {
            get { return m_controlItems; }
            set 
            { 
                m_controlItems = value;
                // A null array is stored as is, and Find treats it as no children.
                if (m_controlItems != null)
                {
                    foreach (ControlItem control in m_controlItems)
                    {
                        control.Parent = this;
                    }
                }
            }
        }

        [XmlElement("ContainerItem")]
        public ContainerItem[] ContainerItems 
        {
            get { return m_containerItems; }
            set
            {
                m_containerItems = value;
                if (m_containerItems != null)
                {
                    foreach (ContainerItem item in m_containerItems)
                    {
                        item.Parent = this;
                    }
                }
            }
        }

        public BaseRoleItem Find(string qualifiedName)
        {
            // Comparison ignores case under the invariant culture. The container itself is checked
            // first, then nested containers recursively, then its direct controls, so a container
            // wins over a control with the same qualified name.
            if (this.QualifiedName.Equals(qualifiedName, StringComparison.InvariantCultureIgnoreCase))
            {
                return this;
            }
            if (this.ContainerItems != null)
            {
                foreach (ContainerItem container in this.ContainerItems)
                {
                    BaseRoleItem retItem = container.Find(qualifiedName);
                    if (retItem != null)
                    {
                        return retItem;
                    }
                }
            }
            if (this.ControlItems != null)
            {
                foreach (ControlItem control in this.ControlItems)
                {
                    if (control.QualifiedName.Equals(qualifiedName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return control;
                    }
                }
            }
            return null;
        }
    }
}
