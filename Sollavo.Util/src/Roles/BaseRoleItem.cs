/*
 * Base for nodes of a role-permission tree loaded from XML, where each node has a name and a
 * comma-separated permission string. QualifiedName joins the names of the node and its named
 * ancestors with RoleAccess.QUALIFIER. Permissions splits the node's string, falling back to the
 * nearest ancestor that has one. Both results are computed on first read and then cached, so
 * Parent and the XML values must be set before either is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Sollavo.Util.Roles
{
    public abstract class BaseRoleItem
    {
        protected string m_name;
        protected string m_permissions;

        protected ContainerItem m_parent;
        protected List<String> m_permissionValues;
        protected string m_qualifiedName = null;

        [XmlIgnore]
        public ContainerItem Parent 
        {
            get { return m_parent; }
            set { m_parent = value; } 
        }

        [XmlAttribute("Name")]
        public string Name 
        {
            get { return m_name; }
            set{ m_name = value; } 
        }

        [XmlAttribute("Permissions")]
        public string PermissionsForXml
        {
            get { return m_permissions; }
            set { m_permissions = value; } 
        }

        [ XmlIgnore ]
        public string QualifiedName
        {
            get
            {
                if (this.m_qualifiedName == null)
                {
                    this.m_qualifiedName = this.Name;
                    // Walks up until a parent is null or unnamed. Example: control Save under
                    // container Edit under container Orders gives Orders/Edit/Save.
                    for (BaseRoleItem baseRole = this.Parent; baseRole != null && !string.IsNullOrEmpty(baseRole.Name); baseRole = baseRole.Parent)
                    {
                        this.m_qualifiedName = baseRole.Name + RoleAccess.QUALIFIER + this.m_qualifiedName;
                    }
                }
                return this.m_qualifiedName;
            }
        }

        [XmlIgnore]
        public List<string> Permissions
        {
            get
            {
                if (this.m_permissionValues == null)
                {
                    this.m_permissionValues = new List<string>();
                    string permissions = this.m_permissions;
                    // Takes the closest non-empty permission string up the chain; a node with none
                    // anywhere gets an empty list.
                    for (ContainerItem parent = this.m_parent; string.IsNullOrEmpty(permissions) && parent != null; parent = parent.Parent)
                    {
                        permissions = parent.PermissionsForXml;
                    }

                    if (string.IsNullOrEmpty(permissions) == false)
                    {
                        // Split on commas without trimming, so "a, b" gives "a" and " b"; a
                        // repeated value is added once.
                        string[] values = permissions.Split(',');
                        foreach (string perm in values)
                        {
                            if (!m_permissionValues.Contains(perm))
                            {
                                m_permissionValues.Add(perm);
                            }
                        }
                    }
                }
                return m_permissionValues;
            }
        }
    }
}
