/*
 * Drives a slide-in stage map whose slots show gold and crystal trophy counts per stage of 15
 * levels. Initialize counts trophies from the ranking list, spawns nine pooled slots and hands
 * them to a recycling vertical scroll rect, which rebinds them through GetReplaceObject. ShowMap
 * and HideMap animate the panel along an AnimationCurve, and the shared isPlayingAnim flag rejects
 * overlapping show, hide and jump requests. A slot click goes through OnSlotMoveToClick, which
 * moves the StageManager view and then hides the map.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dorteria.UnityEngine.UI.Ext;
using UnityEngine;
using UnityEngine.UI;
using PathologicalGames;
using UnityEngine.EventSystems;

public class MiniMap : Singleton<MiniMap>, IEventDynamicScrollRect
{
	protected MiniMap(){}

    public GameObject  @switch;
    public RectTransform map;
    public GameObject  blocker;
    public GameObject goHomeButton;
    public AnimationCurve curveShow;
    public AnimationCurve curveHide;
    public DynamicScrollRectVertical dynamicScrollRect;
    /// <summary>
    /// Guards ShowMap, HideMap, OnHomeButtonClick and OnSlotMoveToClick while the map is sliding.
    /// </summary>
    bool isPlayingAnim = false;
    public float height;
    public float heightSpacing;

	public RectTransform FrameBg;
	public RectTransform ContensBg;
	
    /// <summary>
    /// Holds the pooled slot objects that are handed to the scroll rect.
    /// </summary>
    List<GameObject> listSlots = new List<GameObject>();
    /// <summary>
    /// Indexed by zero-based stage and counted in Initialize. A stage has 15 levels, so each count
    /// runs from 0 to 15.
    /// </summary>
    int[] arrayGoldTrophies;
    int[] arrayCrystalTrophies;
    int totalStage;
    int playerLastStage;

    /// <summary>
    /// Non-null while scrollTo is running. OnSlotMoveToClick ignores clicks until the coroutine has
    /// finished.
    /// </summary>
    Coroutine coroutineScroll;
    public float scrollToTime;
    public float scrollToSpeed;
    /// <summary>
    /// After the first non-contest ShowMap has run its auto-scroll, later opens keep the current
    /// scroll position.
    /// </summary>
    bool firstScrolled = false;

    bool bOpenByContest = false;


    float prevDragPosX = 0F;

    void Awake()
    {
        @switch.SetActive(false);
        blocker.SetActive(false);
        // Starts the map 400 units to the right, off screen. From then on, mapMove sets x from the
        // curves.
        map.anchoredPosition = new Vector2(400, 0);
    }

    public void Initialize()
    {
        totalStage = GameGlobalData.GameMaxStage;
        // The stage of the player's level, one-based. Level 31 gives (31-1)/15+1 = 3, and level 15
        // gives 14/15+1 = 1.
        playerLastStage = (Singleton<NetworkManager>.Instance.userInfo.game_level-1) / 15 +1;

        arrayGoldTrophies = new int[totalStage];
        arrayCrystalTrophies = new int[totalStage];

        // trophy
        int size = GameDataManager.GameData.gameLevelRankingList.Count;
        for (int i = 0; i < size; i++)
        {
            GameRankList data = GameDataManager.GameData.gameLevelRankingList[i];
            if (data == null)
                continue;

            if (data.gid > GameGlobalData.GameMaxLevel)
                continue;

            // Zero-based stage index of the level. For example, gid 16 gives 15/15 = 1, which is
            // the second stage.
            int stage = (data.gid - 1) / 15 + 0; // 0, 1, 2, ..

            if (data.ranking == null)
                continue;

            if (Singleton<NetworkManager>.Instance.userInfo == null)
                continue;

            if (stage >= totalStage)
                continue;
                
            int star = Singleton<GameDataManager>.Instance.GetStarPoint(data.gid);
            // A star point of 3 or more counts as gold and a point of exactly 4 also counts as
            // crystal, so every crystal level is also a gold level.
            if (star >= 3)
                arrayGoldTrophies[stage]++;
            
            if (star == 4)
                arrayCrystalTrophies[stage]++;
        }

        // instans prefab
        int count = 9;
        // Spawns nine slots for the top stages, counting down. With totalStage 20 these are stages
        // 20 to 12. Fewer are made when totalStage is below 9.
        for (int i = 0; i < count; i++)
        {
            int stage = totalStage - i;

            if (stage < 1)
                continue;

            Transform child = PoolManager.Pools["PoolManager_Stage"].Spawn("MiniMapSlot");
            child.SetParent(dynamicScrollRect.content.transform, false);
            
            var slot = child.GetComponent<MiniMapSlot>();
            slot.Initialize(stage, arrayGoldTrophies[stage-1], arrayCrystalTrophies[stage-1], playerLastStage);

            listSlots.Add(child.gameObject);
        }

        // Passes totalStage as the item count, so the scroll rect can reuse the nine slots across
        // all stages.
        dynamicScrollRect.Init(this, 0, listSlots, 0, arrayGoldTrophies.Length, height, heightSpacing, 1, 0, 0, height * 1.5f);

        // Starts the view at stage 1. Stages run from the top (totalStage) down, so stage 1 sits
        // at the bottom of the content.
        JumpToStage(1);
    }

    void ScrollToStage(int stage)
    {
        // Clamps the target to 1..totalStage and stops any scroll in progress, so only one
        // scrollTo coroutine is ever running.
        if (stage > totalStage)
            stage = totalStage;
        if (stage < 1)
            stage = 1;

        if(coroutineScroll != null)
            StopCoroutine(coroutineScroll);
        coroutineScroll = StartCoroutine(scrollTo(stage, () => {
            coroutineScroll = null;
        }));
    }

    IEnumerator scrollTo(int stage, Action OnFinish)
    {
        float elapsedTime = 0;
        // Content offset for a stage. With totalStage 20 and height 100, stage 5 is at y = 1500
        // and stage 20 at y = 0.
        var toPos = new Vector2(0, (totalStage - stage) * height);

		while (elapsedTime < scrollToTime) {
            yield return null;
            elapsedTime += Time.deltaTime * scrollToSpeed;
			// Lerps from the current position each frame, so the motion eases out. Vector2.Lerp
			// clamps t at 1, so the last frame lands exactly on toPos.
			dynamicScrollRect.content.anchoredPosition = Vector2.Lerp(dynamicScrollRect.content.anchoredPosition, toPos, elapsedTime / scrollToTime );
        }

        if (OnFinish != null)
            OnFinish();
    }

    void JumpToStage(int stage)
    {
        if (stage > totalStage)
            stage = totalStage;
        if (stage < 1)
            stage = 1;
        
        // Same offset as scrollTo, but set at once with no animation.
        dynamicScrollRect.content.anchoredPosition = new Vector2(0, (totalStage - stage) * height);
    }

    public GameObject GetReplaceObject(GameObject replaceObj, int index)
    {
        var slot = replaceObj.GetComponent<MiniMapSlot>();
        // Index 0 is the top row, which is stage totalStage. Index i maps to stage totalStage - i,
        // and that stage minus one indexes the trophy arrays.
        int stage = totalStage - index;
        slot.Initialize(stage, arrayGoldTrophies[stage - 1], arrayCrystalTrophies[stage - 1], playerLastStage);

        return replaceObj;
    }

    public void ShowMap(bool crystalContest = false)
    {
        if (isPlayingAnim)
            return;
        isPlayingAnim = true;

        @switch.SetActive(true);

        Debug.Log("playerLastStage : " + playerLastStage);
        Debug.Log("playerLastStage : " + Singleton<StageManager>.Instance.stageRectOcclusion.CurrentStage);

        // Recomputed from the current game_level with the same formula as playerLastStage. This
        // value is also passed to UpdateLocked below.
        int stage = (Singleton<NetworkManager>.Instance.userInfo.game_level-1) / 15 +1;

        // The home button appears only when the stage view is on a stage other than the player's.
        if (Singleton<StageManager>.Instance.stageRectOcclusion.CurrentStage == playerLastStage)
        {
            goHomeButton.SetActive(false);
        }
        else
        {
            goHomeButton.SetActive(true);
        }

        bOpenByContest = crystalContest;
        if(bOpenByContest)
        {
            firstScrolled = true;
            // Finds the first stage with fewer than 15 crystals and aims four stages above it. If
            // i = 2, stage becomes 7, and JumpToStage clamps anything past totalStage. If every
            // stage is complete, stage stays at the player's stage.
            for(int i = 0; i < arrayCrystalTrophies.Length; i++) {
                if(arrayCrystalTrophies[i] < 15) {
                    stage = i + 1 + 4;
                    break;
                }
            }

            JumpToStage(stage);
        }
        else if(firstScrolled == false)
        {
            firstScrolled = true;
            // The first auto-scroll happens only when playerLastStage is 5 or more. It scrolls one
            // stage past the player's stage.
            if(playerLastStage + 1 > 5)
            {
                ScrollToStage(stage + 1);
            }
        }

        for (int i = 0; i < listSlots.Count; i++)
            listSlots[i].GetComponent<MiniMapSlot>().UpdateLocked(stage);

        blocker.SetActive(true);

        POPUP_DEFINE.POPUP_STATE = (int) PopupName.MiniMap;

        StartCoroutine(mapMove(curveShow, () => {
            isPlayingAnim = false;
        }));
    }

    /// <summary>
    /// Sends the map event with action code "1" for the blocker. The close button sends "0" and a
    /// slot jump sends "2". The target is "HOME" when the viewed stage is the player's stage.
    /// </summary>
    public void OnBlockerClick()
    {
        int stage = Singleton<StageManager>.Instance.stageRectOcclusion.CurrentStage;
        string url = stage.ToString();
        if (stage == playerLastStage)
        {
            url = "HOME";
        }

        Singleton<FacebookManager>.Instance.SendAppEventMiniMap(playerLastStage.ToString(), "1", url);

        HideMap();
    }

    public void OnCloseButtonClick()
    {
        int stage = Singleton<StageManager>.Instance.stageRectOcclusion.CurrentStage;
        string url = stage.ToString();
        if (stage == playerLastStage)
        {
            url = "HOME";
        }
        Singleton<FacebookManager>.Instance.SendAppEventMiniMap(playerLastStage.ToString(), "0", url);

        HideMap();
    }

    public void OnHomeButtonClick()
    {
        if (isPlayingAnim)
            return;

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

        OnSlotMoveToClick(playerLastStage, true);
    }

    

    public void HideMap()
    {
        if (isPlayingAnim)
            return;
        isPlayingAnim = true;
        StartCoroutine(mapMove(curveHide, () => {
            isPlayingAnim = false;
            @switch.SetActive(false);
            blocker.SetActive(false);
            // POPUP_STATE is reset only after the hide animation ends, so the map counts as open
            // until then.
            POPUP_DEFINE.POPUP_STATE = (int)PopupName.NONE;
        }));
    }

    IEnumerator mapMove(AnimationCurve curve, Action OnFinish = null)
    {
        // Runs for as long as the curve lasts and writes the curve's value straight into the map's
        // x position. Elapsed time grows before the frame yield, so the first frame already
        // evaluates after one frame of time.
        float finishTime = curve.keys[curve.length-1].time;
        float elapsedTime = 0;

        var pos = map.anchoredPosition;

        while (elapsedTime < finishTime)
        {
            elapsedTime += Time.deltaTime;
            yield return null;
            float value = curve.Evaluate(elapsedTime);
            pos.x = value;
            map.anchoredPosition = pos;
        }

        if (OnFinish != null)
            OnFinish();
    }

    public void OnSlotMoveToClick(int targetStage, bool isOnHome = false)
    {
        if (isPlayingAnim)
            return;
        // Slot jumps are ignored while ScrollToStage is still animating the list.
        if (coroutineScroll != null)
            return;

        isPlayingAnim = true;
        Singleton<StageManager>.Instance.stageRectOcclusion.StopLerp();
    
        Singleton<StageManager>.Instance.JumpToStage(targetStage, isOnHome);

        string url = targetStage.ToString();
        if (targetStage == playerLastStage)
        {
            url = "HOME";
        }
        Singleton<FacebookManager>.Instance.SendAppEventMiniMap(playerLastStage.ToString(), "2", url);

        if(bOpenByContest)
        {
            // Records the chosen stage for the crystal contest only when the map was opened with
            // crystalContest set.
            GameGlobalData.crystalMiniMapStage = targetStage;
        }

        // The flag is cleared before HideMap, because HideMap would return at once while
        // isPlayingAnim is set.
        isPlayingAnim = false;
        HideMap();
    }


    public void OnDragStart(BaseEventData eventData)
    {
        PointerEventData pointerData = (PointerEventData)eventData;
        prevDragPosX = pointerData.position.x;
    }

    public void OnDraging(BaseEventData eventData)
    {
        PointerEventData pointerData = (PointerEventData)eventData;

        prevDragPosX = pointerData.position.x;
    }

    public void OnDragEnd(BaseEventData eventData)
    {
        PointerEventData pointerData = (PointerEventData)eventData;
    }
}
