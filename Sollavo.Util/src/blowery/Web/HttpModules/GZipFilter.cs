/*
 * Response filter that gzips everything written to it into the wrapped stream, always at the
 * Normal level.
 */
using System.IO;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

namespace blowery.Web.HttpModules
{
	public class GZipFilter : HttpCompressingFilter
	{
		private GZipOutputStream m_stream;

		public GZipFilter( Stream baseStream )
			: base( baseStream, CompressionLevels.Normal )
		{
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			if( m_stream == null )
			{
				// Created on the first Write only, so an empty response gets no gzip header or
				// trailer.
				m_stream = new GZipOutputStream( BaseStream );
			}
			m_stream.Write(buffer, offset, count );
		}

		public override string NameOfContentEncoding
		{
			get { return "gzip"; }
		}

		public override void Close()
		{
			if( m_stream != null )
			{
				m_stream.Finish();
			}
			base.Close();
		}
	}
}
