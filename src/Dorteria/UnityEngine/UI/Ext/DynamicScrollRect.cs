using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dorteria.UnityEngine.UI.Ext
{
    /// <summary>
    /// A ScrollRect that shows a long list with a few list objects: the owner creates the objects for the first
    /// indices under content, and Init lays them out in rows; while the content scrolls, the objects that leave
    /// the view are moved to the rows that come into view and refilled through the owner's GetReplaceObject.
    /// The list runs down (vertical) unless isHorizontal is set.
    /// </summary>
    public class DynamicScrollRect : ScrollRect
    {
        /// <summary>Rows run left to right instead of top to bottom.</summary>
        public bool isHorizontal = false;

        private IEventDynamicScrollRect eventHandler;
        private readonly List<GameObject> listObjects = new List<GameObject>();
        private readonly List<int> listIndices = new List<int>();

        private int totalCount;
        private float itemSize;
        private float itemSpacing;
        private int lineCount = 1;
        private float paddingStart;
        private float paddingEnd;
        private float recycleMargin;

        private int firstRow = -1;
        private bool isInitialized = false;

        protected virtual bool IsVerticalList
        {
            get { return !isHorizontal; }
        }

        /// <summary>
        /// Lays out the list.
        /// scrollIndex: index scrolled to when resetPosition is set; objects: the list objects already created under
        /// content, showing the indices firstDataIndex, firstDataIndex + 1, ...; totalCount: number of indices;
        /// itemSize / itemSpacing: size of a row and gap between rows; lineCount: objects per row;
        /// paddingStart / paddingEnd: space before the first and after the last row; recycleMargin: how far a row
        /// may leave the view before its objects are reused.
        /// </summary>
        public void Init(IEventDynamicScrollRect eventHandler, int scrollIndex, List<GameObject> objects, int firstDataIndex, int totalCount,
            float itemSize, float itemSpacing, int lineCount = 1, float paddingStart = 0f, float paddingEnd = 0f, float recycleMargin = 0f,
            bool resetPosition = true)
        {
            this.eventHandler = eventHandler;
            this.totalCount = Mathf.Max(0, totalCount);
            this.itemSize = itemSize;
            this.itemSpacing = itemSpacing;
            // At least one object per row, because the row and column math divides by lineCount.
            this.lineCount = Mathf.Max(1, lineCount);
            this.paddingStart = paddingStart;
            this.paddingEnd = paddingEnd;
            this.recycleMargin = recycleMargin;

            listObjects.Clear();
            listIndices.Clear();

            if (objects != null)
            {
                for (int i = 0; i < objects.Count; i++)
                {
                    if (objects[i] == null)
                    {
                        continue;
                    }

                    // Counting from listObjects.Count gives skipped null entries no index, so the
                    // indices stay contiguous.
                    int index = firstDataIndex + listObjects.Count;
                    listObjects.Add(objects[i]);
                    listIndices.Add(index);

                    // Objects past the end stay in the pool, hidden, so a later refill can reuse
                    // them.
                    bool isInRange = index < this.totalCount;
                    objects[i].SetActive(isInRange);
                    if (isInRange)
                    {
                        PlaceObject(objects[i], index);
                    }
                }
            }

            ResizeContent();

            if (resetPosition)
            {
                // The clamped index becomes a row. For example, scrollIndex 7 with lineCount 3
                // gives row 2 and an offset of 2 * (itemSize + itemSpacing).
                int scrollRow = Mathf.Clamp(scrollIndex, 0, Mathf.Max(0, this.totalCount - 1)) / this.lineCount;
                SetScrollOffset(scrollRow * (this.itemSize + this.itemSpacing));
            }

            // This matches the row the objects were placed for, so UpdateRows refills only once
            // the view reaches another row.
            firstRow = firstDataIndex / this.lineCount;
            isInitialized = true;

            UpdateRows();
        }

        /// <summary>
        /// Destroys the list objects; the owner creates new ones before the next Init.
        /// </summary>
        public void RemoveAllListObjects()
        {
            for (int i = 0; i < listObjects.Count; i++)
            {
                if (listObjects[i] != null)
                {
                    Destroy(listObjects[i]);
                }
            }

            listObjects.Clear();
            listIndices.Clear();
            // With isInitialized false, LateUpdate stops touching the destroyed objects until the
            // next Init.
            firstRow = -1;
            isInitialized = false;
        }

        /// <summary>
        /// The list object showing the lowest index, or null when the list is empty.
        /// </summary>
        public GameObject GetFirstListItem()
        {
            GameObject first = null;
            int firstIndex = int.MaxValue;

            for (int i = 0; i < listObjects.Count; i++)
            {
                if (listObjects[i] != null && listIndices[i] < firstIndex)
                {
                    first = listObjects[i];
                    firstIndex = listIndices[i];
                }
            }

            return first;
        }

        protected override void LateUpdate()
        {
            // This runs after the base update so the rows follow this frame's scroll position.
            base.LateUpdate();

            if (isInitialized)
            {
                UpdateRows();
            }
        }

        private void UpdateRows()
        {
            if (eventHandler == null || listObjects.Count == 0 || content == null)
            {
                return;
            }

            float step = itemSize + itemSpacing;
            // This rounds up. For example, 7 objects at 3 per row fill 3 rows.
            int poolRows = (listObjects.Count + lineCount - 1) / lineCount;
            int totalRows = (totalCount + lineCount - 1) / lineCount;
            // This keeps the pool window from running past the last row. For example, 10 rows with
            // a pool of 3 rows stop at row 7.
            int maxFirstRow = Mathf.Max(0, totalRows - poolRows);

            int row = 0;
            // A zero step would divide by zero, so the window then stays at row 0.
            if (step > 0f)
            {
                // The margin delays reuse. For example, offset 250, padding 10, margin 40 and step
                // 50 give row 4.
                row = Mathf.FloorToInt((GetScrollOffset() - paddingStart - recycleMargin) / step);
            }
            row = Mathf.Clamp(row, 0, maxFirstRow);

            if (row != firstRow)
            {
                firstRow = row;
                Refill();
            }
        }

        // Moves the objects whose index left the window [first, first + pool) to the indices that came into it.
        private void Refill()
        {
            int first = firstRow * lineCount;
            int last = first + listObjects.Count;

            List<int> freeSlots = new List<int>();
            // This is indexed by offset from first. The window is as wide as the pool, so every
            // shown index fits.
            bool[] isShown = new bool[listObjects.Count];

            for (int i = 0; i < listObjects.Count; i++)
            {
                int index = listIndices[i];
                if (index >= first && index < last)
                {
                    isShown[index - first] = true;
                }
                else
                {
                    freeSlots.Add(i);
                }
            }

            int freeCursor = 0;
            // Each free slot takes the next offset that no object shows.
            for (int offset = 0; offset < listObjects.Count && freeCursor < freeSlots.Count; offset++)
            {
                if (isShown[offset])
                {
                    continue;
                }

                int slot = freeSlots[freeCursor++];
                int index = first + offset;
                // The index is recorded even for null or hidden objects, so the slot counts as
                // covering it on the next refill.
                listIndices[slot] = index;

                GameObject current = listObjects[slot];
                if (current == null)
                {
                    continue;
                }

                if (index >= totalCount)
                {
                    current.SetActive(false);
                    continue;
                }

                GameObject replaced = eventHandler.GetReplaceObject(current, index);
                if (replaced == null)
                {
                    current.SetActive(false);
                    continue;
                }

                // The handler may return another object. If so, that object takes over the slot
                // and the old one is hidden.
                if (replaced != current)
                {
                    current.SetActive(false);
                    listObjects[slot] = replaced;
                }

                replaced.SetActive(true);
                PlaceObject(replaced, index);
            }
        }

        private float RowOffset(int row)
        {
            return paddingStart + row * (itemSize + itemSpacing);
        }

        private void PlaceObject(GameObject obj, int index)
        {
            RectTransform rect = obj.GetComponent<RectTransform>();
            if (rect == null)
            {
                return;
            }

            int row = index / lineCount;
            int column = index % lineCount;
            // This is the centre of the row. For example, with paddingStart 10, itemSize 100,
            // itemSpacing 20, index 5 and lineCount 2, row is 2 and main is 300, so y is -300 and
            // x is 170.
            float main = RowOffset(row) + itemSize * 0.5f;

            Vector2 pos = rect.anchoredPosition;
            if (IsVerticalList)
            {
                pos.y = -main;
                // With one object per row, the cross position is left as it is.
                if (lineCount > 1)
                {
                    pos.x = column * (itemSize + itemSpacing) + itemSize * 0.5f;
                }
            }
            else
            {
                pos.x = main;
                if (lineCount > 1)
                {
                    pos.y = -(column * (itemSize + itemSpacing) + itemSize * 0.5f);
                }
            }
            rect.anchoredPosition = pos;
        }

        private void ResizeContent()
        {
            if (content == null)
            {
                return;
            }

            int totalRows = (totalCount + lineCount - 1) / lineCount;
            // Spacing goes only between rows. For example, 10 indices at 3 per row give 4 rows and
            // 3 gaps, and an empty list is just the padding.
            float length = paddingStart + totalRows * itemSize + Mathf.Max(0, totalRows - 1) * itemSpacing + paddingEnd;

            Vector2 size = content.sizeDelta;
            if (IsVerticalList)
            {
                size.y = length;
            }
            else
            {
                size.x = length;
            }
            content.sizeDelta = size;
        }

        // Distance the content has scrolled from its start (down for a vertical list, right for a horizontal one).
        private float GetScrollOffset()
        {
            Vector2 pos = content.anchoredPosition;
            // The content moves left as a horizontal list scrolls, so x is negated to give a
            // growing offset.
            return IsVerticalList ? pos.y : -pos.x;
        }

        private void SetScrollOffset(float offset)
        {
            if (content == null)
            {
                return;
            }

            Vector2 pos = content.anchoredPosition;
            if (IsVerticalList)
            {
                pos.y = offset;
            }
            else
            {
                pos.x = -offset;
            }
            content.anchoredPosition = pos;
        }
    }
}
