/*
 * Defines an XML-serialisable chart style model. ChartStyleConfig holds a collection of ChartStyle
 * objects, each with collections of chart-area styles (which hold axis styles), series styles and
 * legend styles. Every collection defined here stores items in a private dictionary keyed by the
 * upper-cased Name, so Find is case-insensitive. Each exposes its items to XmlSerializer as an
 * array property whose setter rebuilds the dictionary through Add. The chart-area, legend and
 * chart-style collections give unnamed items a generated numbered name. ChartStyle converts itself
 * to and from an XML string, and ChartStyleConfig keeps one static instance set up by initConfig.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using Sollavo.Util;

namespace Sollavo.Util.Charts.ChartStyle
{
	[XmlRoot("AxisStyle")]
	public class AxisStyle
	{
		private string m_name = string.Empty;

		/// <summary>
		/// A style read from XML without a StartFromZero element keeps true.
		/// </summary>
		private bool m_startFromZero = true;

		public AxisStyle()
		{
		}

		[XmlAttribute("Name")]
		public string Name
		{
			get
			{
				return m_name;
			}
			set
			{
				m_name = value;
			}
		}
		public bool StartFromZero
		{
			get
			{
				return m_startFromZero;
			}
			set
			{
				m_startFromZero = value;
			}
		}
	}
	/// <summary>
	/// Keyed by upper-cased Name, so "yAxis" and "YAXIS" are the same entry and adding both throws
	/// from Dictionary.Add.
	/// </summary>
	[XmlInclude(typeof(AxisStyle))]
	public class AxisStyleCollection<T> where T : AxisStyle
	{
		Dictionary<string, T> m_items = new Dictionary<string, T>();

		public AxisStyleCollection()
		{
		}

		public void Add(T axisStyle)
		{
			// Unlike the other collections here, no name is generated: an empty Name is stored
			// under the empty key, and a null Name throws on ToUpper.
			m_items.Add(axisStyle.Name.ToUpper(), axisStyle);
		}

		/// <summary>
		/// Returns null (the default of T) when nothing matches; name must be non-null.
		/// </summary>
		public T Find(string name)
		{
			string findKey = name.ToUpper();
			if (m_items.ContainsKey(findKey))
			{
				return m_items[findKey];
			}
			else
			{
				return default(T);
			}
		}

		/// <summary>
		/// XmlSerializer reads this array to write the items, in the dictionary's enumeration
		/// order. It assigns a whole new array when reading XML.
		/// </summary>
		[XmlElement(ElementName = "AxisStyle")]
		public T[] AxisStyles
		{
			get
			{
				T[] result = new T[m_items.Count];
				int i = 0;
				foreach (T style in m_items.Values)
				{
					result[i++] = style;
				}
				return result;
			}
			// Discards current items and re-adds each one, so duplicate names in the XML make
			// deserialisation fail.
			set
			{
				m_items = new Dictionary<string, T>();
				if (value != null)
				{
					for (int i = 0; i < value.Length; i++)
					{
						this.Add(value[i]);
					}
				}
			}
		}		[XmlIgnore]
		public int Count
		{
			get
			{
				if (m_items != null)
				{
					return m_items.Count;
				}
				else
				{
					return 0;
				}
			}
		}
	}
	/// <summary>
	/// Colours and gradient type are plain strings, with no parsing or checks here. AxisStyles
	/// stays null unless set or present in the XML.
	/// </summary>
	[XmlInclude(typeof(AxisStyle))]
	public class ChartAreaStyle
	{
		string m_name;
		string m_backgroundColour;
		string m_backgroundGradientEndColour;
		string m_backgroundGradientType;
		AxisStyleCollection<AxisStyle> m_axisStyles;

		public ChartAreaStyle()
		{
		}
		public string Name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		[XmlElement("BackgroundColour")]
		public string BackgroundColour
		{
			get
			{
				return m_backgroundColour;
			}
			set
			{
				m_backgroundColour = value;
			}
		}

		[XmlElement("BackgroundGradientEndColour")]
		public string BackgroundGradientEndColour
		{

			get
			{
				return m_backgroundGradientEndColour;
			}

			set
			{
				m_backgroundGradientEndColour = value;
			}
		}

		[XmlElement("BackgroundGradientType")]
		public string BackgroundGradientType
		{
			get
			{
				return m_backgroundGradientType;
			}
			set
			{
				m_backgroundGradientType = value;
			}
		}
		[XmlElement("AxisStyles")]
		public AxisStyleCollection<AxisStyle> AxisStyles
		{
			get
			{
				return m_axisStyles;
			}
			set
			{
				m_axisStyles = value;
			}
		}
	}
	[XmlInclude(typeof(ChartAreaStyle))]
	public class ChartAreaStyleCollection<T> where T : ChartAreaStyle
	{
		private const string GENERATED_NAME_PREFIX = "ChartArea_";
		/// <summary>
		/// Shared by all unnamed adds and only ever increases; replacing the ChartAreaStyles array
		/// does not reset it.
		/// </summary>
		private int m_generatedNameSuffix = 1;
		Dictionary<string, T> m_items = new Dictionary<string, T>();

		public ChartAreaStyleCollection()
		{
		}

		/// <summary>
		/// An item with a null or empty Name gets "ChartArea_N", written back onto the item before
		/// it is stored, so it serialises under that name.
		/// </summary>
		public void Add(T chartAreaStyle)
		{

			if (chartAreaStyle.Name == null || chartAreaStyle.Name == "")
			{
				// Skips taken suffixes case-insensitively. For example, if "chartarea_1" is
				// already present, the first unnamed area becomes "ChartArea_2".
				while (m_items.ContainsKey((GENERATED_NAME_PREFIX + m_generatedNameSuffix.ToString()).ToUpper()))
				{
					m_generatedNameSuffix++;
				}
				chartAreaStyle.Name = GENERATED_NAME_PREFIX + m_generatedNameSuffix.ToString();
			}
			// Explicitly named duplicates, differing only in case or not, throw from
			// Dictionary.Add.
			m_items.Add(chartAreaStyle.Name.ToUpper(), chartAreaStyle);
		}

		public T Find(string name)
		{

			string findKey = name.ToUpper();
			if (m_items.ContainsKey(findKey))
			{
				return m_items[findKey];
			}
			else
			{
				return default(T);
			}
		}

		[XmlElement(ElementName = "ChartAreaStyle")]
		public T[] ChartAreaStyles
		{

			get
			{
				T[] result = new T[m_items.Count];
				int i = 0;
				foreach (T style in m_items.Values)
				{
					result[i++] = style;
				}
				return result;
			}
			// Re-adding through Add means unnamed areas in the XML get generated names while being
			// read.
			set
			{
				m_items = new Dictionary<string, T>();
				if (value != null)
				{
					for (int i = 0; i < value.Length; i++)
					{
						this.Add(value[i]);
					}
				}
			}
		}		[XmlIgnore]
		public int Count
		{
			get
			{
				if (m_items != null)
				{
					return m_items.Count;
				}
				else
				{
					return 0;
				}
			}
		}
	}
	[XmlInclude(typeof(FontStyle))]
	public class ChartLegendStyle
	{
		/// <summary>
		/// Name of another legend style in the same collection; Find checks it but does not merge
		/// its values.
		/// </summary>
		string m_parentStyle;
		FontStyle m_titleFontStyle;
		FontStyle m_fontStyle;
		string m_backgroundColour;
		string m_backgroundGradientType;
		string m_backgroundGradientEndColour;

		string m_name = "";
		/// <summary>
		/// Legend styles read without Enabled or Name attributes get true and an empty name.
		/// </summary>
		bool m_enabled = true;

		public ChartLegendStyle()
		{

		}

		[XmlAttribute("Name")]
		public string Name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		[XmlAttribute("Enabled")]
		public bool Enabled
		{
			get { return m_enabled; }
			set { m_enabled = value; }
		}
		[XmlAttribute("ParentStyle")]
		public string ParentStyle
		{
			get
			{
				return m_parentStyle;
			}
			set
			{
				m_parentStyle = value;
			}
		}
		[XmlElement("TitleFontStyle")]
		public FontStyle TitleFontStyle
		{
			get
			{
				return m_titleFontStyle;
			}
			set
			{
				m_titleFontStyle = value;
			}
		}
		[XmlElement("FontStyle")]
		public FontStyle FontStyle
		{
			get
			{
				return m_fontStyle;
			}
			set
			{
				m_fontStyle = value;
			}
		}
		[XmlElement("BackgroundColour")]
		public string BackgroundColour
		{
			get
			{
				return m_backgroundColour;
			}
			set
			{
				m_backgroundColour = value;
			}
		}
		[XmlElement("BackgroundGradientType")]
		public string BackgroundGradientType
		{
			get
			{
				return m_backgroundGradientType;
			}
			set
			{
				m_backgroundGradientType = value;
			}
		}
		[XmlElement("BackgroundGradientEndColour")]
		public string BackgroundGradientEndColour
		{

			get
			{
				return m_backgroundGradientEndColour;
			}

			set
			{
				m_backgroundGradientEndColour = value;
			}
		}
	}
	[XmlInclude(typeof(ChartLegendStyle))]
	public class ChartLegendStyleCollection<T> where T : ChartLegendStyle
	{
		private const string GENERATED_NAME_PREFIX = "ChartLegendStyle_";

		private int m_generatedNameSuffix = 1;

		Dictionary<string, T> m_items = new Dictionary<string, T>();

		public ChartLegendStyleCollection()
		{
		}

		/// <summary>
		/// Same naming rule as the area collection, with the prefix "ChartLegendStyle_".
		/// </summary>
		public void Add(T chartLegendStyle)
		{
			if (chartLegendStyle.Name == null || chartLegendStyle.Name == "")
			{
				while (m_items.ContainsKey((GENERATED_NAME_PREFIX + m_generatedNameSuffix.ToString()).ToUpper()))
				{
					m_generatedNameSuffix++;
				}
				chartLegendStyle.Name = GENERATED_NAME_PREFIX + m_generatedNameSuffix.ToString();
			}

			m_items.Add(chartLegendStyle.Name.ToUpper(), chartLegendStyle);
		}

		/// <summary>
		/// Returns null for an unknown name. If the found item's ParentStyle names an existing
		/// entry, both go to getDerivedVersion, whose result is returned; a ParentStyle that is
		/// missing from the collection is ignored.
		/// </summary>
		public T Find(string name)
		{
			string findKey = name.ToUpper();
			T foundItem = default(T);
			if (m_items.ContainsKey(findKey))
			{
				foundItem = m_items[findKey];
				if (foundItem.ParentStyle != null && foundItem.ParentStyle.Length > 0 && m_items.ContainsKey(foundItem.ParentStyle.ToUpper()))
				{
					foundItem = this.getDerivedVersion(m_items[foundItem.ParentStyle.ToUpper()], foundItem);
				}
			}
			return foundItem;
		}
		[XmlElement(ElementName = "ChartLegendStyle")]
		public T[] ChartLegendStyles
		{
			get
			{
				T[] result = new T[m_items.Count];
				int i = 0;
				foreach (T style in m_items.Values)
				{
					result[i++] = style;
				}
				return result;
			}
			set
			{
				m_items = new Dictionary<string, T>();
				if (value != null)
				{
					for (int i = 0; i < value.Length; i++)
					{
						this.Add(value[i]);
					}
				}
			}
		}		[XmlIgnore]
		public int Count
		{
			get
			{

				if (m_items != null)
				{
					return m_items.Count;
				}
				else
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// Returns child as given; parent is not read.
		/// </summary>
		protected T getDerivedVersion(T parent, T child)
		{
			return child;
		}
	}

	/// <summary>
	/// Each section collection and TitleFont stays null unless set, or present in the XML being
	/// read.
	/// </summary>
	[XmlInclude(typeof(FontStyle))]
	[XmlInclude(typeof(SeriesStyle))]
	[XmlInclude(typeof(SeriesStyleCollection<SeriesStyle>))]
	[XmlInclude(typeof(ChartLegendStyle))]
	/// <summary>
	/// A serialisable class that represents an individual chart style.
	/// </summary>
	public class ChartStyle
	{
		private string m_name = "";
		string m_parentStyle;
		private int m_authID;
		string m_fileType;
		FontStyle m_titleFont;

		string m_backgroundColour;
		string m_backgroundGradientEndColour;
		string m_backgroundGradientType;

		ChartAreaStyleCollection<ChartAreaStyle> m_chartAreaStyles;
		SeriesStyleCollection<SeriesStyle> m_seriesStyles;
		ChartLegendStyleCollection<ChartLegendStyle> m_chartLegendStyles;


		
		/// <summary>
		/// Initializes a new instance of the ChartStyle class.
		/// </summary>
		public ChartStyle()
		{
			// Nothing to do in constructor
		}

		[XmlAttribute("Name")]
		public string Name
		{
			get
			{
				return m_name;
			}
			set
			{
				m_name = value;
			}
		}
		[XmlAttribute("ParentStyle")]
		public string ParentStyle
		{
			get
			{
				return m_parentStyle;
			}
			set
			{
				m_parentStyle = value;
			}
		}
		/// <summary>
		/// Excluded from XML, so ToXml does not write it and a style from FromXml has 0.
		/// </summary>
		[XmlIgnore]
		public int AuthID
		{
			get
			{
				return m_authID;
			}
			set
			{
				m_authID = value;
			}
		}
		[XmlElement("FileType")]
		public string FileType
		{
			get
			{
				return m_fileType;
			}
			set
			{
				m_fileType = value;
			}
		}
		[XmlElement("TitleFont")]
		public FontStyle TitleFont
		{
			get
			{
				return m_titleFont;
			}
			set
			{
				m_titleFont = value;
			}
		}

		[XmlElement("ChartAreaStyles")]
		public ChartAreaStyleCollection<ChartAreaStyle> ChartAreaStyles
		{
			get
			{
				return m_chartAreaStyles;
			}
			set
			{
				m_chartAreaStyles = value;
			}
		}

		[XmlElement("SeriesStyles")]
		public SeriesStyleCollection<SeriesStyle> SeriesStyles
		{
			get
			{
				return m_seriesStyles;
			}
			set
			{
				m_seriesStyles = value;
			}
		}
		[XmlElement("ChartLegendStyles")]
		public ChartLegendStyleCollection<ChartLegendStyle> ChartLegendStyles
		{

			get
			{
				return m_chartLegendStyles;
			}

			set
			{
				m_chartLegendStyles = value;
			}
		}
		[XmlElement("BackgroundColour")]
		public string BackgroundColour
		{

			get
			{
				return m_backgroundColour;
			}

			set
			{
				m_backgroundColour = value;
			}
		}
		[XmlElement("BackgroundGradientEndColour")]
		public string BackgroundGradientEndColour
		{

			get
			{
				return m_backgroundGradientEndColour;
			}

			set
			{
				m_backgroundGradientEndColour = value;
			}
		}
		[XmlElement("BackgroundGradientType")]
		public string BackgroundGradientType
		{
			get
			{
				return m_backgroundGradientType;
			}
			set
			{
				m_backgroundGradientType = value;
			}
		}
		
		/// <summary>
		/// Serializes the current chart style object into an XML document
		/// </summary>
		/// <returns>The XML document</returns>
		public string ToXml()
		{
			// initialisation
			Type type = this.GetType();

			// Built from the runtime type, so a subclass instance is written with its own members
			// and root element.
			XmlSerializer xmlSerializer = new XmlSerializer(type);

			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			// Writing to a StringWriter makes the XML declaration report utf-16.
			System.IO.StringWriter sw = new System.IO.StringWriter(sb);

			xmlSerializer.Serialize(sw, this);
			return sb.ToString();
		}
		
		/// <summary>
		/// Reconstitutes a chart style object from an XML document
		/// </summary>
		/// <param name="xml">The XMl document</param>
		/// <param name="type">The chart style type</param>
		/// <returns>A new chart style object</returns>
		public static ChartStyle FromXml(string xml, Type type)
		{
			ChartStyle g_chartStyle = null;
			// The ?? keeps StringReader from throwing on null input; the reader is only used when
			// xml is non-empty.
			XmlTextReader objXmlReader = new XmlTextReader(new StringReader(xml ?? ""));
			// With no resolver, the reader does not load external resources that the XML refers
			// to.
			objXmlReader.XmlResolver = null;
			XmlSerializer xmlSerializer = new XmlSerializer(type);
			// Null or empty input returns null. Otherwise, type must be ChartStyle or a subclass,
			// or the cast throws.
			if (xml != null && xml.Length > 0)
			{
				g_chartStyle = (ChartStyle)xmlSerializer.Deserialize(objXmlReader);
			}
			return g_chartStyle;
		}
	}
	[XmlInclude(typeof(ChartStyle))]
	public class ChartStyleCollection<T> where T : ChartStyle
	{
		private const string GENERATED_NAME_PREFIX = "ChartStyle_";
		private int m_generatedNameSuffix = 1;
		Dictionary<string, T> m_items = new Dictionary<string, T>();

		public ChartStyleCollection()
		{
		}

		/// <summary>
		/// Same naming rule as the area collection, with the prefix "ChartStyle_".
		/// </summary>
		public void Add(T chartStyle)
		{
			if (chartStyle.Name == null || chartStyle.Name == "")
			{
				while (m_items.ContainsKey((GENERATED_NAME_PREFIX + m_generatedNameSuffix.ToString()).ToUpper()))
				{
					m_generatedNameSuffix++;
				}
				chartStyle.Name = GENERATED_NAME_PREFIX + m_generatedNameSuffix.ToString();
			}

			m_items.Add(chartStyle.Name.ToUpper(), chartStyle);
		}

		/// <summary>
		/// Same lookup as the legend collection: case-insensitive, null when absent. A found parent
		/// goes through getDerivedVersion, which returns the child unchanged.
		/// </summary>
		public T Find(string name)
		{
			string findKey = name.ToUpper();
			T foundItem = default(T);
			if (m_items.ContainsKey(findKey))
			{
				foundItem = m_items[findKey];
				if (foundItem.ParentStyle != null && foundItem.ParentStyle.Length > 0 && m_items.ContainsKey(foundItem.ParentStyle.ToUpper()))
				{
					foundItem = this.getDerivedVersion(m_items[foundItem.ParentStyle.ToUpper()], foundItem);
				}
			}
			return foundItem;
		}
		[XmlElement(ElementName = "ChartStyle")]
		public T[] ChartStyles
		{
			get
			{
				T[] result = new T[m_items.Count];
				int i = 0;
				foreach (T style in m_items.Values)
				{
					result[i++] = style;
				}
				return result;
			}
			set
			{
				m_items = new Dictionary<string, T>();
				if (value != null)
				{
					for (int i = 0; i < value.Length; i++)
					{
						this.Add(value[i]);
					}
				}
			}
		}		[XmlIgnore]
		public int Count
		{
			get
			{

				if (m_items != null)
				{
					return m_items.Count;
				}
				else
				{
					return 0;
				}
			}
		}

		protected T getDerivedVersion(T parent, T child)
		{
			return child;
		}
	}
	[XmlRoot("ChartStyleConfig")]
	[XmlInclude(typeof(ChartStyle))]
	[XmlInclude(typeof(ChartStyleCollection<ChartStyle>))]
	public class ChartStyleConfig : Sollavo.Util.Configuration.Config
	{
		/// <summary>
		/// Shared by every caller through getInstance; replaced on each initConfig call.
		/// </summary>
		private static ChartStyleConfig m_instance = null;
		ChartStyleCollection<ChartStyle> m_chartStyles;

		[XmlElement("ChartStyles")]
		public ChartStyleCollection<ChartStyle> ChartStyles
		{
			get { return m_chartStyles; }
			set { m_chartStyles = value; }
		}

		/// <summary>
		/// XmlSerializer needs a parameterless constructor to create this type when reading XML.
		/// </summary>
		public ChartStyleConfig()
		{
		}

		public ChartStyleConfig(String dirName, String fileName) : base(dirName, fileName, false, true)
		{;}

		public static ChartStyleConfig getInstance()
		{
			// Stores whatever Config.checkInstance returns for the current instance and hands that
			// back.
			m_instance = (ChartStyleConfig) Sollavo.Util.Configuration.Config.checkInstance(m_instance);
			return m_instance;
		}
		public static void initConfig(String dirName, String fileName)
		{
			// Builds a config for the directory and file, then keeps the object returned by load()
			// instead of the one just constructed.
			m_instance = new ChartStyleConfig(dirName, fileName);
			m_instance = (ChartStyleConfig) m_instance.load();
		}
	}
}
