namespace Sollavo.Util.Serialization
{
	/// <summary>
	/// <para>An enumeration describing the different serialization
	/// formats that are supported by the remoting layer.</para>
	/// </summary>
	public enum SerializedFormat
	{
		/// <summary>
		/// Indicates a binary format.
		/// </summary>
		Binary,
		/// <summary>
		/// Indicates an xml (document) format.
		/// </summary>
		Document
	}
}
