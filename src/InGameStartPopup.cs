/*
 * Shows the in-game intro popup that lists the stage's collect goals, and opens and closes it
 * through the PopupTween on the same object. ShowPopup fills the panel from
 * GameGlobalData.collectList via InitPopup, marks the global popup state, switches the root on and
 * starts the open tween. Close starts the close tween, and TweenCompClose then switches the root
 * off, resets the state and hides the shared popup blocker once no popup remains. The isTween flag
 * shared by these methods makes Show and Close ignore calls until the running tween reports back.
 * A helper also counts sand tiles on a 9 by 9 board.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;
using DarkTonic.MasterAudio;

/*
 * 인게임 도입 팝업.
 */

public class InGameStartPopup : PopupSingleton<InGameStartPopup>
{
    public GameObject Switch;
    public GameObject Main;

    /// <summary>
    /// Set from the start of an open or close tween until its completion callback runs. While it is
    /// set, ShowPopup and Close return at once, so a tween whose callback never fires leaves the
    /// popup unable to open or close again.
    /// </summary>
    private bool isTween = false;

    public Transform pivotBoosterAD;

    public GameObject Collect_1;
    public GameObject Collect_2;
    public GameObject Collect_3;
    public GameObject Collect_4;
    public GameObject ScoreObj;

    public Image col1;
    public Image col2_1;
    public Image col2_2;
    public Image col3_1;
    public Image col3_2;
    public Image col3_3;
    public Image col4_1;
    public Image col4_2;
    public Image col4_3;
    public Image col4_4;

    public Text colT1;
    public Text colT2_1;
    public Text colT2_2;
    public Text colT3_1;
    public Text colT3_2;
    public Text colT3_3;
    public Text colT4_1;
    public Text colT4_2;
    public Text colT4_3;
    public Text colT4_4;

    public Text ScoreGoalText;

    bool isColorTile = false;

    protected InGameStartPopup()
    {

    }

