/*
 * Describes how a named value is labelled and formatted: display names, units, a scale factor, a
 * format string and value-type flags, with tooltip settings that fall back to the main ones when
 * unset. The getFormatted methods check the type flags, multiply by ScaleFactor and apply
 * FormatString; the static getScaledValue helpers scale the same way, with an exchange rate for
 * currency values. PropertyDefinitionList keys definitions by upper-cased full name, numbers them
 * as they are added, and finds them by that name or by any external name.
 */
using System;


using System.Xml.Serialization;
using System.Xml.Schema;
using System.Collections.Generic;

namespace Sollavo.Util.Properties {
	public class PropertyDefinition {

		private int m_id;
		private int m_resultIndex = -1;
		/// <summary>
		/// Starting empty, not null, makes Name equal to the bare name until a namespace is set.
		/// </summary>
		private string m_namespace = "";
		private string m_name;
        private string m_shortDisplayName;
		private string m_longDisplayName;
		private string m_codeName;
		private string m_description;

		private string m_units = string.Empty;
		private double m_scaleFactor = 1.0;
		private string m_formatString = string.Empty;
		private bool m_isNumericValue = true;
		private bool m_isCurrencyValue = false;
		private bool m_isDateValue = false;
		private bool m_isStringValue = false;
		private string m_classification;

		private string m_toolTipFormatString;
        /// <summary>
        /// NaN marks the tooltip scale factor as unset, since any real number, zero included, could
        /// be a deliberate factor.
        /// </summary>
        private double m_toolTipScaleFactor = Double.NaN;
        private string m_toolTipUnits;

		private bool m_ignoreFilters;
		private string m_groupTitle;
		
		private bool m_deprecated = false;

		private bool m_wrapText = true;
		
		private bool m_isDateDependent = true;
		
		private StringType m_stringType;
		
		private string[] m_groupNames;
		
		private ExternalNameList m_externalNames = new ExternalNameList();
		
		private bool m_isExplicit = false; //if true, then must be explicitly set when specifying a portfolio-specified column set

		public PropertyDefinition() {}
		public PropertyDefinition(string name, string displayName, int resultIndex){
			// The one display name fills both the short and the long display name.
			m_name = name;
			m_shortDisplayName = displayName;
			m_longDisplayName = displayName;
			m_resultIndex = resultIndex;
		}

        /// <summary>
        /// Creates a copy of the given property.
        /// </summary>
        /// <param name="other"></param>
        public PropertyDefinition(PropertyDefinition other) {
            // Id, GroupTitle, ExternalNames and IsExplicit are not copied: the copy has id 0, no
            // group title, a new empty external-name list and IsExplicit false. GroupNames is the
            // same array as in the original.
            m_resultIndex = other.m_resultIndex;
            m_namespace = other.m_namespace;
            m_name = other.m_name;
            m_shortDisplayName = other.m_shortDisplayName;
            m_longDisplayName = other.m_longDisplayName;
            m_codeName = other.m_codeName;
            m_description = other.m_description;
            m_units = other.m_units;
            m_scaleFactor = other.m_scaleFactor;
            m_formatString = other.m_formatString;
            m_isNumericValue = other.m_isNumericValue;
            m_isCurrencyValue = other.m_isCurrencyValue;
            m_isDateValue = other.m_isDateValue;
            m_isStringValue = other.m_isStringValue;
            m_classification = other.m_classification;
            m_toolTipFormatString = other.m_toolTipFormatString;
            m_toolTipScaleFactor = other.m_toolTipScaleFactor;
            m_toolTipUnits = other.m_toolTipUnits;
            m_ignoreFilters = other.m_ignoreFilters;
            m_deprecated = other.m_deprecated;
            m_stringType = other.m_stringType;
            m_wrapText = other.m_wrapText;
            m_isDateDependent = other.m_isDateDependent;
            m_groupNames = other.m_groupNames;
        }

		#region Property accessors

		[XmlIgnore]
		public int ID {
			get { return m_id; }
			set { m_id = value;}
		}

		[XmlAttribute("Namespace")]
		public string Namespace {
			get { return m_namespace; }
			set { m_namespace = value; }
		}

		[XmlAttribute("Name")]
		public string Name {
			// The namespace is prefixed with no separator, and the setter sets only the bare part:
			// with Namespace "A", setting Name to "X" reads back "AX", and assigning Name to
			// itself then gives "AAX".
			get { return m_namespace + m_name; }
			set { m_name = value; }
		}

		[XmlIgnore]
		public string NameWithoutNamespace {
			get { return m_name; }
		}
	
