using System.Collections;
using System.Drawing;

namespace Sollavo.Util.Layout
{
	/// <summary>
	/// Defines the signature for a container that manages layout for an arbitrary number
	/// of <see cref="ILayoutable"/> objects.
	/// </summary>
	public interface ILayout
	{
		/// <summary>
		/// Lays out all contained <see cref="ILayoutable"/> objects
		/// </summary>
		void layout();
		
		#region document editor support
		
		/// <summary>
		/// Obtains the collection of objects that may be laid out in this <see cref="ILayout"/>
		/// </summary>
		/// <returns></returns>
		ICollection getLayoutableObjects();

		/// <summary>
		/// Adds an <see cref="ILayoutable"/> 
		/// </summary>
		/// <param name="layoutable"></param>
		void addLayoutable(ILayoutable layoutable);

		/// <summary>
		/// Removes an  <see cref="ILayoutable"/>
		/// </summary>
		/// <param name="layoutable"></param>
        /// <returns>true if the removal was successful</returns>
		bool removeLayoutable(ILayoutable layoutable);

		/// <summary>
		/// Whether the given layoutable may be added to the  <see cref="ILayout"/>
		/// </summary>
		/// <param name="layoutable"></param>
		bool canAddLayoutable(ILayoutable layoutable);
		
		/// <summary>
		/// Obtains the preferred size for a given <see cref="ILayoutable"/> within this <see cref="ILayout"/>
		/// </summary>
		/// <param name="layoutable"></param>
		/// <returns></returns>
		Size getPreferredLayoutableSize(ILayoutable layoutable);

        /// <summary>
        /// Removes all items from the layout.
        /// </summary>
        void removeAllLayoutable();
		#endregion

	}
}
