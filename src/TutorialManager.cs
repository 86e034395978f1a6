/*
 * Runs the scripted tutorial steps for a level from the tutorial list that NetworkManager holds.
 * The Check methods collect the entries for the current level, or for a level plus sub-index, and
 * ShowTutorial then displays the one whose order equals currentOrderId. Showing a step highlights
 * the parsed board cells, moves the dialog, picks the character, spawns pooled arrow and finger
 * icons, and handles item-tutorial steps; on success the order counter advances. CLoseNextStep
 * tears the step down and immediately tries the next order, while CloseTutorial and SkipButton
 * only tear down. firstCheck… must run first so the counter starts at 1 and the global tutorial
 * flags are set.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using PathologicalGames;
using DG.Tweening;
public class TutorialManager : Singleton<TutorialManager>
{

    /// <summary>
    /// Root of the tutorial overlay; CloseTutorial treats its active state as "a step is currently
    /// showing".
    /// </summary>
    public GameObject Switch;

    public RectTransform desWindow;
    public RectTransform SkipBtn;
    public Text characterName;
    public Text desText;
    public Image characterImage;

    /// <summary>
    /// Steps for the level being played, rebuilt in place by each Check call; ShowTutorial searches
    /// it by order.
    /// </summary>
    List<TutorialInfo_Json> nowTutorialList;
    TutorialInfo_Json currentTutorial;
    /// <summary>
    /// Order number of the next step to show; reset to 1 by the firstCheck methods and incremented
    /// only at the end of a successful ShowTutorial.
    /// </summary>
    int currentOrderId = 1;

    /// <summary>
    /// Cells highlighted by the current step; every teardown path walks this list to restore both
    /// the block and the tile at each cell.
    /// </summary>
    List<DataPos> coordiPos;
    /// <summary>
    /// Only the first two entries are used, as the start and end points of the finger swipe
    /// animation.
    /// </summary>
    public List<DataPos> movePos;
    /// <summary>
    /// The first entry anchors the arrow icon when arrow_index is set.
    /// </summary>
    List<DataPos> startPos;

    [HeaderAttribute("STRING_ID")]
    [SerializeField] private string strID_Bunny;
    [SerializeField] private string strID_Teddy;

    public GameObject NextButtonObj;
    public GameObject NextButtonImage;
    /// <summary>
    /// Separates x from y inside one entry, e.g. "3_4" gives x 3, y 4.
    /// </summary>
    private readonly char[] SEPARATOR_WITH_DROPBLOCKS = new char[] { '_' };
    /// <summary>
    /// Separates whole entries, so "3_4^5_6" is two positions; it also splits "title^description"
    /// text keys.
    /// </summary>
    private readonly char[] SEPARATOR_OF_DROPBLOCKTYPE = new char[] { '^' };

    /// <summary>
    /// True for steps that wait for the player to act (is_action 1), false for steps closed with
    /// the next button (is_action 0).
    /// </summary>
    public bool isSwapAction;
    /// <summary>
    /// Set by SkipButton; after that both Check methods return false, and nothing in this class
    /// clears it again.
    /// </summary>
    private bool isSkip;

    /// <summary>
    /// Pooled icon transforms from "PoolManager_GameUI"; each is despawned only after an IsSpawned
    /// check, and IconFinger is nulled once it is despawned.
    /// </summary>
    Transform IconMove;
    Transform IconArrow;
    Transform IconFinger;

    /// <summary>
    /// Endpoints of the finger loop, computed once per step so FingerMove1 and FingerMove2 can
    /// reuse them.
    /// </summary>
    Vector3 fingerMove1;
    Vector3 fingerMove2;

    /// <summary>
    /// Read at indices 0 to 5 by ShowTutorial, so it needs at least six sprites for those character
    /// indices.
    /// </summary>
    public Sprite[] charImage;

    /// <summary>
    /// Level and item index of the last item tutorial shown, kept as public state for other code to
    /// read.
    /// </summary>
    public int itemTutorialLevel;
    public int itemTutoIndex;

    public GameObject Blocker;
    public GameObject moveBlocker;
    public GameObject goalBlocker;

    /// <summary>
    /// Cell parsed from boomerang_coord; it is meaningful only while isBoomerang is true.
    /// </summary>
    public DataPos bmData;
    public bool isBoomerang;

    protected TutorialManager() { }     // guarantee this will be always a singleton only - can't use the constructor!

    /// <summary>
    /// Marks the tutorial as active when any entry with location 0 has a gid equal to level. It
    /// stops at the first match, and with no list or no match it returns without touching any flag.
    /// </summary>
    public void firstCheckTutorial(int level)
    {
        if (Singleton<NetworkManager>.Instance.tutorialList == null)
            return;

        for (int i = 0; i < Singleton<NetworkManager>.Instance.tutorialList.Count; i++)
        {
            if (Singleton<NetworkManager>.Instance.tutorialList[i].location == 0 && Singleton<NetworkManager>.Instance.tutorialList[i].gid == level)
            {
                GameGlobalData.isTutorial = true;
                GameGlobalData.isTutorialFinished = false;
                // Restarting at order 1 makes the next Check call show the first step of this
                // level.
                currentOrderId = 1;
                return;
            }
        }

    }

    /// <summary>
    /// Same as firstCheckTutorial, but the gid packs the level and a sub-index. For example, gid
    /// 1200003 gives 1200003/100000 = 12 (integer division) and 1200003 % 10 = 3, so it matches
    /// level 12, sub-index 3.
    /// </summary>
    public void firstCheckTutorialSubLevel(int level, int subIdx)
    {
        if (Singleton<NetworkManager>.Instance.tutorialList == null)
            return;

        for (int i = 0; i < Singleton<NetworkManager>.Instance.tutorialList.Count; i++)
        {
            if (Singleton<NetworkManager>.Instance.tutorialList[i].location == 0 && Singleton<NetworkManager>.Instance.tutorialList[i].gid/100000 == level && Singleton<NetworkManager>.Instance.tutorialList[i].gid % 10 == subIdx)
            {
                GameGlobalData.isTutorial = true;
                GameGlobalData.isTutorialFinished = false;
                currentOrderId = 1;
                return;
            }
        }

    }

    /// <summary>
    /// Collects this sub-level's steps and tries to show the step at currentOrderId. It returns
    /// true if a step was shown; otherwise it undoes the previous step's highlights, depth, icons
    /// and overlay.
    /// </summary>
    public bool CheckInGameTutotrialSubLevel(int level, int subIdx)
    {
        if (isSkip)
            return false;

        bool result = false;

        // The list is reused and cleared rather than replaced, so any earlier reference sees the
        // new contents.
        if (nowTutorialList == null)
            nowTutorialList = new List<TutorialInfo_Json>();
        else
            nowTutorialList.Clear();

        for (int i = 0; i < Singleton<NetworkManager>.Instance.tutorialList.Count; i++)
        {
            if (Singleton<NetworkManager>.Instance.tutorialList[i].location == 0 && Singleton<NetworkManager>.Instance.tutorialList[i].gid/ 100000== level && Singleton<NetworkManager>.Instance.tutorialList[i].gid % 10 == subIdx)
            {
                nowTutorialList.Add(Singleton<NetworkManager>.Instance.tutorialList[i]);
            }
        }

        // With no matching steps it returns false and leaves the overlay as it is.
        if (nowTutorialList.Count > 0)
        {
            result = ShowTutorial(currentOrderId);
            // A false result means no step has this order, i.e. the sequence is finished, or an
            // item step was skipped; in both cases the previous step's visuals still have to be
            // removed here.
            if (!result)
            {
                if (coordiPos != null)
                {
                    for (int i = 0; i < coordiPos.Count; i++)
                    {
                        // Both the block and the tile are reset, because a step may have
                        // highlighted tiles as well when tile_mode was 1.
                        HexaObject hexaObj = CreateManager.Instance.SelectBlockData(coordiPos[i].x, coordiPos[i].y);
                        TileObject tileObj = CreateManager.Instance.SelectTileData(coordiPos[i].x, coordiPos[i].y);

                        if (hexaObj != null)
                            hexaObj.SetTutorialBlockInit();
                        if (tileObj != null)
                            tileObj.initTutorialTile();
                    }
                }

                UIManager.Instance.InitDepth();

                // Pool membership is checked first so that an icon already returned by another
                // teardown path is not despawned a second time.
                if (PathologicalGames.PoolManager.Pools["PoolManager_GameUI"].IsSpawned(IconMove))
                    PathologicalGames.PoolManager.Pools["PoolManager_GameUI"].Despawn(IconMove);
                if (PathologicalGames.PoolManager.Pools["PoolManager_GameUI"].IsSpawned(IconArrow))
                    PathologicalGames.PoolManager.Pools["PoolManager_GameUI"].Despawn(IconArrow);
                if (PathologicalGames.PoolManager.Pools["PoolManager_GameUI"].IsSpawned(IconFinger))
                {
                    // The finger runs an endless tween loop, so its tweens are killed before it
                    // goes back to the pool; otherwise the OnComplete chain would keep animating
                    // the pooled object.
                    IconFinger.DOKill();
                    PathologicalGames.PoolManager.Pools["PoolManager_GameUI"].Despawn(IconFinger);
                    IconFinger = null;
                }

                Switch.SetActive(false);
            }
        }
        return result;
    }

    /// <summary>
    /// Whole-level variant: it returns false in challenge mode and matches the gid exactly rather
    /// than decoding a sub-index.
    /// </summary>
    public bool CheckInGameTutotrial(int level)
    {
        if(isSkip)
            return false;

        if (GameGlobalData.isChallenge)
            return false;

        bool result = false;

        if (nowTutorialList == null)
            nowTutorialList = new List<TutorialInfo_Json>();
        else
            nowTutorialList.Clear();

        for (int i = 0; i < Singleton<NetworkManager>.Instance.tutorialList.Count; i++)
        {
            if (Singleton<NetworkManager>.Instance.tutorialList[i].location == 0 && Singleton<NetworkManager>.Instance.tutorialList[i].gid == level)
            {
                nowTutorialList.Add(Singleton<NetworkManager>.Instance.tutorialList[i]);
            }
        }

        if (nowTutorialList.Count > 0)
        {
            result = ShowTutorial(currentOrderId);
            if (!result)
            {
                if (coordiPos != null)
                {
                    for (int i = 0; i < coordiPos.Count; i++)
                    {
                        HexaObject hexaObj = CreateManager.Instance.SelectBlockData(coordiPos[i].x, coordiPos[i].y);
                        TileObject tileObj = CreateManager.Instance.SelectTileData(coordiPos[i].x, coordiPos[i].y);

                        if (hexaObj != null)
                            hexaObj.SetTutorialBlockInit();
                        if (tileObj != null)
                            tileObj.initTutorialTile();
                    }
                }

                UIManager.Instance.InitDepth();

                Switch.SetActive(false);

            }
        }
        return result;
    }
    /// <summary>
    /// Shows the step whose order equals orderId and returns false, with no side effects, if there
    /// is none. It returns false as well, after calling SkipButton, when an item step cannot be
    /// played. Success increments currentOrderId.
    /// </summary>
    public bool ShowTutorial(int orderId)
    {
        currentTutorial = nowTutorialList.Find((Item) => Item.order == orderId);
        if (currentTutorial == null)
            return false;

        // Icons from the previous step are cleared before new ones are spawned into the same
        // fields.
        if (PathologicalGames.PoolManager.Pools["PoolManager_GameUI"].IsSpawned(IconMove))
            PathologicalGames.PoolManager.Pools["PoolManager_GameUI"].Despawn(IconMove);
        if (PathologicalGames.PoolManager.Pools["PoolManager_GameUI"].IsSpawned(IconFinger))
        {
            IconFinger.DOKill();
            PathologicalGames.PoolManager.Pools["PoolManager_GameUI"].Despawn(IconFinger);
            IconFinger = null;
        }


        HintManager.Instance.ResetHintList();

        Debug.Log("orderId : " + orderId);

        // isTutorial is set again here, because CLoseNextStep clears it just before calling this
        // method.
        GameGlobalData.isTutorial = true;
        GameGlobalData.isTutorialFinished = false;

        Switch.SetActive(true);


        // coordiPos is reassigned only in the final else branch, so clearing it keeps move, goal
        // and play steps from re-highlighting the previous step's cells.
        if (coordiPos != null)
            coordiPos.Clear();
        if (movePos != null)
            movePos.Clear();
        if (startPos != null)
            startPos.Clear();

        Blocker.SetActive(false);
        moveBlocker.SetActive(false);
        goalBlocker.SetActive(false);

        // The coordination string is either a keyword or a cell list. "move" and "goal" each
        // enable their own blocker and a fixed arrow; the "play_" keywords hide the overlay and
        // open TutorialPlayPopup instead; anything else is parsed as '^'-separated x_y cells
        // behind the general Blocker.
        if (currentTutorial.coordination == "move")
        {
            moveBlocker.SetActive(true);

            IconMove = PathologicalGames.PoolManager.Pools["PoolManager_GameUI"].Spawn("Icon_Arrow");
            IconMove.localPosition = new Vector3(0.044f, 4.49f, -1400f);
            IconMove.Rotate(new Vector3(0, 0, 180));
        }
        else if (currentTutorial.coordination == "goal")
        {
            goalBlocker.SetActive(true);

            IconMove = PathologicalGames.PoolManager.Pools["PoolManager_GameUI"].Spawn("Icon_Arrow");
            IconMove.localPosition = new Vector3(-2.23f, 4.39f, -1400f);
            IconMove.Rotate(new Vector3(0, 0, 180));
        }
        else if (currentTutorial.coordination == "play_jack")
        {
            // With Switch hidden for popup steps, a later CloseTutorial call returns immediately,
            // because it checks Switch.activeSelf.
            Switch.SetActive(false);
            PopupSingleton<TutorialPlayPopup>.Instance.tutoIDX = 1;
            // The text_key holds "title^description". With fewer than two parts the popup keeps
            // its previous texts but is still shown.
            List<string> splitData = ParsePlayTutoText(currentTutorial.text_key);
            if (splitData.Count > 1)
            {
                Singleton<LocaleManager>.Instance.SetString(PopupSingleton<TutorialPlayPopup>.Instance.titleText, splitData[0]);
                Singleton<LocaleManager>.Instance.SetString(PopupSingleton<TutorialPlayPopup>.Instance.descriptionText, splitData[1]);
            }

            PopupSingleton<TutorialPlayPopup>.Instance.ShowPopup();
        }
        else if (currentTutorial.coordination == "play_tile")
        {
            Switch.SetActive(false);
            PopupSingleton<TutorialPlayPopup>.Instance.tutoIDX = 2;
            List<string> splitData = ParsePlayTutoText(currentTutorial.text_key);
            if (splitData.Count > 1)
            {
                Singleton<LocaleManager>.Instance.SetString(PopupSingleton<TutorialPlayPopup>.Instance.titleText, splitData[0]);
                Singleton<LocaleManager>.Instance.SetString(PopupSingleton<TutorialPlayPopup>.Instance.descriptionText, splitData[1]);
            }
            PopupSingleton<TutorialPlayPopup>.Instance.ShowPopup();
        }
        else if (currentTutorial.coordination == "play_topspin")
        {
            Switch.SetActive(false);
            PopupSingleton<TutorialPlayPopup>.Instance.tutoIDX = 3;
            List<string> splitData = ParsePlayTutoText(currentTutorial.text_key);
            if (splitData.Count > 1)
            {
                Singleton<LocaleManager>.Instance.SetString(PopupSingleton<TutorialPlayPopup>.Instance.titleText, splitData[0]);
                Singleton<LocaleManager>.Instance.SetString(PopupSingleton<TutorialPlayPopup>.Instance.descriptionText, splitData[1]);
            }
            PopupSingleton<TutorialPlayPopup>.Instance.ShowPopup();
        }
        else
        {
            Blocker.SetActive(true);
            coordiPos = ParseBlockPosition(currentTutorial.coordination);
        }

        // isBoomerang becomes true for any non-empty string, but bmData is replaced only when the
        // string splits into exactly two parts, e.g. "4_7" gives x 4, y 7.
        if (currentTutorial.boomerang_coord != null && currentTutorial.boomerang_coord != string.Empty)
        {
            isBoomerang = true;

            string[] res = currentTutorial.boomerang_coord.Split(SEPARATOR_WITH_DROPBLOCKS, StringSplitOptions.RemoveEmptyEntries);
            if (res.Length == 2)
            {
                DataPos coordi = new DataPos();

                // int.Parse throws FormatException if a part is not an integer.
                coordi.x = int.Parse(res[0]);
                coordi.y = int.Parse(res[1]);

                bmData = coordi;
            }
        }
        else
        {
            isBoomerang = false;
        }

        // Both fields are parsed on every step; an empty string gives an empty list, and a null
        // string would throw inside Split.
        movePos = ParseBlockPosition(currentTutorial.move_position);

        startPos = ParseBlockPosition(currentTutorial.start_block_point);

        // Even indices use the Bunny name and odd indices the Teddy name. Sprites are swapped
        // within each pair: index 0 uses sprite 1, 1 uses 0, 2 uses 3, and so on. Any other index
        // keeps the previous step's name and image.
        if (currentTutorial.character_index == 0)
        {
            Singleton<LocaleManager>.Instance.SetString(characterName, strID_Bunny);
            characterImage.sprite = charImage[1];
            characterImage.SetNativeSize();
        }
        else if (currentTutorial.character_index == 1)
        {
            Singleton<LocaleManager>.Instance.SetString(characterName, strID_Teddy);
            characterImage.sprite = charImage[0];
            characterImage.SetNativeSize();
        }
        else if (currentTutorial.character_index == 2)
        {
            Singleton<LocaleManager>.Instance.SetString(characterName, strID_Bunny);
            characterImage.sprite = charImage[3];
            characterImage.SetNativeSize();
        }
        else if (currentTutorial.character_index == 3)
        {
            Singleton<LocaleManager>.Instance.SetString(characterName, strID_Teddy);
            characterImage.sprite = charImage[2];
            characterImage.SetNativeSize();
        }
        else if (currentTutorial.character_index == 4)
        {
            Singleton<LocaleManager>.Instance.SetString(characterName, strID_Bunny);
            characterImage.sprite = charImage[5];
            characterImage.SetNativeSize();
        }
        else if (currentTutorial.character_index == 5)
        {
            Singleton<LocaleManager>.Instance.SetString(characterName, strID_Teddy);
            characterImage.sprite = charImage[4];
            characterImage.SetNativeSize();
        }

        // Keys containing '^' are title/description pairs for the play popup, so they are not
        // written to the dialog text, which keeps its previous value.
        if (!currentTutorial.text_key.Contains("^"))
            Singleton<LocaleManager>.Instance.SetString(desText, currentTutorial.text_key);


        // "0" anchors the dialog high and "1" anchors it low, each with its own skip-button
        // offset. Any other value leaves both where the last step put them.
        if (currentTutorial.text_location == "0")
        {
            desWindow.anchoredPosition = new Vector2(0f, 428f);
            SkipBtn.anchoredPosition = new Vector2(-229f, 290f);
        }
        else if (currentTutorial.text_location == "1")
        {
            desWindow.anchoredPosition = new Vector2(0f, -544f);
            SkipBtn.anchoredPosition = new Vector2(-229f, 412f);
        }

        // Tap-to-continue step: the button object is active at once, but its image appears only
        // after a 1.5 s UniRx timer, which delays the visible prompt.
        if (currentTutorial.is_action == 0)
        {
            NextButtonObj.SetActive(true);

            NextButtonImage.SetActive(false);

            Observable.Timer(TimeSpan.FromSeconds(1.5f)).Subscribe(_ =>
            {
                NextButtonImage.SetActive(true);
            });

            isSwapAction = false;
        }
        else if (currentTutorial.is_action == 1)
        {
            // Action step: with no next button, the step can end only through code that reacts to
            // the player's move.
            NextButtonObj.SetActive(false);

            isSwapAction = true;
        }


        // Blocks are highlighted for every listed cell, but tiles only when tile_mode is 1;
        // teardown still resets both.
        if (coordiPos != null)
        {
            for (int i = 0; i < coordiPos.Count; i++)
            {
                HexaObject hexaObj = CreateManager.Instance.SelectBlockData(coordiPos[i].x, coordiPos[i].y);

                if (hexaObj != null)
                    hexaObj.SetTutorialBlock();

                if (currentTutorial.tile_mode == 1)
                {
                    TileObject tileObj = CreateManager.Instance.SelectTileData(coordiPos[i].x, coordiPos[i].y);

                    if (tileObj != null)
                        tileObj.SetTutorialTile();
                }
            }

        }

        // Arrow indices 1 to 12 spawn "Icon_Move1" and 13 or more spawn "Icon_Arrow". Only 1 to 8
        // and 13 get a position offset from startPos[0] and a rotation here. Nothing is spawned
        // when startPos is empty.
        if (currentTutorial.arrow_index > 0)
        {
            if (startPos.Count > 0)
            {
                if (currentTutorial.arrow_index < 13)
                {
                    IconMove = PathologicalGames.PoolManager.Pools["PoolManager_GameUI"].Spawn("Icon_Move1");
                }
                else
                {
                    IconMove = PathologicalGames.PoolManager.Pools["PoolManager_GameUI"].Spawn("Icon_Arrow");
                    IconMove.Rotate(new Vector3(0, 0, 0));
                }


                if (currentTutorial.arrow_index == 1)
                {
                    IconMove.localPosition = ObjectUtils.Instance.GetPosFXTuto(startPos[0].x, startPos[0].y, 0.26f, 0.643f);
                    IconMove.Rotate(new Vector3(0, 190, 60));
                }
                if (currentTutorial.arrow_index == 2)
                {
                    IconMove.localPosition = ObjectUtils.Instance.GetPosFXTuto(startPos[0].x, startPos[0].y, 0.581f, -0.366f);
                    IconMove.Rotate(new Vector3(0, 180, 180));
                }
                if (currentTutorial.arrow_index == 3)
                {
                    IconMove.localPosition = ObjectUtils.Instance.GetPosFXTuto(startPos[0].x, startPos[0].y, -0.319f, -0.668f);
                    IconMove.Rotate(new Vector3(0, 180, -120));
                }
                if (currentTutorial.arrow_index == 4)
                {
                    IconMove.localPosition = ObjectUtils.Instance.GetPosFXTuto(startPos[0].x, startPos[0].y, -0.542f, 0.438f);
                    IconMove.Rotate(new Vector3(0, 180, 0));
                }
                if (currentTutorial.arrow_index == 5)
                {
                    IconMove.localPosition = ObjectUtils.Instance.GetPosFXTuto(startPos[0].x, startPos[0].y, -0.323f, 0.657f);
                    IconMove.Rotate(new Vector3(0, 0, 60));
                }
                if (currentTutorial.arrow_index == 6)
                {
                    IconMove.localPosition = ObjectUtils.Instance.GetPosFXTuto(startPos[0].x, startPos[0].y, -0.569f, -0.31f);
                    IconMove.Rotate(new Vector3(0, 0, 180));
                }
                if (currentTutorial.arrow_index == 7)
                {
                    IconMove.localPosition = ObjectUtils.Instance.GetPosFXTuto(startPos[0].x, startPos[0].y, 0.252f, -0.63f);
                    IconMove.Rotate(new Vector3(0, 0, -120));
                }
                if (currentTutorial.arrow_index == 8)
                {
                    IconMove.localPosition = ObjectUtils.Instance.GetPosFXTuto(startPos[0].x, startPos[0].y, 0.544f, 0.347f);
                    IconMove.Rotate(new Vector3(0, 0, 0));
                }
                if (currentTutorial.arrow_index == 13)
                {
                    IconMove.localPosition = ObjectUtils.Instance.GetPosFXTuto(startPos[0].x, startPos[0].y, -0.02f, 0.958f);
                    IconMove.Rotate(new Vector3(0, 0, 0));
                }
            }

            // The finger needs two points; it starts on movePos[0] and loops towards movePos[1].
            if (movePos.Count > 1)
            {
                IconFinger = PathologicalGames.PoolManager.Pools["PoolManager_GameUI"].Spawn("Icon_Finger");
                IconFinger.localPosition = ObjectUtils.Instance.GetPosFXTutoFinger(movePos[0].x, movePos[0].y, -0.3f);

                fingerMove1 = ObjectUtils.Instance.GetPosFXTutoFinger(movePos[0].x, movePos[0].y, -0.3f);
                fingerMove2 = ObjectUtils.Instance.GetPosFXTutoFinger(movePos[1].x, movePos[1].y, -0.3f);

                FingerMove1();
            }
        }

        // Item steps: if any owned-item entry with this iid has a count of 0 or less, or the
        // step's gid is not the user's current game_level, the whole tutorial is skipped.
        // Returning false here leaves currentOrderId unchanged.
        if (currentTutorial.item_index > 0)
        {

            for (int i = 0; i < Singleton<NetworkManager>.Instance.userInfo.myItemList.Count; i++)
            {
                if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].iid == currentTutorial.item_index)
                {
                    if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].item_cnt <= 0)
                    {
                        SkipButton();
                        return false;
                    }
                }
            }

            if (currentTutorial.gid != Singleton<NetworkManager>.Instance.userInfo.game_level)
            {
                SkipButton();
                return false;
            }

            // Spawned at its pool default position; each known item index below moves it over that
            // item's button.
            IconMove = PathologicalGames.PoolManager.Pools["PoolManager_GameUI"].Spawn("Icon_Arrow");
            IconMove.Rotate(new Vector3(0, 0, 0));

			// Event label is NowPlayLevel + 3, padded to two digits. For example, NowPlayLevel 4
			// gives "07" and the event text "07-1. Tutorial: Level 4-1 Start", while NowPlayLevel
			// 12 gives "15".
			string level = string.Empty;
			if (GameGlobalData.NowPlayLevel + 3 < 10)
			{
				level = "0" + (GameGlobalData.NowPlayLevel + 3).ToString();
			}
			else
			{
				level = (GameGlobalData.NowPlayLevel + 3).ToString();
			}

            // Each known item index sets its own UI depth, arrow x position and tutorial flag,
            // then InitFreeCheck. Indices other than 2, 3, 4, 5 and 15 keep the arrow at its spawn
            // position and set no flag.
            if (currentTutorial.item_index == 2)
            {
				FacebookManager.Instance.SendAppEventInitialLaunchFunnel(level + "-1. Tutorial: Level " + GameGlobalData.NowPlayLevel.ToString() + "-1 Start", InitialLaunchFunnelParameter.Null, 0);
                
                itemTutorialLevel = currentTutorial.gid;
                itemTutoIndex = currentTutorial.item_index;
                UIManager.Instance.SetDepth(2);
                IconMove.localPosition = new Vector3(-0.63f, -5.297f, -1400f);

                GameGlobalData.isPunchGunTutorial = true;
                GameGlobalData.isSandShovelGunTutorial = false;
                GameGlobalData.isCrossDartTutorial = false;
                GameGlobalData.isNetGunTutorial = false;

                UIManager.Instance.InitFreeCheck();
            }

            else if (currentTutorial.item_index == 3)
            {
				FacebookManager.Instance.SendAppEventInitialLaunchFunnel(level + "-1. Tutorial: Level " + GameGlobalData.NowPlayLevel.ToString() + "-1 Start", InitialLaunchFunnelParameter.Null, 0);

                itemTutorialLevel = currentTutorial.gid;
                itemTutoIndex = currentTutorial.item_index;
                UIManager.Instance.SetDepth(3);
                IconMove.localPosition = new Vector3(0.731f, -5.297f, -1400f);

                GameGlobalData.isPunchGunTutorial = false;
                GameGlobalData.isSandShovelGunTutorial = true;
                GameGlobalData.isCrossDartTutorial = false;
                GameGlobalData.isNetGunTutorial = false;
                GameGlobalData.isScissorsTutorial = false;

                UIManager.Instance.InitFreeCheck();
            }
            else if (currentTutorial.item_index == 4)
            {
				FacebookManager.Instance.SendAppEventInitialLaunchFunnel(level + "-1. Tutorial: Level " + GameGlobalData.NowPlayLevel.ToString() + "-1 Start", InitialLaunchFunnelParameter.Null, 0);

                itemTutorialLevel = currentTutorial.gid;
                itemTutoIndex = currentTutorial.item_index;
                UIManager.Instance.SetDepth(4);
                IconMove.localPosition = new Vector3(2.166f, -5.297f, -1400f);

                GameGlobalData.isPunchGunTutorial = false;
                GameGlobalData.isSandShovelGunTutorial = false;
                GameGlobalData.isCrossDartTutorial = true;
                GameGlobalData.isNetGunTutorial = false;
                GameGlobalData.isScissorsTutorial = false;

                UIManager.Instance.InitFreeCheck();
            }
            else if (currentTutorial.item_index == 5)
            {
				FacebookManager.Instance.SendAppEventInitialLaunchFunnel(level + "-1. Tutorial: Level " + GameGlobalData.NowPlayLevel.ToString() + "-1 Start", InitialLaunchFunnelParameter.Null, 0);

                itemTutorialLevel = currentTutorial.gid;
                itemTutoIndex = currentTutorial.item_index;
                UIManager.Instance.SetDepth(5);
                IconMove.localPosition = new Vector3(3.657f, -5.297f, -1400f);

                GameGlobalData.isPunchGunTutorial = false;
                GameGlobalData.isSandShovelGunTutorial = false;
                GameGlobalData.isCrossDartTutorial = false;
                GameGlobalData.isNetGunTutorial = true;
                GameGlobalData.isScissorsTutorial = false;

                UIManager.Instance.InitFreeCheck();
            }
            else if (currentTutorial.item_index == 15)
            {
				FacebookManager.Instance.SendAppEventInitialLaunchFunnel(level + "-1. Tutorial: Level " + GameGlobalData.NowPlayLevel.ToString() + "-1 Start", InitialLaunchFunnelParameter.Null, 0);

                itemTutorialLevel = currentTutorial.gid;
                itemTutoIndex = currentTutorial.item_index;
                UIManager.Instance.SetDepth(9);
                IconMove.localPosition = new Vector3(-1.76f, -5.297f, -1400f);

				GameGlobalData.isPunchGunTutorial = false;
				GameGlobalData.isSandShovelGunTutorial = false;
				GameGlobalData.isCrossDartTutorial = false;
				GameGlobalData.isNetGunTutorial = false;
				GameGlobalData.isScissorsTutorial = true;

                UIManager.Instance.InitFreeCheck();
            }
        }

        // The counter advances only here, after a step has been fully shown, so the next Check or
        // CLoseNextStep call asks for the following order.
        AudioManager.PlayEffect(SoundCommon.TUTORIAL, false);

        currentOrderId++;
        return true;
    }

    /// <summary>
    /// Sends the "tutorial finished" funnel event for orders 1 to 4, and only while isFirstAppEvent
    /// is set. Higher orders send nothing. The level prefix is built the same way as in
    /// ShowTutorial.
    /// </summary>
    void FacebookAppEvent(TutorialInfo_Json tuto, int oid)
    {
        if (FacebookManager.Instance.isFirstAppEvent)
        {
            string level = string.Empty;
            if (GameGlobalData.NowPlayLevel + 3 < 10)
            {
                level = "0" + (GameGlobalData.NowPlayLevel + 3).ToString();
            }
            else
            {
                level = (GameGlobalData.NowPlayLevel + 3).ToString();
            }

            if (tuto.order == 1)
            {
                InitialLaunchFunnelManager.SendAppEvent(level + "-2. Tutorial : Level " + tuto.gid.ToString() + " : First Tutorial Finished");
            }
            else if (tuto.order == 2)
            {
                InitialLaunchFunnelManager.SendAppEvent(level + "-2. Tutorial : Level " + tuto.gid.ToString() + " : Second Tutorial Finished");
            }
            else if (tuto.order == 3)
            {
                InitialLaunchFunnelManager.SendAppEvent(level + "-2. Tutorial : Level " + tuto.gid.ToString() + " : Third Tutorial Finished");
            }
            else if (tuto.order == 4)
            {
                InitialLaunchFunnelManager.SendAppEvent(level + "-2. Tutorial : Level " + tuto.gid.ToString() + " : Fourth Tutorial Finished");
            }

        }
    }

    /// <summary>
    /// First half of the finger loop: snap to the start point at full opacity, then move to the end
    /// point over 1 second and hand off to FingerMove2.
    /// </summary>
    void FingerMove1()
    {
        IconFinger.localPosition = fingerMove1;
        IconFinger.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
        IconFinger.DOLocalMove(fingerMove2, 1, false).OnComplete(FingerMove2);
    }

    void FingerMove2()
    {
        // SetTarget ties the fade tween to the finger's transform, so the single IconFinger.DOKill
        // in the teardown code stops this fade as well as the move tween.
        IconFinger.GetComponent<SpriteRenderer>().DOFade(0, 0.3f).SetTarget(IconFinger).OnComplete(FingerMove1);
    }

    /// <summary>
    /// Ends the current step (event, cell reset, depth, icons, overlay) and then asks for the next
    /// order. If that step exists, ShowTutorial turns the overlay and isTutorial back on; otherwise
    /// both stay off.
    /// </summary>
    public void CLoseNextStep()
    {
        // currentOrderId has already been incremented, so the step passed here is still the one
        // that just finished.
        FacebookAppEvent(currentTutorial, currentOrderId);

        if (coordiPos != null)
        {
            for (int i = 0; i < coordiPos.Count; i++)
            {
                HexaObject hexaObj = CreateManager.Instance.SelectBlockData(coordiPos[i].x, coordiPos[i].y);
                TileObject tileObj = CreateManager.Instance.SelectTileData(coordiPos[i].x, coordiPos[i].y);

                if (hexaObj != null)
                    hexaObj.SetTutorialBlockInit();
                if (tileObj != null)
                    tileObj.initTutorialTile();
            }
        }

        UIManager.Instance.InitDepth();

        if (PathologicalGames.PoolManager.Pools["PoolManager_GameUI"].IsSpawned(IconMove))
            PathologicalGames.PoolManager.Pools["PoolManager_GameUI"].Despawn(IconMove);
        if (PathologicalGames.PoolManager.Pools["PoolManager_GameUI"].IsSpawned(IconFinger))
        {
            IconFinger.DOKill();
            PathologicalGames.PoolManager.Pools["PoolManager_GameUI"].Despawn(IconFinger);
            IconFinger = null;
        }

        Switch.SetActive(false);

        GameGlobalData.isTutorial = false;

        ShowTutorial(currentOrderId);
    }

    /// <summary>
    /// Ends the current step without advancing. It does nothing when the overlay is hidden, which
    /// includes play-popup steps and repeated calls.
    /// </summary>
    public void CloseTutorial()
    {
        if(!Switch.activeSelf)
            return;

        FacebookAppEvent(currentTutorial, currentOrderId);

        if (coordiPos != null)
        {
            for (int i = 0; i < coordiPos.Count; i++)
            {
                HexaObject hexaObj = CreateManager.Instance.SelectBlockData(coordiPos[i].x, coordiPos[i].y);
                TileObject tileObj = CreateManager.Instance.SelectTileData(coordiPos[i].x, coordiPos[i].y);

                if (hexaObj != null)
                    hexaObj.SetTutorialBlockInit();
                if (tileObj != null)
                    tileObj.initTutorialTile();
            }
        }

        UIManager.Instance.InitDepth();

        if (PathologicalGames.PoolManager.Pools["PoolManager_GameUI"].IsSpawned(IconMove))
            PathologicalGames.PoolManager.Pools["PoolManager_GameUI"].Despawn(IconMove);
        if (PathologicalGames.PoolManager.Pools["PoolManager_GameUI"].IsSpawned(IconFinger))
        {
            IconFinger.DOKill();
            PathologicalGames.PoolManager.Pools["PoolManager_GameUI"].Despawn(IconFinger);
            IconFinger = null;
        }

        Switch.SetActive(false);

        GameGlobalData.isTutorial = false;
    }

    /// <summary>
    /// Same teardown as CloseTutorial, but unconditional and without the analytics event. It also
    /// sets isSkip, so no further step is offered by the Check methods.
    /// </summary>
    public void SkipButton()
    {
        isSkip = true;

        if (coordiPos != null)
        {
            for (int i = 0; i < coordiPos.Count; i++)
            {
                HexaObject hexaObj = CreateManager.Instance.SelectBlockData(coordiPos[i].x, coordiPos[i].y);
                TileObject tileObj = CreateManager.Instance.SelectTileData(coordiPos[i].x, coordiPos[i].y);

                if (hexaObj != null)
                    hexaObj.SetTutorialBlockInit();
                if (tileObj != null)
                    tileObj.initTutorialTile();
            }
        }

        UIManager.Instance.InitDepth();

        if (PathologicalGames.PoolManager.Pools["PoolManager_GameUI"].IsSpawned(IconMove))
            PathologicalGames.PoolManager.Pools["PoolManager_GameUI"].Despawn(IconMove);
        if (PathologicalGames.PoolManager.Pools["PoolManager_GameUI"].IsSpawned(IconFinger))
        {
            IconFinger.DOKill();
            PathologicalGames.PoolManager.Pools["PoolManager_GameUI"].Despawn(IconFinger);
            IconFinger = null;
        }

        Switch.SetActive(false);

        GameGlobalData.isTutorial = false;
    }

    /// <summary>
    /// Splits on '^' into entries and on '_' into x and y, keeping only entries with exactly two
    /// parts. For example, "3_4^5_6^7" gives (3,4) and (5,6), and "7" is dropped. An empty string
    /// yields an empty list; a non-numeric part throws.
    /// </summary>
    private List<DataPos> ParseBlockPosition(string data)
    {
        List<DataPos> result = new List<DataPos>();

        string[] splitWithDropBlockType = data.Split(SEPARATOR_OF_DROPBLOCKTYPE, StringSplitOptions.RemoveEmptyEntries);

        for (int i = 0; i < splitWithDropBlockType.Length; i++)
        {
            string[] res = splitWithDropBlockType[i].Split(SEPARATOR_WITH_DROPBLOCKS, StringSplitOptions.RemoveEmptyEntries);

            if (res.Length == 2)
            {
                DataPos coordi = new DataPos();

                coordi.x = int.Parse(res[0]);
                coordi.y = int.Parse(res[1]);

                result.Add(coordi);
            }
        }

        return result;
    }

    /// <summary>
    /// Splits on '^' with empty entries removed. "Title^Desc" gives two items, but "^Desc" gives
    /// only one, so ShowTutorial's count check skips setting the popup texts.
    /// </summary>
    private List<string> ParsePlayTutoText(string data)
    {
        List<string> result = new List<string>();
        string[] splitWithDropBlockType = data.Split(SEPARATOR_OF_DROPBLOCKTYPE, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < splitWithDropBlockType.Length; i++)
        {
            result.Add(splitWithDropBlockType[i]);
        }
        return result;
    }
}
