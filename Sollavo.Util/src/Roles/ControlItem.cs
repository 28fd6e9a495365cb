/*
 * Leaf node of the role tree; it adds nothing to BaseRoleItem.
 */
using System;
using System.Xml.Serialization;

namespace Sollavo.Util.Roles
{
    [Serializable]
    public class ControlItem : BaseRoleItem
    {
        public ControlItem() { }
    }
}
