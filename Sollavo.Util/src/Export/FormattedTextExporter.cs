/*
 * Base for exporters that write indented plain text: a subclass implements export() and calls
 * beginSection, output and endSection, which prefix each line with one tab per open section. The
 * writer is set only by export(TextWriter).
 */
using System;
using System.IO;

namespace Sollavo.Util.Export
{
	public abstract class FormattedTextExporter : IExporter
	{
		private TextWriter m_writer;
		private int m_level = 0;

		public FormattedTextExporter()
		{

		}

		public void beginSection(string sectionName)
		{
			output("");
			output(sectionName);
			m_level++;
		}

		public void endSection()
		{
			m_level--;
			output("");
		}

		public void output(string item)
		{
			for (int i=0; i<m_level; i++)
			{
				m_writer.Write('\t');
			}

			m_writer.Write(item);
			m_writer.WriteLine();
		}

		public void output(string name, object value)
		{
			// value must not be null, since ToString is called on it.
			output(name + "\t" + value.ToString());
		}

		public void export(TextWriter writer)
		{
			m_writer = writer;
			export();
		}

		protected abstract void export();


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
