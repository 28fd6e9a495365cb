using System;
using System.Collections;
using System.Xml.Serialization;
using Sollavo.Util.Properties;
using System.Drawing;
using Sollavo.Util.BaseTypes;
using System.Text;

namespace Sollavo.Util.HeatMap
{
	/// <summary>
	/// A named change period, serialized through its string form.
	/// </summary>
	[Serializable]
	public class ChangePeriod 
	{
		private string m_name;
		private DateRangePeriod m_period;
		private bool m_default;

		public ChangePeriod() {}

		[XmlAttribute("name")]
		public string Name 
		{
			get { return m_name;}
			set { m_name = value; }
		}

		[XmlAttribute("period")]
		public string PeriodName 
		{
			// PeriodName is what reaches the XML; the serializer ignores Period. Parsing and
			// formatting are left to DateRangePeriod.
			get { return m_period.ToString();}
			set { m_period = DateRangePeriod.Parse(value); }
		}

		[XmlAttribute("default")]
		public bool Default
		{
			// Nothing here limits the default flag to a single period.
			get { return m_default;}
			set { m_default = value; }
		}

		[XmlIgnore]
		public DateRangePeriod Period
		{
			get { return m_period;}
			set { m_period = value; }
		}
	}

	/// <summary>
	/// This class defines a new tool bar button that will appear in the HeatMap viewer.
	/// The actual command's execution is register via HeatMapViewer.registerCommand.
	/// </summary>
	public class HeatMapCommand
	{
		private string m_name;
		private string m_displayName;
		private string m_tooltip = string.Empty;
		private bool m_enabled = true;

		/// <summary>
		/// Create a command, and specify whether or not it is initially enabled (clickable)
		/// </summary>
		/// <param name="name"></param>
		/// <param name="displayName"></param>
		/// <param name="tooltip"></param>
		/// <param name="enabled"></param>
		public HeatMapCommand(string name, string displayName, string tooltip, bool enabled)
		{
			m_name = name;
			m_displayName = displayName;
			m_tooltip = tooltip;
			m_enabled = enabled;
		}

		/// <summary>
		/// Create a commmand that is initially enabled
		/// </summary>
		/// <param name="name"></param>
		/// <param name="displayName"></param>
		/// <param name="tooltip"></param>
		public HeatMapCommand(string name, string displayName, string tooltip)
			: this(name, displayName, tooltip, true)
		{}

		/// <summary>
		/// Create a command that has no tooltip, and is initially enabled
		/// </summary>
		/// <param name="name"></param>
		/// <param name="displayName"></param>
		public HeatMapCommand(string name, string displayName)
			: this(name, displayName, string.Empty, true)
		{}

		public string Name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		public string DisplayName
		{
			get { return m_displayName; }
			set { m_displayName = value; }
		}

		public string Tooltip
		{
			get { return m_tooltip; }
			set { m_tooltip = value; }
		}

		public bool Enabled
		{
			get { return m_enabled; }
			set { m_enabled = value; }
		}
	}

	
	/// <summary>
	/// This class represents a heatMap configuration. This class is serializable so a
	/// HeatMap may be created from an XML file. Typically a server object will create 
	/// this config. and pass it to the heatMap user Control.
	/// </summary>
	[Serializable]
	[XmlInclude(typeof(PropertyDefinition))]
	[XmlInclude(typeof(BaseProperty))]
	[XmlInclude(typeof(HeatMapProperty))]
	public class HeatMapConfig  
	{
		/// <summary>
		/// Keyed by the prefixed PropertyDefinition.Name, case-sensitively; stays null until
		/// PropertyDefinitions is assigned.
		/// </summary>
		private Hashtable m_propertyDefinitions;			//hashtable of property definitions
		private HeatMapProperty[] m_heatMapProperties;		//array of heat map properties
		private ChangePeriod[] m_changePeriods;

		/// <summary>
		/// These are the default colors to display issuers relative to the median. The attributes on 
		/// the HeatMapConfig class will override these if passed in via XML.
		/// </summary>
		private Color[] m_heatMapMinColors = new Color[]{Color.Red, Color.Blue};
		/// <summary>
		/// These are the default colors to display issuers relative to the median. The attributes on 
		/// the HeatMapConfig class will override these if passed in via XML.
		/// </summary>
		private Color[] m_heatMapMaxColors = new Color[]{Color.Lime, Color.Yellow};
		/// <summary>
		/// This is the heat map metric sensitivity.  It is an array ints for creating the colour metric mesh.
		/// </summary>
		private int[] m_colourMetricRanges = new Int32[]{5,10,20};


		/// <summary>
		/// Create a heat map config. Note that all parameter design order must be
		/// specified to ensure proper serialization when using XML files.
		/// </summary>
		public HeatMapConfig(){}

