/*
 * Enums choosing a compression algorithm and a compression level.
 */
namespace blowery.Web.HttpModules
{
	public enum CompressionTypes
	{
		Deflate,
		GZip
	}

	public enum CompressionLevels
	{
		Normal,
		High,
		Low
	}
}
