// Sollavo.Util.HeatMap.HeatMapProperty.cs
//
using System;
using System.Xml.Serialization;
using Sollavo.Util.Properties;

namespace Sollavo.Util.HeatMap
{
	/// <summary>
	/// Summary description for HeatMapProperty.
	/// </summary>
	/// <remarks>
	/// Represents a property that can be used as the heat map size or color metric.
	/// Adds the boolean isSizeMetric property to the base class.
	/// </remarks>
	/// <seealso cref="Sollavo.Util.Properties.BaseProperty"/>
	[Serializable]
	public class HeatMapProperty : BaseProperty
	{
		/// <summary>
		/// A property is picked as a default metric only when this flag and Default are both true.
		/// </summary>
		private bool m_sizeMetric;
		private bool m_colourMetric;
		private bool m_sizeFromChildren;
		/// <summary>
		/// Defaults to true, so a property declared without nodeProperty is treated as a node
		/// property.
		/// </summary>
		private bool m_nodeProperty = true;

		public HeatMapProperty()
		{
		}

		/// <summary>
		/// Gets and sets a value which indicates whether or not this property can be used as a size metric.
		/// </summary>
		/// <remarks>
		/// The best way to set this value to true is to declare the property in
		/// a HeatMapConfig xml file.
		/// </remarks>
		[XmlAttribute("sizeMetric")]
		public bool IsSizeMetric
		{
			set { m_sizeMetric = value; }
			get { return m_sizeMetric; }
		}

		/// <summary>
		/// Gets and sets a value which indicates whether or not to use the children's
		/// property value to size the given node.
		/// </summary>
		[XmlAttribute("sizeFromChildren")]
		public bool SizeFromChildren
		{
			set { m_sizeFromChildren = value; }
			get { return m_sizeFromChildren; }
		}

		/// <summary>
		/// Gets and sets a value which indicates whether or not this property can be used as a colour metric.
		/// </summary>
		/// <remarks>
		/// The best way to set this value to true is to declare the property in
		/// a HeatMapConfig xml file.
		/// </remarks>
		[XmlAttribute("colourMetric")]
		public bool IsColourMetric
		{
			set { m_colourMetric = value; }
			get { return m_colourMetric; }
		}

		/// <summary>
		/// Gets and sets a value which indicates whether or not this is a node property or
		/// aggregated from the values of the receiving node's children.
		/// </summary>
		[XmlAttribute("nodeProperty")]
		public bool IsNodeProperty
		{
			set { m_nodeProperty = value; }
			get { return m_nodeProperty; }
		}
	}
}
