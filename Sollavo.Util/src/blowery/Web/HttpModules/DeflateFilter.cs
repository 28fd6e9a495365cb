/*
 * Response filter that raw-deflates everything written to it into the wrapped stream, choosing the
 * SharpZipLib deflater level from the configured compression level.
 */
using System.IO;
using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

namespace blowery.Web.HttpModules
{
	public class DeflateFilter: HttpCompressingFilter
	{
		private DeflaterOutputStream m_stream;

		public DeflateFilter( Stream baseStream )
			: this( baseStream, CompressionLevels.Normal )
		{
		}

		public DeflateFilter(Stream baseStream, CompressionLevels compressionLevel)
			: base( baseStream, compressionLevel )
		{
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			// The compressor is created lazily on the first Write, so a response with no body
			// produces no compressed data at all.
			if( m_stream == null )
			{
				Deflater deflater;

				switch( CompressionLevel )
				{
					case CompressionLevels.High:
						// The true argument asks SharpZipLib for raw deflate data without the zlib
						// header and checksum.
						deflater = new Deflater( Deflater.BEST_COMPRESSION,
						   true );
						break;

					case CompressionLevels.Low:
						deflater = new Deflater( Deflater.BEST_SPEED,
						   true );
						break;

					case CompressionLevels.Normal:
					default:
						deflater = new Deflater( Deflater.DEFAULT_COMPRESSION,
						   true );
						break;
				}

				m_stream = new DeflaterOutputStream( BaseStream, deflater );
			}

			m_stream.Write(buffer, offset, count );
		}

		public override string NameOfContentEncoding
		{
			get { return "deflate"; }
		}

		public override void Close()
		{
			// Finish writes the remaining compressed data and the end of the stream before
			// base.Close closes the sink; skipping it would leave the output truncated.
			if( m_stream != null )
			{
				m_stream.Finish();
			}
			base.Close();
		}
	}
}
