/*
 * Tracks removed items on top of SearchableCollection's key and id tables. By default, removal
 * records the item in DeletedItems, and passing false to removeItem drops it without a record.
 * clear empties both the tables and the record, while clearDeleted empties only the record.
 */
using System.Collections;

namespace Sollavo.Util.BaseTypes {
	/// <summary>
	/// This collection adds the functionality of being able to detect removed items.
	/// </summary>
	public class ModifiableCollection : SearchableCollection {
		protected ArrayList m_deletedItems = new ArrayList();


		public ModifiableCollection () {
		}

		public ICollection DeletedItems {
			get {
				return m_deletedItems;
			}
		}

		public ICollection Items {
			get {
				return m_items.Values;
			}
		}

		public void removeItem (ISearchable item, bool setAsDeleted) {
			base.removeItem(item);
			if (setAsDeleted) {
				m_deletedItems.Add(item);
			}
		}

		override public void removeItem (ISearchable item) {
			this.removeItem ( item, true );
		}

		override public void removeAllItems () {
			// Items are recorded before base.removeAllItems runs, because afterwards Items is
			// empty.
			foreach (ISearchable item in this.Items) {
				m_deletedItems.Add(item);
			}
			base.removeAllItems();
		}
		public override void clear () {
			base.clear();
			clearDeleted();
		}

		public void clearDeleted () {
			m_deletedItems.Clear();
		}
	}
}
