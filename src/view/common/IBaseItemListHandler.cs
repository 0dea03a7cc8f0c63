using UnityEngine;

namespace view.common {
	/// <summary>
	/// Data source of an ItemList: how many items the list with this id shows.
	/// </summary>
	public interface IBaseItemListHandler {
		int getListItemCount (int listId);
	}

	/// <summary>
	/// A data source that makes a new object for each item.
	/// </summary>
	public interface IItemListHandler : IBaseItemListHandler {
		GameObject getListItem (int listId, int index);
	}

	/// <summary>
	/// A data source that refills a recycled object (null when a new one is needed) for the item at index.
	/// </summary>
	public interface IItemListRecycleHandler : IBaseItemListHandler {
		GameObject getListItem (int listId, int index, GameObject itemWillUpdate);
	}
}
