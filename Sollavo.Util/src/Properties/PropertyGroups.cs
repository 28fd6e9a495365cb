/*
 * Keeps named property groups and a lookup list over them. PropertyGroupList keys groups by
 * upper-cased Name and finds them by that name or by any external name. It exposes them as an
 * array for XML, by position, as a live collection, and through DefaultGroupName as a default
 * group.
 */
using System;

using System.Xml.Serialization;
using System.Collections.Generic;
using System.Collections;

namespace Sollavo.Util.Properties {
	
	public class PropertyGroup : BaseElement {
		private string m_name;
		private string m_displayName;
		private string m_description;
		private string m_codeName;
		
		private ExternalNameList m_externalNames = new ExternalNameList();
	
		public PropertyGroup(){}
	
		[XmlAttribute("Name")]
		public string Name {
			get { return m_name; }
			set { m_name = value; }
		}
	
		public string DisplayName {
				get { return m_displayName; }
				set { m_displayName = value; }
		}
		
		public string CodeName {
				get { 
					if(String.IsNullOrEmpty(m_codeName) && !String.IsNullOrEmpty(m_displayName)){
						// Derived once from the display name, not from Name, with spaces removed,
						// and then cached: "Credit Risk" gives "CreditRisk".
						m_codeName = m_displayName.Replace(" ", "");
					}
					return m_codeName;
				}
				set { m_codeName = value; }
		}
	
		public string Description {
				get { return m_description; }
				set {m_description = value;}
		}
	
		public ExternalNameList ExternalNames {
			get { return m_externalNames; }
			set { m_externalNames = value; }
		}

        public PropertyGroup Clone()
        {
            // A shallow copy: ExternalNames and Parent are the same objects as in the original,
            // and CodeName is read through its getter, so a derived code name is fixed in the
            // copy.
            return new PropertyGroup()
            {
                Category=this.Category,
                CodeName=this.CodeName,
                Description=this.Description,
                DisplayName=this.DisplayName,
                ExternalNames=this.ExternalNames,
                Hidden=this.Hidden,
                Name=this.Name,
                Parent=this.Parent,
                Product=this.Product,
                VersionAltered=this.VersionAltered,
                VersionIntroduced=this.VersionIntroduced
            };
        }
	}
	
	[XmlInclude(typeof(PropertyGroup))]
	public class PropertyGroupList {
		private Dictionary<string, PropertyGroup> m_items = new Dictionary<string,PropertyGroup>();
		private string m_defaultGroupName;
		
		public PropertyGroupList() { }
		
		
		public void Add(PropertyGroup group){
			// The upper-cased name makes keys case-insensitive; a duplicate name throws
			// ArgumentException from Dictionary.Add.
			m_items.Add(group.Name.ToUpper(), group);
		}

		public PropertyGroup Find(string name){
			string key = name.ToUpper();
			// Exact upper-cased name first, then every group's external names ignoring case; the
			// first match in enumeration order wins, and null means none.
			if(m_items.ContainsKey(key)) return m_items[key];
			
			foreach(PropertyGroup group in m_items.Values) {
				foreach(ExternalName ename in group.ExternalNames.Values) {
					if(ename.Name.Equals(key, StringComparison.CurrentCultureIgnoreCase)) 
						return group;
				}
			}
			return null;
		}
		
		public PropertyGroup this[int index] {
			get {
				// Walks the values in enumeration order on each call; a negative or too-large
				// index returns null rather than throwing.
				int i = 0;
				foreach(PropertyGroup group in m_items.Values){
					if(i++==index) return group;
				}
				return null;
			}
		}

		[XmlIgnore]
		public int Count {
			get {
				return m_items.Count;
			}
		}
		
		/*
		 * Due to a quirk in the .NET Serialization, these 3 lines must appear exactly like this!
		 * */
		[XmlElement(ElementName="Group")]
		public PropertyGroup[] Groups {
			get { 
					PropertyGroup[] groups = new PropertyGroup[m_items.Count];
					int i = 0;
					foreach(PropertyGroup group in m_items.Values){
						groups[i++] = group;
					}
					return groups;
				}
			set { 	
				// clear before assigning
				m_items = new Dictionary<string, PropertyGroup>();
				// Re-adds each group through Add, so duplicate names in the XML throw as they do
				// in Add.
				if (value!=null) {
					for (int i=0; i<value.Length; i++) {
						Add (value[i]);
					}
				}
			}
		}

		[XmlIgnore]
		public ICollection<PropertyGroup> Values {
			get {
				// The dictionary's live value collection, so later adds show up in it.
				return m_items.Values;
			}
		}

		[XmlElement("DefaultGroupName")]
		public String DefaultGroupName {
			get { return m_defaultGroupName; }
			set { m_defaultGroupName = value; }
		}

		[XmlIgnore]
		public PropertyGroup DefaultGroup {
			get {
				PropertyGroup group = null;
				// Looks only at the upper-cased group name, not at external names; null when the
				// name is unset or not found.
				if(!String.IsNullOrEmpty(m_defaultGroupName)) {
					string key = m_defaultGroupName.ToUpper();
					if(m_items.ContainsKey(key)) group = m_items[key];
				}
				return group;
				}
	}
	
	}
	
	
}
