namespace Sollavo.Util.BaseTypes
{
	/// <summary>
	/// Transfers info on an object that can be searched by name or ID
	/// </summary>
	public interface ISearchable
	{
		/// <summary>
		/// The Key corresponding to the ID of the value of a renderer
		/// </summary>
		string SearchKey { get; }

		/// <summary>
		/// The unique ID
		/// </summary>
		int Id { get; set; }

		/// <summary>
		/// The unique name
		/// </summary>
		string Name { get;}
	}

	/// <summary>
	/// Transfers info on a collection of searchable objects that can be looked up by object values
	/// </summary>
	public interface ISearchableCollection
	{
		/// <summary>
		/// finds an item by its Id, null if not found
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		ISearchable findItem(int id);

	}

}
