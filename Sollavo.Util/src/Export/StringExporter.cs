/*
 * Exporter that writes one fixed string, given at construction, followed by a line break each time
 * export is called.
 */
using System;
using System.IO;

namespace Sollavo.Util.Export
{
	public class StringExporter : IExporter
	{
		private string	m_exportString;

		public StringExporter(string exportString)
		{
			m_exportString = exportString;
		}

		public void export(TextWriter writer)
		{
			writer.WriteLine(m_exportString);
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
