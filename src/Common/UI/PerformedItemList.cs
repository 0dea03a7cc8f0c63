/*
 * Shows a long list of UI objects a page at a time inside a ScrollRect, asking an
 * IIItemListHandler for each object by index. Scrolling past refreshTreshold in the direction set
 * by moveWay, or any call while page is zero, starts GetItemCoroutine. That coroutine parents the
 * next pageItemCount objects under the content transform and spreads the work over frames. The
 * page counter and isCoroutineContinue are shared state: the flag keeps a second page from
 * starting while one is still loading. OnEnable and Refresh reset paging and scroll position so
 * the list is rebuilt from the first page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Common.UI
{
    /// <summary>
    /// Supplies the list with objects: ItemCount bounds the indexes passed to GetItem, and LoadItem
    /// is called when a scroll past the threshold finds every page already shown.
    /// </summary>
    public interface IIItemListHandler
    {
        GameObject GetItem(int index);
        int ItemCount { get; }
        void LoadItem();
    }
    public class PerformedItemList : MonoBehaviour
    {
        public enum MOVE_WAY
        {
            TOP_TO_BOTTOM,
            BOTTOM_TO_TOP,
            LEFT_TO_RIGHT,
            RIGHT_TO_LEFT
        }
        [SerializeField] private ScrollRect scrollRect;
        [SerializeField] private RectTransform contentRectTransform;
        [SerializeField] private int pageItemCount = 5;
        /// <summary>
        /// Normalized scroll position at which the next page loads; only y is read for the vertical
        /// moveWay values and only x for the horizontal ones.
        /// </summary>
        [SerializeField] private Vector2 refreshTreshold;
        [SerializeField] private MOVE_WAY moveWay;
        [SerializeField] private float addItemCoroutineMaxWaitTime = 0.1f;
        bool isCoroutineContinue;
        int page;
        private List<GameObject> items = new List<GameObject>();
        public IIItemListHandler Handler { get; set; }
        public int Page
        {
            get { return page; }
        }
        public List<GameObject> Items
        {
            get
            {
                return items;
            }
        }
        void OnEnable()
        {
            ClearArgs();
            scrollRect.onValueChanged.AddListener(OnScrollRectValueChanged);
        }

        void OnDisable()
        {
            scrollRect.onValueChanged.RemoveListener(OnScrollRectValueChanged);
        }
        /// <summary>
        /// Loads the next page once the scroll position has crossed the threshold for moveWay.
        /// Example with ItemCount 12 and pageItemCount 5: maxPage is 3, so successive calls load
        /// items 0-4, 5-9 and 10-11, and the next call, with page at 3, goes to Handler.LoadItem
        /// instead.
        /// </summary>
        private void UpdateItemsByNormalizedPosition(Vector2 value)
        {
            if (!isActiveAndEnabled)
                return;
            // Falls back to a handler component on the same GameObject when none was assigned.
            if (Handler == null)
                Handler = GetComponent<IIItemListHandler>();
            if (Handler == null)
                throw new Exception("Handler is not take from same object or not setted");
            // ScrollRect normalized y runs from 1 at the top to 0 at the bottom, so TOP_TO_BOTTOM
            // loads once y drops below the threshold; page zero always passes, so the first page
            // loads without any scrolling.
            if ((moveWay == MOVE_WAY.TOP_TO_BOTTOM && refreshTreshold.y > value.y )||
                (moveWay == MOVE_WAY.BOTTOM_TO_TOP && refreshTreshold.y < value.y) ||
                (moveWay == MOVE_WAY.RIGHT_TO_LEFT && refreshTreshold.x > value.x) ||
                (moveWay == MOVE_WAY.LEFT_TO_RIGHT && refreshTreshold.x < value.x)||
                (page==0)
                )
            {
                // Skips while a page is still being added; nothing is queued, so a later scroll
                // event has to trigger the load again.
                if (!isCoroutineContinue)
                {
                    int maxPage = (int)Math.Ceiling(((double)Handler.ItemCount / pageItemCount));
                    if (maxPage >= page + 1)
                    {
                        page++;
                        // Started by name so that StopCoroutine by name in ClearArgs can stop it.
                        StartCoroutine(nameof(GetItemCoroutine));
                    }
                    else
                        Handler.LoadItem();
                }
            }
        }

        /// <summary>
        /// Adds items from pageItemCount*(page-1) up to pageItemCount*page-1, stopping early at
        /// Handler.ItemCount, which is reread on each step. lastUpdateTime is set only once, so
        /// after addItemCoroutineMaxWaitTime seconds of real time it yields a frame after every
        /// item.
        /// </summary>
        IEnumerator GetItemCoroutine()
        {
            var lastUpdateTime = Time.realtimeSinceStartup;
            int startPageIndex = pageItemCount * (page - 1);
            startPageIndex = startPageIndex >= 0 ? startPageIndex : 0;
            isCoroutineContinue = true;
            for (int i = startPageIndex; i < pageItemCount * page && i < Handler.ItemCount; i++)
            {
                Add(Handler.GetItem(i));
                if (lastUpdateTime + addItemCoroutineMaxWaitTime < Time.realtimeSinceStartup)
                {
                    yield return 0;
                }
            }
            isCoroutineContinue = false;
        }
        private void OnScrollRectValueChanged(Vector2 value)
        {
            UpdateItemsByNormalizedPosition(value);
        }
        /// <summary>
        /// Resets paging and moves the content back to y 0; the tracked entries are dropped but
        /// their GameObjects stay in the hierarchy.
        /// </summary>
        void ClearArgs()
        {
            StopCoroutine(nameof(GetItemCoroutine));
            page = 0;
            isCoroutineContinue = false;
            Vector3 localPosition = contentRectTransform.localPosition;
            contentRectTransform.localPosition = new Vector3(localPosition.x, 0f, localPosition.z);
            items.Clear();
        }
        public void Show()
        {
            UpdateItemsByNormalizedPosition(scrollRect.normalizedPosition);
        }
        public void Refresh()
        {
            ClearArgs();
            Show();
        }
        public void AddRange(IEnumerable<GameObject> GOs)
        {

            foreach (GameObject go in GOs)
            {
                Add(go);
            }
        }
        /// <summary>
        /// Ignores null and already tracked objects. The sibling loop ends at index items.Count -
        /// 1, so the new object is placed at that index.
        /// </summary>
        public void Add(GameObject item)
        {
            if (item == null)
                return;
            if (items.Contains(item))
                return;
            items.Add(item);
            item.transform.SetParent(contentRectTransform.transform, false);
            item.transform.localScale = Vector3.one;
            for (int i = 0; i < items.Count; i++)
            {
                item.transform.SetSiblingIndex(i);
            }
        }
        /// <summary>
        /// Destroys the object, clamps page to the handler's new page count and rescans, then
        /// Refresh resets paging to zero and reloads from the first page, so the handler's
        /// ItemCount must already exclude the removed entry.
        /// </summary>
        public void Remove(GameObject go)
        {
            items.Remove(go);
            Destroy(go);
            int maxPage = (int)Math.Ceiling(((double)Handler.ItemCount / pageItemCount));
            if (page > maxPage)
            {
                page = maxPage;
                OnScrollRectValueChanged(scrollRect.normalizedPosition);
            }
            Refresh();
        }
        /// <summary>
        /// Destroys every child of the content, tracked or not, then resets paging.
        /// </summary>
        public void Clear()
        {
            for (int i = contentRectTransform.childCount - 1; i >= 0; i--)
            {
                Destroy(contentRectTransform.GetChild(i).gameObject);
            }
            ClearArgs();
        }
    }
}