    /// <summary>
    /// Builds the goal panel from the collect list. Only the one group sized for the list's length
    /// is shown, and its slots take entries in list order, so a list of 0 or more than 4 entries
    /// leaves every group hidden.
    /// </summary>
    void InitPopup(List<CollectObject> _collectList)
    {
        // Everything is hidden first so that a group left on by an earlier list of a different
        // size does not stay visible; the score object is hidden here and is not turned back on by
        // this method.
        Collect_1.SetActive(false);
        Collect_2.SetActive(false);
        Collect_3.SetActive(false);
        Collect_4.SetActive(false);

        ScoreObj.SetActive(false);

        // For example, a list of three goals turns on only Collect_3 and fills col3_1 to col3_3
        // and colT3_1 to colT3_3 from entries 0, 1 and 2.
        if (_collectList.Count == 1)
        {
            Collect_1.SetActive(true);

            if (_collectList.Count > 0)
            {
                // The icon is picked from the goal's block, color and obstacle types together, and
                // the text shows the required count as a plain integer.
                col1.sprite = ImageManager.Instance.GetImageName(_collectList[0].collectObjectType.blockType, _collectList[0].collectObjectType.colorType, _collectList[0].collectObjectType.obstacleType);
                colT1.text = _collectList[0].collectCount.ToString();
            }
        }
        if (_collectList.Count == 2)
        {
            Collect_2.SetActive(true);
            if (_collectList.Count > 1)
            {
                col2_1.sprite = ImageManager.Instance.GetImageName(_collectList[0].collectObjectType.blockType, _collectList[0].collectObjectType.colorType, _collectList[0].collectObjectType.obstacleType);
                col2_2.sprite = ImageManager.Instance.GetImageName(_collectList[1].collectObjectType.blockType, _collectList[1].collectObjectType.colorType, _collectList[1].collectObjectType.obstacleType);
                colT2_1.text = _collectList[0].collectCount.ToString();
                colT2_2.text = _collectList[1].collectCount.ToString();
            }
        }
        if (_collectList.Count == 3)
        {
            Collect_3.SetActive(true);

            if (_collectList.Count > 2)
            {
                col3_1.sprite = ImageManager.Instance.GetImageName(_collectList[0].collectObjectType.blockType, _collectList[0].collectObjectType.colorType, _collectList[0].collectObjectType.obstacleType);
                col3_2.sprite = ImageManager.Instance.GetImageName(_collectList[1].collectObjectType.blockType, _collectList[1].collectObjectType.colorType, _collectList[1].collectObjectType.obstacleType);
                col3_3.sprite = ImageManager.Instance.GetImageName(_collectList[2].collectObjectType.blockType, _collectList[2].collectObjectType.colorType, _collectList[2].collectObjectType.obstacleType);
                colT3_1.text = _collectList[0].collectCount.ToString();
                colT3_2.text = _collectList[1].collectCount.ToString();
                colT3_3.text = _collectList[2].collectCount.ToString();
            }
        }
        if (_collectList.Count == 4)
        {
            Collect_4.SetActive(true);

            if (_collectList.Count > 3)
            {
                col4_1.sprite = ImageManager.Instance.GetImageName(_collectList[0].collectObjectType.blockType, _collectList[0].collectObjectType.colorType, _collectList[0].collectObjectType.obstacleType);
                col4_2.sprite = ImageManager.Instance.GetImageName(_collectList[1].collectObjectType.blockType, _collectList[1].collectObjectType.colorType, _collectList[1].collectObjectType.obstacleType);
                col4_3.sprite = ImageManager.Instance.GetImageName(_collectList[2].collectObjectType.blockType, _collectList[2].collectObjectType.colorType, _collectList[2].collectObjectType.obstacleType);
                col4_4.sprite = ImageManager.Instance.GetImageName(_collectList[3].collectObjectType.blockType, _collectList[3].collectObjectType.colorType, _collectList[3].collectObjectType.obstacleType);
                colT4_1.text = _collectList[0].collectCount.ToString();
                colT4_2.text = _collectList[1].collectCount.ToString();
                colT4_3.text = _collectList[2].collectCount.ToString();
                colT4_4.text = _collectList[3].collectCount.ToString();
            }
        }
    }
    /// <summary>
    /// Returns how many cells of a 9 by 9 grid hold a sand tile of any level from 1 to 4, and cells
    /// where SelectTileData returns null count as empty. A board with 5 level-2 and 3 level-4 sand
    /// tiles gives 8.
    /// </summary>
    int GetSandTileCount()
    {
        // 모래 타일 체크.
        int sandTileCount = 0;
        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                // The inner index j is passed first and the outer index i second, and every pair
                // in 0 to 8 is visited once.
                TileObject td = CreateManager.Instance.SelectTileData(j, i);
                if (td != null)
                {
                    if (td.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv1 ||
                    td.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv2 ||
                    td.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv3 ||
                    td.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv4)
                    {
                        sandTileCount++;
                    }
                }
            }
        }

        return sandTileCount;
    }
    /// <summary>
    /// 팝업 띄우기.
    /// </summary>
    public void ShowPopup()
    {
        // Ignored while an open or close tween is still running, so repeated taps neither restart
        // the animation nor refill the panel.
        if (isTween)
        {
            return;
        }

		// The goals are filled in before the root is switched on, so they are already set when the
		// popup becomes visible.
		InitPopup(GameGlobalData.collectList);

        isTween = true;

        // Records this popup as the open one in the shared popup state; TweenCompClose resets it
        // to None.
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.Popup.InGameStartPopup;

        Switch.SetActive(true);

        // TweenComp runs when the open tween finishes and unlocks further Show or Close calls.
        GetComponent<PopupTween>().ShowPopup(TweenComp);
    }

    public void TweenComp()
    {
        isTween = false;
    }

    /// <summary>
    /// 닫기버튼.
    /// </summary>
    public void Close()
    {
        // A close request made during the open tween is dropped rather than queued, so the caller
        // must call again after the tween finishes.
        if (isTween) {
            return;
        }
            
        isTween = true;

        GetComponent<PopupTween>().ClosePopup(TweenCompClose);
    }

    /// <summary>
    /// Runs when the close tween ends: it unlocks the flag, turns the root off and clears the popup
    /// state.
    /// </summary>
    public void TweenCompClose()
    {
        isTween = false;
        Switch.SetActive(false);

        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.Popup.None;

        // The shared popup blocker is hidden only when POPUP_DEFINE reports that no popup is left,
        // so a popup that is still registered keeps it up.
        if (POPUP_DEFINE.IsEmpty())
        {
            GameManager.Instance.popUpBlocker.SetActive(false);
        }
    }
}
