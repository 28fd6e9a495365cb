// Sollavo.Util.HeatMap.HeatMapDefinition.cs
//
using System;
using System.Drawing;
using System.Xml.Serialization;

namespace Sollavo.Util.HeatMap
{
	/// <summary>
	/// Summary description for HeatMapDefinition.
	/// </summary>
	/// <remarks>
	/// Represents the state of the Heat Map.
	/// </remarks>
	[Serializable]
	public class HeatMapDefinition : ICloneable
	{
		/// <summary>
		/// Empty means no size property was chosen; getSizeProperty then falls back to the default
		/// size metric.
		/// </summary>
		private string m_sizePropertyName = string.Empty;
		private string m_colorPropertyName = string.Empty;
		private string m_minColorName = "Green";
		private string m_maxColorName = "Red";
		/// <summary>
		/// Percentage, e.g. 20 means the max color is reached at a 20% change. Serialized as
		/// "ColorRangevalue", so renaming the element breaks saved files.
		/// </summary>
		private int m_colorRangeValue = 20; // only %20 change for the highest color

		private HeatMapConfig m_heatMapConfig;
		private HeatMapProperty[] m_heatMapProperties;
		private HeatMapProperty m_sizeProperty;
		private HeatMapProperty m_colorProperty;

		private string m_keyName = string.Empty;
		private object m_key;

		public HeatMapDefinition()
		{
		}

		[XmlElement("MinColor")]
		public string MinColorName
		{
			get { return m_minColorName; }
			set { m_minColorName = value; }
		}

		[XmlElement("MaxColor")]
		public string MaxColorName
		{
			get { return m_maxColorName; }
			set { m_maxColorName = value; }
		}

		[XmlElement("ColorRangevalue")]
		public int ColorRangeValue
		{
			get { return m_colorRangeValue; }
			set { m_colorRangeValue = value; }
		}
		
		/// <summary>
		/// Gets and sets the name of the size property.
		/// </summary>
		/// <remarks>
		/// Note that it is safe to change the size property name.
		/// It simply invalidates the cached size property.
		/// </remarks>
		[XmlElement("SizeProperty")]
		public string SizePropertyName
		{
			set
			{
				m_sizePropertyName = value;
				m_sizeProperty = null;
			}
			get
			{
				return m_sizePropertyName;
			}
		}

		/// <summary>
		/// Gets and sets the name of the color property.
		/// </summary>
		[XmlElement("ColorProperty")]
		public string ColorPropertyName
		{
			set
			{
				m_colorPropertyName = value;
				m_colorProperty = null;
			}
			get { return m_colorPropertyName; }
		}

		[XmlElement("KeyName")]
		public string KeyName
		{
			get { return m_keyName; }
			set { m_keyName = value; }
		}


		/// <summary>
		/// Gets and sets the HeatMapConfig to which this HeatMapDefinition belongs.
		/// </summary>
		[XmlIgnore()]
		public HeatMapConfig HeatMapConfig
		{
			get { return m_heatMapConfig; }
			set { m_heatMapConfig = value; }
		}

		/// <summary>
		/// Gets and sets the Properties to be used in this HeatMapDefinition.
		/// </summary>
		/// <remarks>
		/// If this value is not explicitly set, then 
		/// the property values for the containing HeatMapConfig are used.
		/// </remarks>
		[XmlIgnore()]
		public HeatMapProperty[] Properties
		{
			get
			{
				if (m_heatMapProperties == null)
				{
					// Throws NullReferenceException if neither own properties nor a HeatMapConfig
					// have been set.
					return m_heatMapConfig.HeatMapProperties;
				}
				else
				{
					return m_heatMapProperties;
				}
			}
			set { m_heatMapProperties = value; }
		}

		/// <summary>
		/// Gets and sets the System.Drawing.Color used for the minimum color value.
		/// </summary>
		[XmlIgnore()]
		public Color MinColor
		{
			// Stores only the color name; MinColor reads it back through Color.FromName, so a
			// color with no known name will not read back as the same color.
			set { m_minColorName = value.Name; }
			get { return Color.FromName(m_minColorName); }
		}

		/// <summary>
		/// Gets and sets the System.Drawing.Color used for the maximum color value.
		/// </summary>
		[XmlIgnore()]
		public Color MaxColor
		{
			set { m_maxColorName = value.Name; }
			get { return Color.FromName(m_maxColorName); }
		}

		/// <summary>
		/// Gets and sets the HeatMapProperty for the color.
		/// </summary>
		[XmlIgnore()]
		public HeatMapProperty ColorProperty
		{
			set
			{
				m_colorProperty = value;
				// Keeps the name in step with the cached property so XML serialization writes the
				// same choice.
				m_colorPropertyName = value != null ? value.Name : string.Empty;
			}
			get
			{
				// Lazily resolved; a null result is not cached, so lookup repeats on every get
				// until a property is found.
				if (m_colorProperty == null)
				{
					m_colorProperty = getColorProperty();
				}

				return m_colorProperty;
			}
		}

