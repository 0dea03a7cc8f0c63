/*
 * Extends ScrollRect to lay items out in a grid of fixed-size cells, getting them from
 * listDelegate. With an IItemListHandler every item is created, and showItems rebuilds them all;
 * with an IItemListRecycleHandler only enough objects for the visible rows plus spare rows are
 * made, and recycleControl refills and moves them as the content scrolls. _itemPosIndexDic maps
 * each object to the data index it shows, and setItemPosition keeps position and index in step.
 * Each FixedUpdate compares the content's y to choose the recycle direction and can auto-scroll
 * while the pointer is near an edge.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace view.common {
	public class ItemList : ScrollRect{
		public int id;
		/// <summary>
		/// Cell size for every item; set it before showItems, since row counts and recycle capacity
		/// divide by its height.
		/// </summary>
		[HideInInspector] public Vector2 fixedItemSize = new Vector2(0, 0);
		[HideInInspector] public int colmCount = 1;
		public IBaseItemListHandler listDelegate;
		/// <summary>
		/// Number of spare rows of recycled objects kept beyond those that fit in the view.
		/// </summary>
		[HideInInspector] public int showingExtraItemMultiplyToRecycle = 2;
		[HideInInspector] public bool fitContent = false;
		[HideInInspector] public bool pointerMoveActive = false;
		[HideInInspector] public float pointerMoveSpeed = 1.0f;
		/// <summary>
		/// Only y is read: the depth of the band inside the top and bottom edges where pointer
		/// auto-scroll starts.
		/// </summary>
		[HideInInspector] public Vector2 pointerMoveOffset = new Vector3(100, 100);

		private float _lastNormalizedPos;
		private List<GameObject> _allItems = new List<GameObject>();
		/// <summary>
		/// Maps each object to the data index it shows; recycleControl and getItemByIndex depend on
		/// it.
		/// </summary>
		private Dictionary<GameObject, int> _itemPosIndexDic = new Dictionary<GameObject, int>();
		private bool _isVertical;
		private bool _isHorizontal;
		private Coroutine _showItemCorou;
		private int _showingItemCount;
		private int _itemShowCapacity;
		private float _oldPosY;

		protected override void Awake(){
			base.Awake ();
			// The original axes are kept so FixedUpdate can restore them after pointer mode turns
			// vertical dragging off.
			_isVertical = vertical;
			_isHorizontal = horizontal;
		}

		protected override void OnDestroy(){
			base.OnDestroy ();
			StopAllCoroutines ();
			listDelegate = null;
			removeItems ();
		}

		public void showItems(float waitTimeForItem = 0, float posNormalize = -1){
			StopAllCoroutines ();
			var oldpos = verticalNormalizedPosition;
			calcScale ();
			// With -1 the previous scroll position is kept, except that an empty list starts at
			// the top (1).
			if (posNormalize == -1) {
				if (getAllItems ().Count == 0) {
					verticalNormalizedPosition = 1;
				} else {
					verticalNormalizedPosition = oldpos;
				}
			} else {
				verticalNormalizedPosition = posNormalize;
			}
			// Plain handlers are rebuilt from scratch; recycle handlers keep their objects, which
			// are handed back below to be refilled.
			if (listDelegate is IItemListHandler) {
				removeItems ();
			}
			_showItemCorou = StartCoroutine (showItemsCorou (waitTimeForItem));
		}

		private IEnumerator showItemsCorou(float waitTimeForItem){
			if (listDelegate is IItemListRecycleHandler) {
				// Objects needed are the rows that fit the view times the columns, plus spare
				// rows, capped at the item count: a view 500 high with items 120 high in 2 columns
				// gives 5 × 2 + 2 × 2 = 14.
				_itemShowCapacity = Mathf.CeilToInt (GetComponent<RectTransform> ().rect.height / fixedItemSize.y) * colmCount;
				_showingItemCount = _itemShowCapacity + colmCount * showingExtraItemMultiplyToRecycle;
				if (_showingItemCount > listDelegate.getListItemCount (id)) {
					_showingItemCount = listDelegate.getListItemCount (id);
				}
			} else {
				_showingItemCount = listDelegate.getListItemCount (id);
			}

			_oldPosY = content.transform.position.y;

			if (_showingItemCount == 0) {
				yield return null;
			}
			for (var i = 0; i < _showingItemCount; i++) {
				GameObject oldItem = null;
				GameObject item;
				if (listDelegate is IItemListRecycleHandler) {
					// Existing objects are handed back for reuse. Only new objects are added to
					// the list, and if a delay is given they are spaced out over time.
					if (i < _allItems.Count) {
						oldItem = _allItems [i];
					}
					item = (listDelegate as IItemListRecycleHandler).getListItem (id, i,oldItem);
				} else {
					item = (listDelegate as IItemListHandler).getListItem (id, i);
				}
				if (oldItem == null) {
					_allItems.Insert (i, item);
					if (waitTimeForItem > 0)
						yield return new WaitForSeconds (waitTimeForItem);
				}
				setItemPosition (item, i);
			}
			// Derives every object's index again from where it sits relative to the content's
			// current offset.
			recycleControl (0,true);

		}

		void FixedUpdate(){
			if (pointerMoveActive) {
				if (_isVertical) {
					vertical = false;
					var tempOffset = pointerMoveOffset.y;
					var tempSpeed = pointerMoveSpeed;
					var mousePos = Input.mousePosition;
					mousePos.z = 100.0f;
					// The pointer is taken at depth 100 into the parent's local space. While it
					// lies within the list's width, it scrolls the content by pointerMoveSpeed per
					// step: down in the top band, up in the bottom band.
					var myPos = transform.parent.transform.InverseTransformPoint(Camera.main.ScreenToWorldPoint(mousePos));
					if(myPos.x > transform.localPosition.x){
						if(myPos.x < transform.localPosition.x + GetComponent<RectTransform> ().sizeDelta.x){
							if(myPos.y > transform.localPosition.y - tempOffset){
								content.transform.Translate(Vector3.down * tempSpeed);
							}else if(myPos.y < transform.localPosition.y - GetComponent<RectTransform> ().sizeDelta.y + tempOffset){
								content.transform.Translate(Vector3.up * tempSpeed);
							}
						}
					}
				}
			} else {
				if (_isVertical) {
					vertical = true;
				}
				if (_isHorizontal) {
					horizontal = true;
				}

			}

			// Content moving down gives -1 and moving up gives +1; when it has not moved, no
			// recycling runs.
			if (_oldPosY - content.transform.position.y > 0) {
				recycleControl (-1.0f);
			} else if(_oldPosY - content.transform.position.y < 0) {
				recycleControl (+1.0f);
			}
			_oldPosY = content.transform.position.y;

		}



		public void alignItems(){
			for (var i = 0; i < _allItems.Count; i++) {
				setItemPosition (_allItems [i], i);
			}
			if (listDelegate is IItemListRecycleHandler) {
				recycleControl (0f,true);
			}
		}

		private void setItemPosition(GameObject item, int index){
			Vector3 temp;
			// Example: index 5 in 2 columns with 100 by 50 cells is row 2, column 1, placed at
			// (100, -100); rows grow downward from the content's origin.
			int rowNum = index / colmCount;
			int colmNum = index % colmCount;
			temp = Vector3.zero;
			var itemRect = item.GetComponent<RectTransform>();
			itemRect.SetParent (content);
			itemRect.localScale = Vector3.one;
			itemRect.localPosition = Vector3.zero;
			temp.y = rowNum * fixedItemSize.y * -1;
			temp.x = colmNum * fixedItemSize.x;
			itemRect.localPosition = temp;
			_itemPosIndexDic [item] = index;
		}

		public void calcScale(){
			var contentRect = content.GetComponent<RectTransform> ();
			// 7 items in 3 columns need 3 rows; the content spans columns times width across and
			// rows times height downward.
			var rowCount = Mathf.CeilToInt ((( float)listDelegate.getListItemCount (id) / ( float)colmCount));
			contentRect.offsetMax = new Vector2 (colmCount * fixedItemSize.x, 0);
			contentRect.offsetMin = new Vector2 (0, rowCount * -fixedItemSize.y);
			if (fitContent) {
				// Setting the offsets moves the rect, so its local position is put back afterward.
				var tempPos = transform.GetComponent<RectTransform> ().localPosition;
				transform.GetComponent<RectTransform> ().offsetMax = contentRect.offsetMax;
				transform.GetComponent<RectTransform> ().offsetMin = contentRect.offsetMin;
				transform.GetComponent<RectTransform> ().localPosition = tempPos;
			}
		}

		/// <summary>
		/// Absolute mode derives each index from the object's offset in rows, adding the column
		/// when there are several. Relative mode only acts on objects past the edge of the view:
		/// one more than a cell above it while scrolling up jumps forward by _showingItemCount, one
		/// more than a cell below it while scrolling down jumps back by the same amount. With 14
		/// objects, index 3 becomes 17. Objects whose index falls outside the data range are hidden
		/// but still placed.
		/// </summary>
		private void recycleControl(float direction, bool absoluteUpdate = false){
			if (!(listDelegate is IItemListRecycleHandler)) {
				return;
			}
			float yPos;
			float xPos;
			int itemIndex;
			int colIndex = 0;
			int newIndex;
			foreach (var item in _allItems) {
				itemIndex = _itemPosIndexDic [item];
				if (absoluteUpdate) {
					yPos = content.localPosition.y - item.transform.localPosition.y;
					itemIndex = Mathf.RoundToInt (yPos / fixedItemSize.y);
					newIndex = itemIndex;
					if (colmCount > 1) {
						xPos = content.localPosition.x + item.transform.localPosition.x;
						colIndex = Mathf.CeilToInt (xPos /fixedItemSize.x);
						newIndex = itemIndex * colmCount + colIndex;
					}
					itemIndex = newIndex;
				} else {
					yPos = item.transform.localPosition.y + content.localPosition.y;
					if (direction > 0 && yPos > (fixedItemSize.y)) {
						itemIndex = _itemPosIndexDic [item] + _showingItemCount;
					} else if (direction < 0
						&& yPos < (GetComponent<RectTransform> ().rect.height + fixedItemSize.y) * -1) {
						itemIndex = _itemPosIndexDic [item] - (_showingItemCount);
					}
				}
				// Objects whose index did not change are left alone.
				if (!absoluteUpdate && itemIndex == _itemPosIndexDic[item]) {
					continue;
				}
				if (itemIndex >= 0 && itemIndex <= listDelegate.getListItemCount (id) - 1) {
					item.SetActive (true);
					(listDelegate as IItemListRecycleHandler).getListItem (id, itemIndex, item);
				} else {
					item.SetActive (false);
				}
				setItemPosition (item, itemIndex);
			}
		}

		public void removeItems(){
			// Stops the build coroutine first so it cannot add objects after the list is cleared.
			if (_showItemCorou != null) {
				StopCoroutine (_showItemCorou);
			}
			for (var i = 0; i < _allItems.Count; i++) {
				Destroy (_allItems [i].gameObject);
			}
			_allItems.Clear ();
			_itemPosIndexDic.Clear ();
		}

		public void updateItem(int itemIndex){
			var item = getItemByIndex (itemIndex);
			if (item == null) {
				return;
			}
			GameObject newItem;
			// A plain handler supplies a new object that replaces the old one, which is destroyed,
			// and the list is realigned; a recycle handler refills the existing object in place.
			if (listDelegate is IItemListHandler) {
				newItem = (listDelegate as IItemListHandler).getListItem (id, itemIndex);
				removeItemByIndex (itemIndex);
				_allItems.Insert (itemIndex, newItem);
				alignItems ();
			} else {
				newItem = getItemByIndex (itemIndex);
				(listDelegate as IItemListRecycleHandler).getListItem (id, itemIndex,newItem);
			}
			setItemPosition (newItem, itemIndex);
		}

		public void addItem(GameObject item,int itemIndex = -1){
			// Inserts only when an object already holds that index; otherwise it appends and
			// indexes the object as the last one. The object is not positioned here.
			if (itemIndex > -1 && getItemByIndex (itemIndex) != null) {
				_allItems.Insert (itemIndex, item);
				_itemPosIndexDic [item] = itemIndex;
			} else {
				_allItems.Add (item);
				_itemPosIndexDic [item] = _allItems.Count - 1;
			}
		}

		public GameObject getItemByIndex(int itemIndex){
			if (_itemPosIndexDic.ContainsValue (itemIndex)) {
				// Linear scan of the map; if several objects hold the same index, the first pair
				// enumerated wins.
				return _itemPosIndexDic.ToList ().Find (pair => pair.Value == itemIndex).Key;
			} else {
				return null;
			}
		}

		public void removeItemByIndex(int itemIndex){
			removeItem (getItemByIndex (itemIndex));

		}

		public void removeItem(GameObject item){
			if (item == null)
				return;
			Destroy (item.gameObject);
			_allItems.Remove (item);
			_itemPosIndexDic.Remove (item);
			// The remaining objects are renumbered 0 to n−1 in list order.
			alignItems ();
		}

		public int getIndexByItem(GameObject item){
			// Throws KeyNotFoundException for an object the list does not track.
			return _itemPosIndexDic [item];
		}

		public List<GameObject> getAllItems(){
			// Returns the live list rather than a copy, so a caller's changes alter the list's own
			// state.
			return _allItems;
		}

	}
}
