/*
 * Write-only Stream base for response filters. It holds the sink stream; reading, seeking and
 * length are unsupported, and Close and Flush pass straight to the sink.
 */
using System;
using System.IO;

namespace blowery.Web.HttpModules
{
	/// <summary>
	/// Write is not overridden here, so each concrete subclass must implement it.
	/// </summary>
	public abstract class HttpOutputFilter : Stream
	{
		private Stream _sink;

		protected HttpOutputFilter( Stream baseStream )
		{
			this._sink = baseStream;
		}

		protected Stream BaseStream
		{
			get { return this._sink; }
		}

		public override bool CanRead
		{
			get { return false; }
		}

		public override bool CanSeek
		{
			get { return false; }
		}

		public override bool CanWrite
		{
			// Writability is that of the sink.
			get { return _sink.CanWrite; }
		}

		public override long Length
		{
			get { throw new NotSupportedException(); }
		}

		public override long Position
		{
			get { throw new NotSupportedException(); }
			set { throw new NotSupportedException(); }
		}

		public override long Seek(long offset, SeekOrigin direction)
		{
			throw new NotSupportedException();
		}

		public override void SetLength(long length)
		{
			throw new NotSupportedException();
		}

		public override void Close()
		{
			_sink.Close();
		}

		public override void Flush()
		{
			// Only the sink is flushed; data a subclass still holds in its own compressor stays
			// there until that subclass finishes it on Close.
			_sink.Flush();
		}

		public override int Read( byte[] buffer, int offset, int count )
		{
			throw new NotSupportedException();
		}
	}
}