		/// <summary>
		/// Gets and sets the HeatMapProperty for the size.
		/// </summary>
		[XmlIgnore()]
		public HeatMapProperty SizeProperty
		{
			set
			{
				m_sizeProperty = value;
				m_sizePropertyName = value != null ? value.Name : string.Empty;
			}
			get
			{
				if (m_sizeProperty == null)
				{
					m_sizeProperty = getSizeProperty();
				}

				return m_sizeProperty;
			}
		}

		/// <summary>
		/// Gets and sets the key.
		/// </summary>
		[XmlIgnore()]
		public object Key
		{
			set
			{
				m_key = value;
				// KeyName is the serialized form; Key is rebuilt from it through
				// DateRangePeriod.Parse when not set.
				m_keyName = m_key != null ? m_key.ToString() : string.Empty;
			}
			get
			{
				// Resolved on first read from KeyName or the default change period, then cached.
				if (m_key == null)
				{
					m_key = getDefaultKey();
				}

				return m_key;
			}
		}

		/// <summary>
		/// Gets the metric ranges, in the form of percentages, for colour.
		/// </summary>
		[XmlIgnore()]
		public int[] ColorMetricRanges { get { return m_heatMapConfig.HeatMapColourMetricRanges; } }

		/// <summary>
		/// Gets the min colours.
		/// </summary>
		[XmlIgnore()]
		public Color[] MinColors { get { return m_heatMapConfig.HeatMapMinColors; } }

		/// <summary>
		/// Gets the max colors.
		/// </summary>
		[XmlIgnore()]
		public Color[] MaxColors { get { return m_heatMapConfig.HeatMapMaxColors; } }

		/// <summary>
		/// Gets the change periods of the containing HeatMapConfig.
		/// </summary>
		[XmlIgnore()]
		public ChangePeriod[] ChangePeriods { get { return m_heatMapConfig.ChangePeriods; } }

		/// <summary>
		/// Looks up by name first, then takes the first property marked both size metric and
		/// default. Returns null if none match.
		/// </summary>
		private HeatMapProperty getSizeProperty()
		{
			HeatMapProperty prop = null;

			// If the size property name was set, look for the matching
			// HeatMapProperty. If this value is not set, or if the chosen
			// property can not be found, then find the default
			// size HeatMapProperty.

			if (m_sizePropertyName != string.Empty)
				prop = (HeatMapProperty)Sollavo.Util.Properties.BaseProperty.FindByName(m_sizePropertyName, Properties);

			if (prop == null)
			{
				for (int i = 0; i < Properties.Length; i++)
				{
					// m_sizeProperty is always null here when called from the getter, so that
					// check never blocks a match.
					if (Properties[i].IsSizeMetric && Properties[i].Default && m_sizeProperty == null)
					{
						prop = Properties[i];
						// Rewrites the stored name to the default, so a missing name is replaced
						// and saved on the next serialization.
						m_sizePropertyName = prop.Name;
						break;
					}
				}
			}

			return prop;
		}

		/// <summary>
		/// Same rules as getSizeProperty, using the colour metric flag.
		/// </summary>
		private HeatMapProperty getColorProperty()
		{
			HeatMapProperty prop = null;

			// If the color property name was set, look for the matching
			// HeatMapProperty. If this value is not set, or if the chosen
			// property can not be found, then find the default
			// color HeatMapProperty.

			if (m_colorPropertyName != string.Empty)
				prop = (HeatMapProperty)Sollavo.Util.Properties.BaseProperty.FindByName(m_colorPropertyName, Properties);

			if (prop == null)
			{
				for (int i = 0; i < Properties.Length; i++)
				{
					if (Properties[i].IsColourMetric && Properties[i].Default && m_colorProperty == null)
					{
						prop = Properties[i];
						m_colorPropertyName = prop.Name;
						break;
					}
				}
			}

			return prop;
		}

		private object getDefaultKey()
		{
			// Checks empty before null; both fall back to the change periods.
			if (KeyName == string.Empty || KeyName == null)
			{
				foreach (ChangePeriod changePeriod in ChangePeriods)
				{
					// No break: if several periods are marked default, the last one wins. If none
					// is, KeyName stays empty and is still parsed.
					if (changePeriod.Default) KeyName = changePeriod.PeriodName;
				}
			}

			return Sollavo.Util.BaseTypes.DateRangePeriod.Parse(KeyName);
		
		}

		#region ICloneable Members

		public object Clone()
		{
			// Key and KeyName are not copied, so the clone resolves its own default key.
			// Properties set on this instance are not copied either.
			return new HeatMapDefinition()
			{
				HeatMapConfig = this.HeatMapConfig,
				SizeProperty = this.SizeProperty,
				ColorProperty = this.ColorProperty,
				MinColor = this.MinColor,
				MaxColor = this.MaxColor,
				ColorRangeValue = this.ColorRangeValue
			};
		}


		#endregion

		/// <summary>
		/// Shared mutable instance with no HeatMapConfig; reading its config-backed members throws.
		/// </summary>
		public static readonly HeatMapDefinition Default = new HeatMapDefinition();
	}
}
