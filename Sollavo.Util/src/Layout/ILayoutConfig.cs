using System;

namespace Sollavo.Util.Layout
{
	/// <summary>
	/// Defines the type used to store a layout configuration.
	/// </summary>
	public interface ILayoutConfig : ICloneable
	{
		/// <summary>
		/// Provides a way to manage and identify various <see cref="ILayout"/>  configurations
		/// used within a given document, client, or container.
		/// </summary>
		string Name { get;set;}

		/// <summary>
		/// The width of the layout
		/// </summary>
		int Width { get;set;}

		/// <summary>
		/// The height of the layout
		/// </summary>
		int Height { get;set;}
		
		/// <summary>
		/// The contained layout
		/// </summary>
		ILayout Layout {get;}

		/// <summary>
		/// Copy the properties of another <see cref="ILayoutConfig"/> into this one
		/// </summary>
		/// <param name="other"></param>
		void copyFrom(ILayoutConfig other);

		/// <summary>
		/// Initialise this <see cref="ILayoutConfig"/> from the given xml string
		/// </summary>
		/// <param name="xml"></param>
		void initialiseFromXml(string xml);

		/// <summary>
		/// Return the xml for this <see cref="ILayoutConfig"/>
		/// </summary>
		/// <returns></returns>
		string toXml();
	}
}
