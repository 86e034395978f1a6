/*
 * Snaps the ScrollRect on the same GameObject to item slots along y after a drag. When a drag
 * ends, a coroutine waits for the scroll to slow down, picks the nearer of the current slot and
 * its neighbour in the direction of motion, and eases the content there frame by frame. It then
 * zeroes velocity and reports the slot through OnStoped. A new drag stops that coroutine,
 * abandoning the snap.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class ScrollSnaper : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler
{
    /// <summary>
    /// Distance in content units below which easing stops and the position is set exactly.
    /// </summary>
    public float movementTreshold = 5f;
    public float scrollSpeed = 0.2f;
    /// <summary>
    /// Compared against the squared velocity, so 4000 means a speed of about 63 units per second.
    /// </summary>
    public float minimumSpeed = 4000f;

    private ScrollRect scroll;
    public float itemHeight;

    /// <summary>
    /// Clamping applies only when useClamp is set and neither bound is -1.
    /// </summary>
    public int clampMin = -1;
    public int clampMax = -1;

    private Coroutine coroutineWaitForSlow;

    public System.Action OnBeginDrag;
    public System.Action<int> OnStoped;
    public bool useClamp;

    private void OnEnable()
    {
        Initialize();
    }

    void Initialize()
    {
        scroll = GetComponent<ScrollRect>();
    }

    #region IBeginDragHandler implementation
    void IBeginDragHandler.OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if(coroutineWaitForSlow != null)
        {
            StopCoroutine(coroutineWaitForSlow);
        }

        if(OnBeginDrag != null)
        {
            OnBeginDrag();
        }
    }
    #endregion

    #region IDragHandler implementation
    void IDragHandler.OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if(coroutineWaitForSlow != null)
        {
            StopCoroutine(coroutineWaitForSlow);
        }
    }
    #endregion

    #region IEndDragHandler implementation
    void IEndDragHandler.OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        coroutineWaitForSlow = StartCoroutine(WaitForSlow());
    }
    #endregion

    IEnumerator WaitForSlow()
    {
        while(scroll.velocity.sqrMagnitude > minimumSpeed)
        {
            yield return null;
        }

        // Truncates toward zero: with itemHeight 100, y 230 gives index 2.
        int indexItem = (int)(scroll.content.anchoredPosition.y / itemHeight);
        // Positive y velocity selects the next index up and otherwise the one below.
        int indexNext = scroll.velocity.y > 0f ? indexItem + 1 : indexItem - 1;

        if(useClamp && clampMin != -1 && clampMax != -1)
        {
            indexItem = Mathf.Clamp(indexItem, clampMin, clampMax);
            indexNext = Mathf.Clamp(indexNext, clampMin, clampMax);
        }

        float posYCurrent = indexToPosition(indexItem);
        float posYNext = indexToPosition(indexNext);
        int indexStoped = indexItem;
        Vector2 target = scroll.content.anchoredPosition;
        // With y 230, height 100 and upward motion, slot 2 sits at 250 and slot 3 at 350; 20 <
        // 120, so slot 2 wins. A tie goes to the neighbour.
        if(Mathf.Abs(scroll.content.anchoredPosition.y - posYCurrent)
            < Mathf.Abs(scroll.content.anchoredPosition.y - posYNext))
        {
            target.y = posYCurrent;
        }
        else
        {
            target.y = posYNext;
            indexStoped = indexNext;
        }

        Vector2 currensPos = scroll.content.anchoredPosition;
        while(Vector2.Distance(scroll.content.anchoredPosition, target) > movementTreshold)
        {
            // Each frame covers scrollSpeed of the remaining distance, so 100 units shrink to 80,
            // then 64, at a frame-dependent pace; x stays as it was when easing began.
            currensPos.y = Mathf.Lerp(scroll.content.anchoredPosition.y, target.y, scrollSpeed);
            scroll.content.anchoredPosition = currensPos;
            yield return null;
        }

        // Setting the exact target and zeroing velocity keeps ScrollRect inertia from moving the
        // content off the slot.
        scroll.content.anchoredPosition = target;
        scroll.velocity = Vector2.zero;

        if(OnStoped != null)
        {
            OnStoped(indexStoped);
        }
    }

    float indexToPosition(int index)
    {
        // Returns the slot centre: index 2 at height 100 gives 250.
        return index * itemHeight + itemHeight * 0.5f;
    }
}