		public string ShortDisplayName {
			get { return m_shortDisplayName; }
			set { m_shortDisplayName = value; }
        }
        public string LongDisplayName
        {
			get { return m_longDisplayName; }
			set { m_longDisplayName = value; }
		}

		public string CodeName {
			get { 
				if(String.IsNullOrEmpty(m_codeName) && !String.IsNullOrEmpty(m_name)){
					// Derived once from the bare name and cached, so later renames do not change
					// it: "Net Yield|Adj" gives "NetYield_Adj".
					m_codeName = m_name.Replace(" ", "").Replace("|", "_");
				}
				return m_codeName;
				}
			set { m_codeName = value; }
		}

		public string Description {
			get { 
				// Only null falls back to LongDisplayName; an empty description is returned as it
				// is.
				if(m_description == null)
					return LongDisplayName;
				else
					return m_description;
			}
			set {m_description = value;}
		}
		
		public string Classification {
			get { return m_classification; }
			set {m_classification = value; }
		}	

		public string Units {
			get { return m_units; }
			set { m_units = value; }
		}

		public double ScaleFactor {
			get { return m_scaleFactor; }
			set { m_scaleFactor = value; }
		}

        public bool IsNumericValue {
        	  get { return m_isNumericValue; }
        	  set { m_isNumericValue = value; }
        }
	    
        public bool IsCurrencyValue {
			get { return m_isCurrencyValue; }
			set { m_isCurrencyValue = value; }
		}
	    
        public bool IsDateValue {
			get { return m_isDateValue; }
			set { m_isDateValue = value; }
		}
	    
        public bool IsStringValue {
			get { return m_isStringValue; }
			set { m_isStringValue = value; }
		}

		public string FormatString {
			get { return m_formatString; }
			set { m_formatString = value; }
		}
	    
		public string ToolTipFormatString {
			// A null or empty tooltip format falls back to FormatString.
			get { if (m_toolTipFormatString!=null && m_toolTipFormatString.Length>0) return m_toolTipFormatString; return m_formatString; }
			set { m_toolTipFormatString = value; }
		}

        public double ToolTipScaleFactor
        {
            // NaN, the initial value, means unset and falls back to ScaleFactor.
            get { if (Double.IsNaN(m_toolTipScaleFactor)) return m_scaleFactor; return m_toolTipScaleFactor; }
            set { m_toolTipScaleFactor = value; }
        }

        public string ToolTipUnits
        {
            // Only null falls back, so an empty string hides the units in tooltips.
            get { if (m_toolTipUnits != null) return m_toolTipUnits; return m_units; }
            set { m_toolTipUnits = value; }
        }

		public bool IgnoreFilters {
		  	get { return m_ignoreFilters; }
		  	set { m_ignoreFilters = value; }
		}

		public string GroupTitle {
			get { return m_groupTitle; }
			set { m_groupTitle = value; }
		}

		public int ResultIndex {
			get { return m_resultIndex; }
			set { m_resultIndex = value; }
		}	
		
		public bool IsDateDependent {
			get { return m_isDateDependent; }
			set { m_isDateDependent = value; }
		}

		public StringType StringType {
			get { return m_stringType; }
			set { m_stringType = value; }
		}	

		public bool WrapText {
			get { return m_wrapText; }
			set { m_wrapText = value; }
		}

		[XmlArray("Groups")]
		[XmlArrayItem("Group")]
		public string[] GroupNames {
			get { return m_groupNames; }
			set { m_groupNames = value; }
		}
		
		public ExternalNameList ExternalNames {
			get { return m_externalNames; }
			set { m_externalNames = value; }
		}
		
		[XmlAttribute("Deprecated")]
		public bool Deprecated {
			get { return m_deprecated; }
			set { m_deprecated = value; }
		}
		
		public bool IsExplicit {
			get { return m_isExplicit; }
			set { m_isExplicit = value; }
		}

		#endregion

        public string getFormattedDate(DateTime date) {
            if (!IsDateValue)
                throw new InvalidOperationException("Property is not a Date.");
            return date.ToString(FormatString);
        }
                
        public string getFormattedDouble(double value) {
            // Only the date and string flags are checked, not IsNumericValue. Value 0.05 with
            // ScaleFactor 100 and FormatString "0.00" gives "5.00".
            if (IsDateValue || IsStringValue)
                throw new InvalidOperationException("Property is not a Double.");
            return (value * ScaleFactor).ToString(FormatString);
        }
        
        public string getFormattedFloat(double value) {
            if (IsDateValue || IsStringValue)
                throw new InvalidOperationException("Property is not a Float.");
            // The product is computed in double and rounded to float before formatting.
            return ((float)(value * ScaleFactor)).ToString(FormatString);
        }
                
