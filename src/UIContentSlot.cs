/*
 * Layout slot that adopts an item GameObject as its child and resets the item's local position and
 * scale. RequireComponent guarantees a LayoutElement, whose minimum size SetMinSize writes.
 * Reparent pulls the stored item back under the slot after it has been moved elsewhere, and does
 * nothing before SetItem.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(LayoutElement))]
public class UIContentSlot : MonoBehaviour {
    [SerializeField]
    public LayoutElement layoutElement;

    private GameObject goItem;

    public void SetItem(GameObject go) {
        this.goItem = go;

        this.goItem.transform.parent = transform;
        this.goItem.transform.localPosition = Vector3.zero;
        this.goItem.transform.localScale = Vector3.one;
    }

    public void Reparent() {
        if (this.goItem != null) {
            this.goItem.transform.parent = transform;
            this.goItem.transform.localPosition = Vector3.zero;
            this.goItem.transform.localScale = Vector3.one;
        }
    }

    public GameObject GetItem() {
        return this.goItem;
    }

    public void SetActive(bool bActive) {
        this.gameObject.SetActive(bActive);
    }

    public void SetMinSize(float minWidth, float minHeight) {
        if (this.layoutElement != null) {
            this.layoutElement.minWidth = minWidth;
            this.layoutElement.minHeight = minHeight;
        }
    }

    /// <summary>
    /// Writes only sizeDelta.y on the LayoutElement's RectTransform rather than a layout field;
    /// width is kept.
    /// </summary>
    public void SetHeight(float height) {
        if (this.layoutElement != null) {
            RectTransform rt = this.layoutElement.GetComponent<RectTransform>();

            Vector2 size = rt.sizeDelta;
            size.y = height;

            rt.sizeDelta = size;
        }
    }
}