		[XmlElement(ElementName="ChangePeriod")]
		public ChangePeriod[] ChangePeriods
		{
			get { return m_changePeriods; }
			set { m_changePeriods = value; }
		}

		[XmlElement(ElementName="PropertyDefinition")]
		public PropertyDefinition[] PropertyDefinitions {
			// Returns an empty array while the table is still null, since the table starts
			// null.
			get {
				if (m_propertyDefinitions == null) return new PropertyDefinition[0];
				PropertyDefinition[] definitions = new PropertyDefinition[m_propertyDefinitions.Count];
				int i = 0;
				foreach(PropertyDefinition definition in m_propertyDefinitions.Values){
					definitions[i++] = definition;
				}
				return definitions;
			}
			set {
				m_propertyDefinitions = new Hashtable();
				if (value!=null) {
					for (int i=0; i<value.Length; i++) {
						// A duplicate name throws ArgumentException.
						m_propertyDefinitions.Add(value[i].Name, value[i]);
					}
				}
				// Re-links existing heat map properties to the new definitions; a name not found
				// leaves that property's definition null.
				setDefinitions(m_heatMapProperties);
			}
		}

		[XmlElement(ElementName="HeatMapProperty")]
		public HeatMapProperty[] HeatMapProperties {
			get { return m_heatMapProperties; }
			set {
				// Links before storing, so the array is never held unlinked. A non-null array
				// needs PropertyDefinitions assigned first, because setDefinitions indexes the
				// table.
				setDefinitions(value);
				m_heatMapProperties = value;
			}
		}

		[XmlElement(ElementName="HeatMapMinColor")]
		public string[] HeatMapMinColorStrings {
			get { return getNamesFromColors(m_heatMapMinColors); }
			set {
				// A null list keeps the default colours.
				if(value != null){
					m_heatMapMinColors = getColorsFromNames(value);
				}
			}
		}

		[XmlElement(ElementName="HeatMapMaxColor")]
		public string[] HeatMapMaxColorStrings {
			get { return getNamesFromColors(m_heatMapMaxColors); }
			set {
				if(value != null){
					m_heatMapMaxColors = getColorsFromNames(value);
				}
			}
		}
	

		[XmlElement("HeatMapColourMetricRanges")]
		public string HeatMapColourMetricRangesString
		{
			get 
			{
				StringBuilder sb = new StringBuilder();
				if(null != m_colourMetricRanges) 
				{
					for(int i = 0; i < m_colourMetricRanges.Length; i++)
					{
						sb.Append(m_colourMetricRanges[i].ToString());
						if(i < m_colourMetricRanges.Length - 1)
							sb.Append(",");
					}
				}
				// The defaults produce "5,10,20"; a null array gives an empty string.
				return sb.ToString();
			}
			set
			{
				if(null != value) 
				{
					// Each piece goes through Int32.Parse, so "5, 10" works, but an empty string
					// or "5,,10" throws FormatException. Null clears the ranges.
					string[] s = value.Split(',');
					m_colourMetricRanges = new int[s.Length];
					for(int i = 0; i < s.Length; ++i) 
					{
						m_colourMetricRanges[i] = Int32.Parse(s[i]);
					}
				}
				else 
					m_colourMetricRanges = null;
			}
		}

		[XmlIgnore]
		public int[] HeatMapColourMetricRanges 
		{
			get { return m_colourMetricRanges; }
			set { m_colourMetricRanges = value; }
		}

		/// <summary>
		/// Read-only here; colours are replaced only through the string properties.
		/// </summary>
		[XmlIgnore]
		public Color[] HeatMapMinColors {
			get { 
				return m_heatMapMinColors; 
			}
		}

		[XmlIgnore]
		public Color[] HeatMapMaxColors {
			get { return m_heatMapMaxColors; }
		}

		private void setDefinitions(BaseProperty[] properties) {
			if(properties != null) {
				for(int i = 0; i < properties.Length; i++) {
					// Matching is by the property's Name and is case-sensitive.
					properties[i].PropertyDefinition = (PropertyDefinition) m_propertyDefinitions[properties[i].Name];
				}
			}
		}

		private Color[] getColorsFromNames(string[] names) {
			Color[] colors = new Color[names.Length];
			for(int i = 0; i < names.Length; i++) {
				// An unknown name does not throw; Color.FromName returns a colour with that name
				// but all components zero.
				colors[i] = Color.FromName(names[i]);
			}
			return colors;
		}

		private string[] getNamesFromColors(Color[] colors) {
			string[] names = new string[colors.Length];
			for(int i = 0; i < colors.Length; i++) {
				names[i] = colors[i].Name;
			}
			return names;
		}
	}
}