        public string getFormattedInt32(Int32 value) {
            if (IsDateValue || IsStringValue)
                throw new InvalidOperationException("Property is not an Int32.");
            // The scaled value is a double, and the cast truncates it toward zero: 7 with
            // ScaleFactor 0.5 gives 3.5, shown as 3.
            return ((Int32) (value * ScaleFactor)).ToString(FormatString);
        }
        
        public string getFormattedCurrency(double value, double exchangeRate) {
            if (!IsCurrencyValue)
                throw new InvalidOperationException("Property is not a Currency.");
            // Scaling comes before the exchange rate: 2 with ScaleFactor 1000 and rate 1.1 gives
            // 2200.
            double scaledValue = (value * ScaleFactor);
            scaledValue *= exchangeRate;
            return scaledValue.ToString(FormatString);
        }
        
        public virtual PropertyDefinition clone() {
			// Virtual, so a subclass can return its own type with its own fields copied.
			return new PropertyDefinition(this);
		}

		public static float getScaledValue(float val, PropertyDefinition property, bool isToolTip, float exchangeRate) {
			float scaleFactor;
			// The double factors are cast to float; the exchange rate applies to currency values
			// whether or not this is for a tooltip.
			if(isToolTip) scaleFactor = (float) property.ToolTipScaleFactor;
			else scaleFactor = (float) property.ScaleFactor;
			float scaledValue = val * scaleFactor;
			if(property.IsCurrencyValue){
				scaledValue *= exchangeRate;
			}
			return scaledValue;
		}
        
        public static double getScaledValue(double val, PropertyDefinition property, bool isToolTip, double exchangeRate) {
			double scaleFactor;
			// ToolTipScaleFactor already falls back to ScaleFactor when no tooltip factor is set.
			if(isToolTip) scaleFactor = property.ToolTipScaleFactor;
			else scaleFactor = property.ScaleFactor;
			double scaledValue = val * scaleFactor;
			if(property.IsCurrencyValue){
				scaledValue *= exchangeRate;
			}
			return scaledValue;
		}

        public override string ToString() {
            // Returns the full name, namespace included.
            return Name;
        }

	}
	
	[XmlInclude(typeof(PropertyDefinition))]
	public class PropertyDefinitionList<T> where T : PropertyDefinition {
		/*
		 * Due to a quirk in the .NET Serialization, these 3 lines must appear exactly like this!
		 * */
		[XmlElement(ElementName="Property")]
		public T[] Definitions {
				get {
								// Builds a new array each call, in the dictionary's enumeration
								// order.
								T[] definitions = new T[m_items.Count];
								int i = 0;
								foreach(T definition in m_items.Values){
										definitions[i++] = definition;
								}
								return definitions;
						}
						set {
								// clear before assigning
								m_items = new Dictionary<string, T>();
								// Re-adding through Add renumbers every definition, carrying on
								// from the last id issued rather than starting again at 1.
								if (value!=null) {
										for (int i=0; i<value.Length; i++) {
												Add (value[i]);
										}
								}
					}
			}
						[XmlAttribute("Name")]
						public string Name {
								get { return m_name; }
								set { m_name = value; }
						}
						
		private Dictionary<string, T> m_items = new Dictionary<string, T>();
		private int m_lastId = 1;
		private string m_name;
	
		public void Add(T definition) {
			// Keys are upper-cased, so names that differ only in case clash, and Dictionary.Add
			// throws ArgumentException on a duplicate. The id is assigned only after a successful
			// add, so a rejected definition uses no number.
			m_items.Add(definition.Name.ToUpper(), definition);
			// Ids start at 1 and rise by one for each definition added.
			definition.ID = m_lastId++;
		}
		
		public T Find(string name) {
			// An exact match on the upper-cased full name comes first; then every definition's
			// external names are scanned ignoring case, the first match in enumeration order wins,
			// and null means no match.
			string key = name.ToUpper();
			if(m_items.ContainsKey(key)) return m_items[key];
			
			foreach(T definition in m_items.Values) {
				foreach(ExternalName ename in definition.ExternalNames.Values) {
					if(ename.Name.Equals(key, StringComparison.CurrentCultureIgnoreCase)) 
						return definition;
				}
			}
			return null;
		}
	}
	
	/// <summary>
	/// A closed type over PropertyDefinition with no added members.
	/// </summary>
	[XmlInclude(typeof(PropertyDefinition))]
	public class PropertyDefinitionList : PropertyDefinitionList<PropertyDefinition> {
		
	}
	
}
