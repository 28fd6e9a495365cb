using System.Drawing;

namespace Sollavo.Util.Layout
{
	/// <summary>
	/// An <see cref="ILayout"/> that will allow items to be dragged and moved.  Only certain portions of an item may actually
	/// be dragged.
	/// 
	/// -Will allow any number of items to be placed and dragged around, with the ability to be laid out in a wide yet restricted width.
	/// -The fixed-width limit is useful when the layouts in question are in place so that items cannot flow past the given width.
	/// 
	/// </summary>
	public interface IInteractiveLayout : ILayout
	{
        /// <summary>
        /// Whether the layoutable can be moved to the given point
        /// </summary>
        /// <param name="layoutable"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        bool canMoveLayoutableTo(ILayoutable layoutable, Point to);

        /// <summary>
        /// Move the given item to the given point
        /// </summary>
        /// <param name="layoutable"></param>
        /// <param name="to"></param>
        void moveLayoutableTo(ILayoutable layoutable, Point to);

    }
}
