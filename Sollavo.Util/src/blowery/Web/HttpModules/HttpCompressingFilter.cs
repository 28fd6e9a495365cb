using System.IO;

namespace blowery.Web.HttpModules
{
	/// <summary>
	/// Adds to the output filter the content-encoding name a subclass reports and the compression
	/// level the subclass chooses at construction.
	/// </summary>
	public abstract class HttpCompressingFilter: HttpOutputFilter
	{
		private CompressionLevels _compressionLevel;

		public abstract string NameOfContentEncoding
		{
			get;
		}

		protected HttpCompressingFilter( Stream baseStream, CompressionLevels compressionLevel )
			: base( baseStream )
		{
			this._compressionLevel = compressionLevel;
		}

		protected CompressionLevels CompressionLevel
		{
			get { return this._compressionLevel; }
		}
	}
}
