// Stand-in for UnityEngine.UI.Extensions (UI_InfiniteScroll), written from the game's calls.
namespace UnityEngine.UI.Extensions
{
    // Keeps a ScrollRect's content endless: when an item leaves the content's span it is moved to the other end.
    [RequireComponent(typeof(ScrollRect))]
    public class UI_InfiniteScroll : MonoBehaviour
    {
        private ScrollRect _scrollRect;
        private float _itemSize;
        private bool _initialized;

        public void Init(float itemSize)
        {
            _scrollRect = GetComponent<ScrollRect>();
            _itemSize = itemSize;
            _initialized = _scrollRect != null && _scrollRect.content != null && itemSize > 0f;
        }

        private void LateUpdate()
        {
            if (!_initialized || _scrollRect.content == null)
                return;
            RectTransform content = _scrollRect.content;
            int count = content.childCount;
            if (count == 0)
                return;
            float span = _itemSize * count;
            // Vertical list: items go downwards from the content's top; the scroll offset is content.y.
            float offset = content.anchoredPosition.y;
            for (int i = 0; i < count; i++)
            {
                RectTransform item = content.GetChild(i) as RectTransform;
                if (item == null)
                    continue;
                Vector2 p = item.anchoredPosition;
                float top = p.y + offset;
                if (top > _itemSize)
                    p.y -= span;
                else if (top < _itemSize - span)
                    p.y += span;
                else
                    continue;
                item.anchoredPosition = p;
            }
        }
    }
}
