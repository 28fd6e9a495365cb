namespace Sollavo.Util.BaseTypes
{
	/// <summary>
	/// Implemented by any object that has a unique name.
	/// </summary>
	public interface INamed
	{
		/// <summary>
		/// The unique name
		/// </summary>
		string Name { get;}
	}
}
