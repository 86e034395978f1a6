/*
 * Drives the event sale popup: a tween, a close button, a remaining-time label, background and
 * title textures, and three parallel lists of slot pivots, completion marks and mark pivots. The
 * index-based methods check bounds against their own list and either return null or do nothing
 * when the index is out of range, so callers must handle a null pivot. Slot and mark pivots are
 * returned as Transforms rather than filled in here, and ShowBG hides the slots so that only the
 * background stays visible.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIEventSalePopup : MonoBehaviour
{
    // ------------------------------------------------------------------
    #region Field
    // ------------------------------------------------------------------
    [SerializeField] private PopupTween tween;
    [SerializeField] private Button btnClose;   // 닫기 버튼
    [SerializeField] private Text txtReaminTime;    // 남은 시간
    [SerializeField] private RawImage imgBG;
    [SerializeField] private RawImage imgTitle;
    
    /// <summary>
    /// The three lists are indexed separately and nothing here keeps them the same length. An index
    /// that is valid for the slots can still be out of range for the mark lists, giving null or no
    /// change.
    /// </summary>
    [SerializeField] private List<Transform> listSlots;
    [SerializeField] private List<GameObject> listCompleteMark;
    [SerializeField] private List<Transform> listPivotCompleteMark;
    #endregion

    // ------------------------------------------------------------------
    #region Property
    // ------------------------------------------------------------------
    public PopupTween Tween
    {
        get
        {
            return tween;
        }
    }

    public Button CloseButton
    {
        get
        {
            return btnClose;
        }
    }
    #endregion

    // ------------------------------------------------------------------
    #region Function
    // ------------------------------------------------------------------
    public void SetReaminTime(string txt)
    {
        txtReaminTime.text = txt;
    }
    
    /// <summary>
    /// BG 이미지 설정
    /// </summary>
    public void SetBGImage(Texture newImage)
    {
        imgBG.texture = newImage;
    }
    
    /// <summary>
    /// 타이틀 이미지 설정
    /// </summary>
    public void SetTitleImage(Texture newImage)
    {
        imgTitle.texture = newImage;
    }

    /// <summary>
    /// 지정한 Pivot 리턴
    /// </summary>
    public Transform PivotSlot(int index)
    {
        if(index < 0 || listSlots.Count <= index)
        {
            // Out-of-range indexes return null instead of throwing; for example, index 4 with four
            // slots returns null.
            return null;
        }

        return listSlots[index];
    }

    public void ShowBG()
    {
        // Deactivates every slot pivot. Nothing in this class turns them back on, so re-showing
        // slots must be done through the Transforms from PivotSlot.
        for(int i = 0; i < listSlots.Count; ++i)
        {
            listSlots[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 지정한 Complete 마크 활성/비활성
    /// </summary>
    public void SetActiveComplteMark(int index, bool bActive)
    {
        if (index < 0 || listCompleteMark.Count <= index)
        {
            return;
        }

        // Only the mark at this index changes; the other marks keep their state.
        listCompleteMark[index].SetActive(bActive);
    }

    /// <summary>
    /// 지정한 Complete 마크 리턴
    /// </summary>
    public Transform PivotComplteMark(int index)
    {
        if (index < 0 || listPivotCompleteMark.Count <= index)
        {
            return null;
        }

        return listPivotCompleteMark[index];
    }
    #endregion
}
