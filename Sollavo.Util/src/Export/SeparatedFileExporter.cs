using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Reflection;

namespace Sollavo.Util.Export
{
	/// <summary>
	/// Writes one line per enumerated item, with the values of the chosen properties in the order
	/// they were added. Names that don't match a property of the item type are left out of both the
	/// header and the rows.
	/// </summary>
	public class SeparatedFileExporter : IExporter
	{
		ArrayList	m_exportProperties = new ArrayList();
 		Type		m_itemType;
		char		m_separator;
		bool		m_includeHeaderLine = true;
		bool		m_delimitValues = true;
		IEnumerator	m_itemEnumerator;

		public SeparatedFileExporter(Type itemType, char separator, IEnumerator itemEnumerator)
		{
			m_itemType = itemType;
			m_separator = separator;
			m_itemEnumerator = itemEnumerator;
		}

		public bool IncludeHeader
		{
			set { m_includeHeaderLine = value; }
			get { return m_includeHeaderLine; }
		}

		public bool DelimitValues
		{
			set { m_delimitValues = value; }
			get { return m_delimitValues; }
		}

		public void addProperty(string propertyName)
		{
			m_exportProperties.Add(propertyName);
		}

		/// <summary>
		/// Double quotes inside the value become single quotes before the value is wrapped, e.g.
		/// a"b is written as "a'b".
		/// </summary>
		private string escapeValue(string val)
		{
			StringBuilder	finalVal = new StringBuilder(val);
			finalVal.Replace('"', '\'');
			finalVal.Insert(0, "\"");
			finalVal.Append("\"");
			return finalVal.ToString();
		}

		public void export(TextWriter writer)
		{
			// Get a list of PropertyInfos out so that we don't have to do
			// reflection for each item - we can just pull out the values.
			//
			ArrayList	exportProperties = new ArrayList();
			bool		firstProp  = true;
			foreach (string propName in m_exportProperties)
			{
				PropertyInfo	prop = m_itemType.GetProperty(propName);
				if (prop != null)
				{
					// Write the headers.
					//
					if (m_includeHeaderLine)
					{
						if (!firstProp)
							writer.Write(m_separator);

						writer.Write(propName);
						firstProp = false;
					}

					exportProperties.Add(prop);
				}
			}

			// Write the headers.
			//
			if (m_includeHeaderLine)
			{
				writer.WriteLine();
			}
		
			// All the list items.  For each item, we'll write a list of m_separator separated
			// property values, as defined by the list of properties we added to the
			// SeparatedFileExporter earlier.
			//
			m_itemEnumerator.Reset();
			while (m_itemEnumerator.MoveNext())
			{
				object itemInstance = m_itemEnumerator.Current;

				firstProp = true;
				foreach (PropertyInfo prop in exportProperties)
				{
					object val = prop.GetValue(itemInstance, null);
					if (!firstProp)
						writer.Write(m_separator);

					// A null value leaves an empty field, but its separator is still written, so the
					// columns stay aligned.
					if (val != null)
					{
						string	finalVal = val.ToString();

						if (m_delimitValues)
						{
							finalVal = escapeValue(finalVal);
						}

						writer.Write(finalVal);
					}
					firstProp = false;
				}
				writer.WriteLine();
			}
		}



		#region IExporter Members


		public int ExportCount
		{
			get
			{
				throw new Exception("The method or operation is not implemented.");
			}
		}

		#endregion
	}
}
