using System.Drawing;

namespace Sollavo.Util.Layout
{
	/// <summary>
	/// Defines the signature for a container that is able to provide for being positioning in an <see cref="ILayout"/> 
	/// object.
	/// </summary>
	public interface ILayoutable
	{
		/// <summary>
		/// Obtains the preferred size for an <see cref="ILayoutable"/> object.
		/// </summary>
		/// <returns></returns>
		Size getPreferredSize();
		
		/// <summary>
		/// Obtains the current <see cref="ILayout"/> position for an <see cref="ILayoutable"/> object.
		/// </summary>
		/// <returns></returns>
		Point getPosition();

		/// <summary>
		/// Sets the current <see cref="ILayout"/> position for an <see cref="ILayoutable"/> object.
		/// </summary>
		/// <param name="position"></param>
		void setPosition(Point position);

		/// <summary>
		/// Indicates whether the layout item is visible or not
		/// </summary>
		bool Visible { get; set; }
	}
}
