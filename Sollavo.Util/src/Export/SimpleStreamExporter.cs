/*
 * Copies a stream's text to a writer line by line without parsing it, then closes the source
 * stream.
 */
using System;
using System.IO;

namespace Sollavo.Util.Export
{
	/// <summary>
	/// Avoids the overhead of reserializing a stream.
	/// </summary>
	public class SimpleStreamExporter : IExporter
	{
		private StreamReader	m_reader;

		public SimpleStreamExporter(Stream streamIn)
		{
			m_reader = new StreamReader(streamIn);
		}

		public void export(TextWriter writer)
		{
			string	line;
			// ReadLine drops line terminators and WriteLine adds the writer's own, so line endings
			// follow the writer.
			while ((line = m_reader.ReadLine()) != null)
			{
				writer.WriteLine(line);
			}
			m_reader.BaseStream.Close();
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
