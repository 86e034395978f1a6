/*
 * Drives a treasure-level map screen. It paints a row of level balls by comparing each ball's
 * index with userInfo.game_level_tbox, fills reward slot widgets from the server reward list,
 * plays box-opening and level-advance sequences, and places the player's pooled picture above the
 * current ball. SetTreasureStage is the main entry: it resets the box and reward objects, picks
 * the first-open animation or the idle box, paints the balls, and may call MoveNextLevel, whose
 * timers raise the level and then call SetTreasureStage again. Sequences run on coroutines and
 * UniRx timers with fixed delays, and the shared isMoveTreasureLevel flag blocks ball and box
 * clicks while they play. Effects come from the "PoolManager_Stage" pool and are held in idleFX or
 * captured locals, so later timers can despawn them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using PathologicalGames;
using UniRx;

/// <summary>
/// Comes into being through Singleton&lt;TreasureboxManager&gt;, and StartCoroutine below relies on
/// that base being a MonoBehaviour. Every method reads the current treasure level live from
/// Singleton&lt;NetworkManager&gt;.Instance.userInfo.game_level_tbox rather than caching it, so a
/// change made in MoveNextLevel is seen by all later timer callbacks.
/// </summary>
public class TreasureboxManager : Singleton<TreasureboxManager>
{
    /// <summary>
    /// The player's picture, spawned from the pool in LoadUserPictures and tweened toward the next
    /// ball in MoveNextLevel. It is despawned and replaced each time LoadUserPictures runs, so
    /// other code should not keep its own reference across a SetTreasureStage call.
    /// </summary>
    public Transform myPicture;

    /// <summary>
    /// One transform per level ball, indexed by level minus one through FindLevelball. Its length
    /// sets the highest level that can be found; anything above it yields null.
    /// </summary>
    public Transform[] LevelTransforms;
    /// <summary>
    /// Ball sprites, indexed in parallel with LevelText and FlagObject. The painting loops run over
    /// TLevelImage.Length and use the same index in the other two arrays, so those must be at least
    /// as long.
    /// </summary>
    public Image[] TLevelImage;
    public Text[] LevelText;
    public GameObject[] FlagObject;
    /// <summary>
    /// Set while a level-open or level-advance sequence is running. While it is true,
    /// ClickTreasureBox and ClickTreasureLevelBall return at once. The closing timers of those
    /// sequences clear it.
    /// </summary>
    public bool isMoveTreasureLevel;
    /// <summary>
    /// The single tracked idle effect on the current ball. Every place that spawns a new one first
    /// despawns this one if the pool still reports it as spawned, so at most one tracked idle
    /// effect exists.
    /// </summary>
    Transform idleFX;

    /// <summary>
    /// Delay in seconds for the timer that showBoxAni starts right after it switches to the opening
    /// box.
    /// </summary>
    public static readonly float AUDIO_TR_OPEN_DELAY = 0.3f;

    /// <summary>
    /// Element k is the silver layout that holds k+1 rewards. InitRewardSilver turns on exactly one
    /// of them, chosen by how many reward ids are nonzero.
    /// </summary>
    public GameObject[] SilverRewardObject;
    public GameObject[] GoldRewardObject;
    /// <summary>
    /// SilverRewardImageN and SilverRewardTextN belong to the layout with N rewards; element j
    /// shows reward j+1.
    /// </summary>
    public Image[] SilverRewardImage1;
    public Image[] SilverRewardImage2;
    public Image[] SilverRewardImage3;

    public Text[] SilverRewardText1;
    public Text[] SilverRewardText2;
    public Text[] SilverRewardText3;

    /// <summary>
    /// GoldRewardImageN and GoldRewardTextN belong to the gold layout with N rewards
    /// (GoldRewardObject[N-1]); element j shows reward j+1, up to five.
    /// </summary>
    public Image[] GoldRewardImage1;
    public Image[] GoldRewardImage2;
    public Image[] GoldRewardImage3;
    public Image[] GoldRewardImage4;
    public Image[] GoldRewardImage5;

    public Text[] GoldRewardText1;
    public Text[] GoldRewardText2;
    public Text[] GoldRewardText3;
    public Text[] GoldRewardText4;
    public Text[] GoldRewardText5;

    /// <summary>
    /// Index 1 is shown when the level has reached 6 or more; SetTreasureStage hides both entries
    /// before deciding.
    /// </summary>
    public GameObject[] CompleteObject;

    /// <summary>
    /// Two states of the box: BoxStart is shown only during the opening animation in showBoxAni,
    /// and BoxIdle the rest of the time.
    /// </summary>
    public GameObject BoxIdle;
    public GameObject BoxStart;

    public RectTransform BackButton;

    public GameObject GoldBoxObj;
    public GameObject SilverBoxObj;

    public int cc = 10;
    public int cc1 = 15;

    /// <summary>
    /// Protected, so outside code cannot create the class with new and gets the instance through
    /// Singleton&lt;TreasureboxManager&gt;.Instance.
    /// </summary>
    protected TreasureboxManager()
    {
    }

    /// <summary>
    /// Maps a reward id to its icon in ImageManager.TreasureRewardIconImage. Ids 1 to 11 and 13 use
    /// element id minus one, so 13 gives element 12. Id 15 gives element 11. Any other id,
    /// including 0, 12, 14 or negatives, falls through every branch and returns null, which leaves
    /// the Image with no sprite.
    /// </summary>
    Sprite getIconImage(int idx)
    {
        Sprite returnIcon = null;

        if (idx == 1)
        {
            returnIcon = Singleton<ImageManager>.Instance.TreasureRewardIconImage[idx - 1];
        }
        else if (idx == 1)
        {
            returnIcon = Singleton<ImageManager>.Instance.TreasureRewardIconImage[idx - 1];
        }
        else if (idx == 2)
        {
            returnIcon = Singleton<ImageManager>.Instance.TreasureRewardIconImage[idx - 1];
        }
        else if (idx == 3)
        {
            returnIcon = Singleton<ImageManager>.Instance.TreasureRewardIconImage[idx - 1];
        }
        else if (idx == 4)
        {
            returnIcon = Singleton<ImageManager>.Instance.TreasureRewardIconImage[idx - 1];
        }
        else if (idx == 5)
        {
            returnIcon = Singleton<ImageManager>.Instance.TreasureRewardIconImage[idx - 1];
        }
        else if (idx == 6)
        {
            returnIcon = Singleton<ImageManager>.Instance.TreasureRewardIconImage[idx - 1];
        }
        else if (idx == 7)
        {
            returnIcon = Singleton<ImageManager>.Instance.TreasureRewardIconImage[idx - 1];
        }
        else if (idx == 8) // 8
        {
            returnIcon = Singleton<ImageManager>.Instance.TreasureRewardIconImage[idx - 1];
        }
        else if (idx == 9) // 9
        {
            returnIcon = Singleton<ImageManager>.Instance.TreasureRewardIconImage[idx - 1];
        }
        else if (idx == 10) // 10
        {
            returnIcon = Singleton<ImageManager>.Instance.TreasureRewardIconImage[idx - 1];
        }
        else if (idx == 11) // 11
        {
            returnIcon = Singleton<ImageManager>.Instance.TreasureRewardIconImage[idx - 1];
        }
        else if (idx == 13) // 13
        {
            returnIcon = Singleton<ImageManager>.Instance.TreasureRewardIconImage[idx - 1];
        }

        else if (idx == 15)
        {
            returnIcon = Singleton<ImageManager>.Instance.TreasureRewardIconImage[11];
        }

        return returnIcon;
    }

    /// <summary>
    /// Fills one silver reward layout from the reward entry with gid 5. The number of nonzero ids
    /// among reward_1..reward_5 selects the layout, and the slots filled are reward_1 up to
    /// reward_count in order. The data must therefore have its nonzero ids packed from reward_1
    /// upward. A count of 0, or of 4 or 5, turns on no silver layout.
    /// </summary>
    void InitRewardSilver()
    {
        TreasureRewardsInfo trInfo = null;

        // When the list has no entry with gid 5, trInfo stays null and the method changes nothing.
        trInfo = Singleton<NetworkManager>.Instance.tBoxRewardList.Find(Item => Item.gid == 5);

        int idx = 0;

        if(trInfo != null)
        {
            

            // Counts the nonzero reward ids. Example: ids 3, 7, 0, 0, 0 give a count of 2.
            if(trInfo.reward_1 != 0)
            {
                idx = idx + 1;
            }

            if(trInfo.reward_2 != 0)
            {
                idx = idx + 1;
            }

            if(trInfo.reward_3 != 0)
            {
                idx = idx + 1;
            }

            if(trInfo.reward_4 != 0)
            {
                idx = idx + 1;
            }

            if(trInfo.reward_5 != 0)
            {
                idx = idx + 1;
            }

            

            // The count picks the layout. With a count of 2, SilverRewardObject[1] is activated
            // and slots 0 and 1 of SilverRewardImage2 and SilverRewardText2 are filled from
            // reward_1 and reward_2.
            if (idx == 1)
            {
                SilverRewardObject[0].SetActive(true);

                SilverRewardImage1[0].sprite = getIconImage(trInfo.reward_1);

                // Ids 11 and 13 show their amount as hours, dividing it by 60 twice. For example,
                // 7200 shows as "2hr". Every other id shows a count with an x prefix, so 3 shows
                // as "x3".
                if(trInfo.reward_1 == 11 || trInfo.reward_1 == 13)
                {
                    SilverRewardText1[0].text = (trInfo.reward_1_num / 60 / 60).ToString() + "hr";
                }
                else
                {
                    SilverRewardText1[0].text = "x" + trInfo.reward_1_num.ToString();
                }
            }
            else if(idx == 2)
            {
                SilverRewardObject[1].SetActive(true);

                SilverRewardImage2[0].sprite = getIconImage(trInfo.reward_1);

                if(trInfo.reward_1 == 11 || trInfo.reward_1 == 13)
                {
                    SilverRewardText2[0].text = (trInfo.reward_1_num / 60 / 60).ToString() + "hr";
                }
                else
                {
                    SilverRewardText2[0].text = "x" + trInfo.reward_1_num.ToString();
                }

                SilverRewardImage2[1].sprite = getIconImage(trInfo.reward_2);

                if(trInfo.reward_2 == 11 || trInfo.reward_2 == 13)
                {
                    SilverRewardText2[1].text = (trInfo.reward_2_num / 60 / 60).ToString() + "hr";
                }
                else
                {
                    SilverRewardText2[1].text = "x" + trInfo.reward_2_num.ToString();
                }
            }
            else if(idx == 3)
            {
                SilverRewardObject[2].SetActive(true);

                SilverRewardImage3[0].sprite = getIconImage(trInfo.reward_1);

                if(trInfo.reward_1 == 11 || trInfo.reward_1 == 13)
                {
                    SilverRewardText3[0].text = (trInfo.reward_1_num / 60 / 60).ToString() + "hr";
                }
                else
                {
                    SilverRewardText3[0].text = "x" + trInfo.reward_1_num.ToString();
                }

                SilverRewardImage3[1].sprite = getIconImage(trInfo.reward_2);

                if(trInfo.reward_2 == 11 || trInfo.reward_2 == 13)
                {
                    SilverRewardText3[1].text = (trInfo.reward_2_num / 60 / 60).ToString() + "hr";
                }
                else
                {
                    SilverRewardText3[1].text = "x" + trInfo.reward_2_num.ToString();
                }

                SilverRewardImage3[2].sprite = getIconImage(trInfo.reward_3);

                if(trInfo.reward_3 == 11 || trInfo.reward_3 == 13)
                {
                    SilverRewardText3[2].text = (trInfo.reward_3_num / 60 / 60).ToString() + "hr";
                }
                else
                {
                    SilverRewardText3[2].text = "x" + trInfo.reward_3_num.ToString();
                }
            }
        }
    }

    /// <summary>
    /// Gold version of the same fill, from the reward entry with gid 5, with layouts for one to
    /// five rewards. It is called from showBoxAni and SetTreasureStage only while the level is
    /// below 6. It does not hide other gold layouts itself; SetTreasureStage hides them all first.
    /// </summary>
    void InitRewardGold()
    {
        TreasureRewardsInfo trInfo = null;

        // If no entry matches, trInfo is null and no gold layout is turned on.
        trInfo = Singleton<NetworkManager>.Instance.tBoxRewardList.Find(Item => Item.gid == 5);

        int idx = 0;

        if(trInfo != null)
        {
            if(trInfo.reward_1 != 0)
            {
                idx = idx + 1;
            }

            if(trInfo.reward_2 != 0)
            {
                idx = idx + 1;
            }

            if(trInfo.reward_3 != 0)
            {
                idx = idx + 1;
            }

            if(trInfo.reward_4 != 0)
            {
                idx = idx + 1;
            }

            if(trInfo.reward_5 != 0)
            {
                idx = idx + 1;
            }

            // Count N in 1..5 activates GoldRewardObject[N-1] and fills slots 0..N-1 of
            // GoldRewardImageN and GoldRewardTextN. Example: four nonzero ids use GoldRewardImage4
            // and GoldRewardText4 with reward_1..reward_4. A count of 0 shows nothing.
            if (idx == 1)
            {
                GoldRewardObject[0].SetActive(true);

                GoldRewardImage1[0].sprite = getIconImage(trInfo.reward_1);

                // Same hour rule as in the silver layouts: ids 11 and 13 have their amount divided
                // by 60 twice with an "hr" suffix, for example 3600 shows as "1hr". Other ids get
                // an "x" prefix.
                if(trInfo.reward_1 == 11 || trInfo.reward_1 == 13)
                {
                    GoldRewardText1[0].text = (trInfo.reward_1_num / 60 / 60).ToString() + "hr";
                }
                else
                {
                    GoldRewardText1[0].text = "x" + trInfo.reward_1_num.ToString();
                }
            }
            else if(idx == 2)
            {
                GoldRewardObject[1].SetActive(true);

                GoldRewardImage2[0].sprite = getIconImage(trInfo.reward_1);

                if(trInfo.reward_1 == 11 || trInfo.reward_1 == 13)
                {
                    GoldRewardText2[0].text = (trInfo.reward_1_num / 60 / 60).ToString() + "hr";
                }
                else
                {
                    GoldRewardText2[0].text = "x" + trInfo.reward_1_num.ToString();
                }

                GoldRewardImage2[1].sprite = getIconImage(trInfo.reward_2);

                if(trInfo.reward_2 == 11 || trInfo.reward_2 == 13)
                {
                    GoldRewardText2[1].text = (trInfo.reward_2_num / 60 / 60).ToString() + "hr";
                }
                else
                {
                    GoldRewardText2[1].text = "x" + trInfo.reward_2_num.ToString();
                }
            }
            else if(idx == 3)
            {
                GoldRewardObject[2].SetActive(true);

                GoldRewardImage3[0].sprite = getIconImage(trInfo.reward_1);

                if(trInfo.reward_1 == 11 || trInfo.reward_1 == 13)
                {
                    GoldRewardText3[0].text = (trInfo.reward_1_num / 60 / 60).ToString() + "hr";
                }
                else
                {
                    GoldRewardText3[0].text = "x" + trInfo.reward_1_num.ToString();
                }

                GoldRewardImage3[1].sprite = getIconImage(trInfo.reward_2);

                if(trInfo.reward_2 == 11 || trInfo.reward_2 == 13)
                {
                    GoldRewardText3[1].text = (trInfo.reward_2_num / 60 / 60).ToString() + "hr";
                }
                else
                {
                    GoldRewardText3[1].text = "x" + trInfo.reward_2_num.ToString();
                }

                GoldRewardImage3[2].sprite = getIconImage(trInfo.reward_3);

                if(trInfo.reward_3 == 11 || trInfo.reward_3 == 13)
                {
                    GoldRewardText3[2].text = (trInfo.reward_3_num / 60 / 60).ToString() + "hr";
                }
                else
                {
                    GoldRewardText3[2].text = "x" + trInfo.reward_3_num.ToString();
                }
            }
            else if(idx == 4)
            {
                GoldRewardObject[3].SetActive(true);

                GoldRewardImage4[0].sprite = getIconImage(trInfo.reward_1);

                if(trInfo.reward_1 == 11 || trInfo.reward_1 == 13)
                {
                    GoldRewardText4[0].text = (trInfo.reward_1_num / 60 / 60).ToString() + "hr";
                }
                else
                {
                    GoldRewardText4[0].text = "x" + trInfo.reward_1_num.ToString();
                }

                GoldRewardImage4[1].sprite = getIconImage(trInfo.reward_2);

                if(trInfo.reward_2 == 11 || trInfo.reward_2 == 13)
                {
                    GoldRewardText4[1].text = (trInfo.reward_2_num / 60 / 60).ToString() + "hr";
                }
                else
                {
                    GoldRewardText4[1].text = "x" + trInfo.reward_2_num.ToString();
                }

                GoldRewardImage4[2].sprite = getIconImage(trInfo.reward_3);

                if(trInfo.reward_3 == 11 || trInfo.reward_3 == 13)
                {
                    GoldRewardText4[2].text = (trInfo.reward_3_num / 60 / 60).ToString() + "hr";
                }
                else
                {
                    GoldRewardText4[2].text = "x" + trInfo.reward_3_num.ToString();
                }

                GoldRewardImage4[3].sprite = getIconImage(trInfo.reward_4);

                if(trInfo.reward_4 == 11 || trInfo.reward_4 == 13)
                {
                    GoldRewardText4[3].text = (trInfo.reward_4_num / 60 / 60).ToString() + "hr";
                }
                else
                {
                    GoldRewardText4[3].text = "x" + trInfo.reward_4_num.ToString();
                }
            }
            else if(idx == 5)
            {
                GoldRewardObject[4].SetActive(true);

                GoldRewardImage5[0].sprite = getIconImage(trInfo.reward_1);

                if(trInfo.reward_1 == 11 || trInfo.reward_1 == 13)
                {
                    GoldRewardText5[0].text = (trInfo.reward_1_num / 60 / 60).ToString() + "hr";
                }
                else
                {
                    GoldRewardText5[0].text = "x" + trInfo.reward_1_num.ToString();
                }

                GoldRewardImage5[1].sprite = getIconImage(trInfo.reward_2);

                if(trInfo.reward_2 == 11 || trInfo.reward_2 == 13)
                {
                    GoldRewardText5[1].text = (trInfo.reward_2_num / 60 / 60).ToString() + "hr";
                }
                else
                {
                    GoldRewardText5[1].text = "x" + trInfo.reward_2_num.ToString();
                }

                GoldRewardImage5[2].sprite = getIconImage(trInfo.reward_3);

                if(trInfo.reward_3 == 11 || trInfo.reward_3 == 13)
                {
                    GoldRewardText5[2].text = (trInfo.reward_3_num / 60 / 60).ToString() + "hr";
                }
                else
                {
                    GoldRewardText5[2].text = "x" + trInfo.reward_3_num.ToString();
                }

                GoldRewardImage5[3].sprite = getIconImage(trInfo.reward_4);

                if(trInfo.reward_4 == 11 || trInfo.reward_4 == 13)
                {
                    GoldRewardText5[3].text = (trInfo.reward_4_num / 60 / 60).ToString() + "hr";
                }
                else
                {
                    GoldRewardText5[3].text = "x" + trInfo.reward_4_num.ToString();
                }

                GoldRewardImage5[4].sprite = getIconImage(trInfo.reward_5);

                if(trInfo.reward_5 == 11 || trInfo.reward_5 == 13)
                {
                    GoldRewardText5[4].text = (trInfo.reward_5_num / 60 / 60).ToString() + "hr";
                }
                else
                {
                    GoldRewardText5[4].text = "x" + trInfo.reward_5_num.ToString();
                }
                
            }
        }
    }

    /// <summary>
    /// Handles a tap on a reward box. It does nothing while a level sequence is running. Otherwise
    /// it sets showIndex on the TreasureRewardInfoPopup singleton before adding 55 to POPUP_DEFINE,
    /// so the value is already in place when the entry is added.
    /// </summary>
    public void ClickTreasureBox(int idx)
    {
        if(isMoveTreasureLevel == true)
        {
            return;
        }

        PopupSingleton<TreasureRewardInfoPopup>.Instance.showIndex = idx;

        POPUP_DEFINE.Add(55);
    }

    /// <summary>
    /// Handles a tap on a level ball, and only the current level's ball responds. Example: with
    /// game_level_tbox at 3, tapping ball 2 or 4 returns, while tapping ball 3 goes on. It sets
    /// NowPlayLevel to 0 and NowPlayTreasureLevel to the tapped level.
    /// </summary>
    public void ClickTreasureLevelBall(int idx)
    {
        if(isMoveTreasureLevel == true)
        {
            return;
        }

        if(idx != Singleton<NetworkManager>.Instance.userInfo.game_level_tbox)
        {
            return;
        }

        GameGlobalData.NowPlayLevel = 0;

        GameGlobalData.NowPlayTreasureLevel = idx;

        // The clear runs first, so after this call 51 is the only entry in POPUP_DEFINE.
        POPUP_DEFINE.Clear();

        POPUP_DEFINE.Add(51);
    }

    /// <summary>
    /// Box-opening timeline, started by name from SetTreasureStage. It waits 1 s, switches to
    /// BoxStart, shakes the map at about 2.617 s and again at 2.95 s, and restores BoxIdle at about
    /// 3.667 s. It then fills the gold rewards, or shows the complete marker at level 6 or above.
    /// </summary>
    IEnumerator showBoxAni()
    {
        yield return new WaitForSeconds(1f);

        BoxIdle.SetActive(false);
        BoxStart.SetActive(true);

        Observable.Timer(TimeSpan.FromSeconds(AUDIO_TR_OPEN_DELAY)).Subscribe(_ =>
        {
        });

        // The first shake lasts 0.3334 s, the same as the wait before the second shake, so the two
        // shakes run back to back.
        yield return new WaitForSeconds(1.6166f);

        ShakeTopUI(0);

        yield return new WaitForSeconds(0.3334f);

        ShakeTopUI(1);

        yield return new WaitForSeconds(0.717f);

        BoxIdle.SetActive(true);
        BoxStart.SetActive(false);

        if (Singleton<NetworkManager>.Instance.userInfo.game_level_tbox < 6)
        {
            InitRewardGold();
        }
        else
        {
            CompleteObject[1].SetActive(true);
        }
    }

    /// <summary>
    /// Shakes Lobby's TreasureMapObject with DOTween's DOShakePosition: strength 10, vibrato 10,
    /// randomness 90. idx 0 gives a 0.3334 s shake and idx 1 a 1.5 s shake; any other value does
    /// nothing.
    /// </summary>
    public void ShakeTopUI(int idx)
    {
        if(idx == 0)
        {
            Singleton<Lobby>.Instance.TreasureMapObject.transform.DOShakePosition(0.3334f, 10f, 10, 90);
        }
        else if(idx == 1)
        {
            Singleton<Lobby>.Instance.TreasureMapObject.transform.DOShakePosition(1.5f, 10f, 10, 90);
        }
    }

    /// <summary>
    /// Idle-box path used instead of showBoxAni. It shows BoxIdle at once and sets GoldBoxObj
    /// inactive both at once and again one second later.
    /// </summary>
    IEnumerator showIdleTbox()
    {
        GoldBoxObj.SetActive(false);
        BoxIdle.SetActive(true);

        yield return new WaitForSeconds(1f);

        GoldBoxObj.SetActive(false);
    }

    /// <summary>
    /// Rebuilds the whole treasure screen from the current level. It is called from outside and
    /// again by MoveNextLevel's 2.5 s timer, after the level has gone up. Apart from the level-6
    /// early return, it ends by re-placing the player picture with LoadUserPictures.
    /// </summary>
    public void SetTreasureStage()
    {
        // Turns every box, marker and reward layout off first. InitRewardGold only turns one
        // layout on, so without this reset a layout from an earlier call would stay visible beside
        // the new one.
        BoxIdle.SetActive(false);
        BoxStart.SetActive(false);
        CompleteObject[0].SetActive(false);
        CompleteObject[1].SetActive(false);

        for (int i = 0; i < GoldRewardObject.Length; i++)
        {
            GoldRewardObject[i].SetActive(false);
        }

        for (int i = 0; i < SilverRewardObject.Length; i++)
        {
            SilverRewardObject[i].SetActive(false);
        }

         GoldBoxObj.SetActive(false);
         SilverBoxObj.SetActive(false);
        
        // The opening animation plays only when the local open flag is 0 and the level is 1. Both
        // coroutines are started by their string name, so renaming showBoxAni or showIdleTbox
        // would stop them from being found at run time.
        if(Singleton<LocalDataManager>.Instance.GetTresureOpenAni()==0 && Singleton<NetworkManager>.Instance.userInfo.game_level_tbox==1)
        {
            StartCoroutine("showBoxAni");
        }
        else
        {
            StartCoroutine("showIdleTbox");

            // On the idle path the rewards are filled at once, while showBoxAni fills them only at
            // the end of its timeline.
            if (Singleton<NetworkManager>.Instance.userInfo.game_level_tbox < 6)
            {
                InitRewardGold();
            }
            else
            {
                CompleteObject[1].SetActive(true);
            }
        }

        // Level 6 is the finished state. Every ball gets sprite 0 with its flag shown and its
        // number hidden, the clear flag is reset, the complete marker is shown and 58 is added to
        // POPUP_DEFINE. The early return skips LoadUserPictures, so no new player picture is
        // placed in this state.
        if (Singleton<NetworkManager>.Instance.userInfo.game_level_tbox == 6)
        {
            for (int i = 0; i < TLevelImage.Length; i++)
            {
                TLevelImage[i].sprite = Singleton<ImageManager>.Instance.TreasureLevelBallImage[0];
                FlagObject[i].SetActive(true);
                LevelText[i].gameObject.SetActive(false);
            }

            GameGlobalData.isClearLevelTbox = false;
            CompleteObject[1].SetActive(true);

            POPUP_DEFINE.Add(58);
            return;
        }
        else
        {
            // A pending clear moves to the next level only from levels 1 to 4, since level 5 plus
            // one would be the finished level. MoveNextLevel only schedules timers, so the
            // painting below still runs now for the old level and is redone when SetTreasureStage
            // is called again at 2.5 s.
            if(GameGlobalData.isClearLevelTbox == true && Singleton<NetworkManager>.Instance.userInfo.game_level_tbox < 5)
            {
                MoveNextLevel();
            }

            if (Singleton<LocalDataManager>.Instance.GetTresureOpenAni() == 0)
            {
                // First opening of level 1. It locks clicks, calls SetTresureOpenAni, paints the
                // balls, then runs a timed reveal at 3.5 s, 4.5 s and 5.2 s. These delays come
                // after showBoxAni's timeline, which ends at about 3.667 s.
                if(Singleton<NetworkManager>.Instance.userInfo.game_level_tbox == 1)
                {
                    isMoveTreasureLevel = true;

                    Singleton<LocalDataManager>.Instance.SetTresureOpenAni();

                    // Balls above the current level, and the current ball for now, get sprite 1
                    // with white numbers and no flag. Balls below it get sprite 0, green numbers
                    // and a flag. At level 1 no ball lies below, so index 0 is the current ball.
                    for (int i = 0; i < TLevelImage.Length; i++)
                    {
                        if (i > Singleton<NetworkManager>.Instance.userInfo.game_level_tbox - 1)
                        {
                            TLevelImage[i].sprite = Singleton<ImageManager>.Instance.TreasureLevelBallImage[1];
                            FlagObject[i].SetActive(false);
                            LevelText[i].gameObject.SetActive(true);
                            LevelText[i].color = new Color(1, 1, 1);
                        }
                        else if (i == Singleton<NetworkManager>.Instance.userInfo.game_level_tbox - 1)
                        {
                            TLevelImage[i].sprite = Singleton<ImageManager>.Instance.TreasureLevelBallImage[1];
                            FlagObject[i].SetActive(false);
                            LevelText[i].gameObject.SetActive(true);
                            LevelText[i].color = new Color(1, 1, 1); ;
                        }
                        else
                        {
                            TLevelImage[i].sprite = Singleton<ImageManager>.Instance.TreasureLevelBallImage[0];
                            LevelText[i].color = new Color(0.129f, 0.412f, 0.059f);
                            FlagObject[i].SetActive(true);
                            LevelText[i].gameObject.SetActive(false);
                        }
                    }

                    Transform levelOpenFX = null;
                    Transform nextLevle = null;

                    // At 3.5 s this spawns the open effect on the current ball at a local scale of
                    // 100 and switches that ball to sprite 0 with green text. levelOpenFX is
                    // assigned inside this callback, so the 4.5 s timer that despawns it must fire
                    // later.
                    Observable.Timer(TimeSpan.FromSeconds(3.5f)).Subscribe(_ =>
                    {
                        nextLevle = FindLevelball(Singleton<NetworkManager>.Instance.userInfo.game_level_tbox);

                        levelOpenFX = PoolManager.Pools["PoolManager_Stage"].Spawn("FX_TRSLvBallOpen");
                        levelOpenFX.SetParent(nextLevle);
                        levelOpenFX.localPosition = new Vector3(0, 0, 0);
                        levelOpenFX.localScale = new Vector3(100f, 100f, 100f);


                        TLevelImage[Singleton<NetworkManager>.Instance.userInfo.game_level_tbox - 1].sprite = Singleton<ImageManager>.Instance.TreasureLevelBallImage[0];
                        FlagObject[Singleton<NetworkManager>.Instance.userInfo.game_level_tbox - 1].SetActive(false);
                        LevelText[Singleton<NetworkManager>.Instance.userInfo.game_level_tbox - 1].gameObject.SetActive(true);
                        LevelText[Singleton<NetworkManager>.Instance.userInfo.game_level_tbox - 1].color = new Color(0.129f, 0.412f, 0.059f); ;
                    });

                    // At 4.5 s this removes the open effect and any old idle effect. It then
                    // spawns a new idle effect on the current ball, unless a clear is pending.
                    Observable.Timer(TimeSpan.FromSeconds(4.5f)).Subscribe(_ =>
                    {
                        if (PoolManager.Pools["PoolManager_Stage"].IsSpawned(levelOpenFX))
                        {
                            PoolManager.Pools["PoolManager_Stage"].Despawn(levelOpenFX);
                        }

                        if (idleFX != null)
                        {
                            if(PoolManager.Pools["PoolManager_Stage"].IsSpawned(idleFX))
                            {
                                PoolManager.Pools["PoolManager_Stage"].Despawn(idleFX);
                            }
                            
                        }

                        Transform nextLevle1 = null;
                        nextLevle1 = FindLevelball(Singleton<NetworkManager>.Instance.userInfo.game_level_tbox);
                        if (nextLevle1 != null)
                        {
                            if(GameGlobalData.isClearLevelTbox == false)
                            {
                                idleFX = PoolManager.Pools["PoolManager_Stage"].Spawn("FX_TRSLvBallIdle");
                                idleFX.SetParent(nextLevle1);
                                // SetAsFirstSibling puts the effect first among the ball's
                                // children, so uGUI draws it behind the ball's other children.
                                idleFX.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);

                                idleFX.GetComponent<RectTransform>().SetAsFirstSibling();

                                idleFX.localScale = new Vector3(1f, 1f, 1f);
                            }
                        }
                    });

                    // At 5.2 s this unlocks clicks, records the current level as
                    // NowPlayTreasureLevel and adds 51. Unlike ClickTreasureLevelBall, it does not
                    // clear POPUP_DEFINE first.
                    Observable.Timer(TimeSpan.FromSeconds(5.2f)).Subscribe(_ =>
                    {
                        isMoveTreasureLevel = false;

                        GameGlobalData.NowPlayTreasureLevel = Singleton<NetworkManager>.Instance.userInfo.game_level_tbox;

                        POPUP_DEFINE.Add(51);
                    });
                }
                else
                {
                    // Normal painting when the level-1 opening does not apply. Example at level 3:
                    // balls 0 and 1 get sprite 0 with a flag, ball 2 gets sprite 0 with green
                    // visible text and the idle effect, and balls 3 and up get sprite 1 with white
                    // text.
                    for (int i = 0; i < TLevelImage.Length; i++)
                    {
                        if (i > Singleton<NetworkManager>.Instance.userInfo.game_level_tbox - 1)
                        {
                            TLevelImage[i].sprite = Singleton<ImageManager>.Instance.TreasureLevelBallImage[1];
                            FlagObject[i].SetActive(false);
                            LevelText[i].gameObject.SetActive(true);
                            LevelText[i].color = new Color(1, 1, 1);
                        }
                        else
                        {
                            TLevelImage[i].sprite = Singleton<ImageManager>.Instance.TreasureLevelBallImage[0];
                            LevelText[i].color = new Color(0.129f, 0.412f, 0.059f);
                            if (i == Singleton<NetworkManager>.Instance.userInfo.game_level_tbox - 1)
                            {
                                FlagObject[i].SetActive(false);
                                LevelText[i].gameObject.SetActive(true);

                                // The IsSpawned check keeps this from despawning an effect the
                                // pool no longer counts as spawned, such as one a MoveNextLevel
                                // timer already took back.
                                if (idleFX != null)
                                {
                                    if(PoolManager.Pools["PoolManager_Stage"].IsSpawned(idleFX))
                                    {
                                        PoolManager.Pools["PoolManager_Stage"].Despawn(idleFX);
                                    }
                                    
                                }

                                Transform nextLevle = null;
                                nextLevle = FindLevelball(Singleton<NetworkManager>.Instance.userInfo.game_level_tbox);
                                if (nextLevle!= null)
                                {
                                    // While a clear is pending, the current ball gets no idle
                                    // effect. MoveNextLevel's 3 s timer spawns one on the new ball
                                    // after the flag has been reset.
                                    if(GameGlobalData.isClearLevelTbox == false)
                                    {
                                        idleFX = PoolManager.Pools["PoolManager_Stage"].Spawn("FX_TRSLvBallIdle");

                                        idleFX.SetParent(nextLevle);

                                        idleFX.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);

                                        idleFX.GetComponent<RectTransform>().SetAsFirstSibling();

                                        idleFX.localScale = new Vector3(1f, 1f, 1f);
                                    }
                                }
                            }
                            else
                            {
                                FlagObject[i].SetActive(true);
                                LevelText[i].gameObject.SetActive(false);
                            }
                        }
                    }
                }
            }
            else
            {
                // Same painting as the branch above, used whenever the open flag is not 0.
                for (int i = 0; i < TLevelImage.Length; i++)
                {
                    if (i > Singleton<NetworkManager>.Instance.userInfo.game_level_tbox - 1)
                    {
                        TLevelImage[i].sprite = Singleton<ImageManager>.Instance.TreasureLevelBallImage[1];
                        FlagObject[i].SetActive(false);
                        LevelText[i].gameObject.SetActive(true);
                        LevelText[i].color = new Color(1, 1, 1);
                    }
                    else
                    {
                        TLevelImage[i].sprite = Singleton<ImageManager>.Instance.TreasureLevelBallImage[0];
                        LevelText[i].color = new Color(0.129f, 0.412f, 0.059f);
                        if (i == Singleton<NetworkManager>.Instance.userInfo.game_level_tbox - 1)
                        {
                            FlagObject[i].SetActive(false);
                            LevelText[i].gameObject.SetActive(true);

                            if (idleFX != null)
                            {
                                if(PoolManager.Pools["PoolManager_Stage"].IsSpawned(idleFX))
                                {
                                    PoolManager.Pools["PoolManager_Stage"].Despawn(idleFX);
                                }
                                
                            }


                            Transform nextLevle = null;
                            nextLevle = FindLevelball(Singleton<NetworkManager>.Instance.userInfo.game_level_tbox);
                            if (nextLevle != null)
                            {
                                if(GameGlobalData.isClearLevelTbox == false)
                                {
                                    idleFX = PoolManager.Pools["PoolManager_Stage"].Spawn("FX_TRSLvBallIdle");
                                    idleFX.SetParent(nextLevle);
                                    idleFX.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);

                                    idleFX.GetComponent<RectTransform>().SetAsFirstSibling();

                                    idleFX.localScale = new Vector3(1f, 1f, 1f);
                                }
                            }
                        }
                        else
                        {
                            FlagObject[i].SetActive(true);
                            LevelText[i].gameObject.SetActive(false);
                        }
                    }
                }
            }
        }
        // Places the player picture on the ball of the current level, after all painting is done.
        LoadUserPictures();
    }

    /// <summary>
    /// Advance sequence, timed from the call: a clear effect at 0.5 s, the picture tween at 1.5 s,
    /// the level increment and open effect at 2 s, a flag reset and full repaint at 2.5 s, effect
    /// swap at 3 s, and unlock plus popup entry at 3.2 s. Timers capture shared locals, so the 2 s
    /// callback must run before the 2.5 s and 3 s ones that despawn what it spawned.
    /// </summary>
    public void MoveNextLevel()
    {
        Transform currentLevelball = null;
        // Looked up once, now, so the 0.5 s clear effect stays on the old ball even though the
        // level changes at 2 s.
        currentLevelball = FindLevelball(Singleton<NetworkManager>.Instance.userInfo.game_level_tbox);

        Transform levelFX = null;

        Observable.Timer(TimeSpan.FromSeconds(0.5f)).Subscribe(_ =>
        {
            levelFX = PoolManager.Pools["PoolManager_Stage"].Spawn("FX_TRSLvballClear");

            levelFX.SetParent(currentLevelball);

            levelFX.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            levelFX.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);

            // Blanks the number on the ball being cleared. The index is level minus one, read
            // before the 2 s increment.
            LevelText[Singleton<NetworkManager>.Instance.userInfo.game_level_tbox - 1].text = string.Empty;
        });

        Transform levelOpenFX = null;
        Transform nextLevleByMove = null;
        Transform nextLevle = null;

        // Set right away so taps are ignored for the whole sequence until the 3.2 s timer clears
        // it.
        isMoveTreasureLevel = true;

        Observable.Timer(TimeSpan.FromSeconds(1.167f)).Subscribe(_ =>
        {
        });

        Observable.Timer(TimeSpan.FromSeconds(1.5f)).Subscribe(_ =>
        {
            myPicture.gameObject.SetActive(true);

            // Uses level plus one because the increment happens only at 2 s. Example: at level 2
            // the picture heads for ball 3, ending 54 units above it over 1 s.
            nextLevleByMove = FindLevelball(Singleton<NetworkManager>.Instance.userInfo.game_level_tbox + 1);

            myPicture.DOLocalMove(new Vector3(nextLevleByMove.localPosition.x, nextLevleByMove.localPosition.y + 54f, nextLevleByMove.localPosition.z), 1f);
        });

        Observable.Timer(TimeSpan.FromSeconds(2f)).Subscribe(_ =>
        {
            // Raises the level in the shared userInfo, so every later read in this class,
            // including the repaint at 2.5 s, sees the new value. From here on, level minus one
            // indexes the newly reached ball.
            Singleton<NetworkManager>.Instance.userInfo.game_level_tbox = Singleton<NetworkManager>.Instance.userInfo.game_level_tbox + 1;

            TLevelImage[Singleton<NetworkManager>.Instance.userInfo.game_level_tbox - 1].sprite = Singleton<ImageManager>.Instance.TreasureLevelBallImage[0];

            nextLevle = FindLevelball(Singleton<NetworkManager>.Instance.userInfo.game_level_tbox);

            levelOpenFX = PoolManager.Pools["PoolManager_Stage"].Spawn("FX_TRSLvBallOpen");
            levelOpenFX.SetParent(nextLevle);
            levelOpenFX.localPosition = new Vector3(0, 0, 0);
            levelOpenFX.localScale = new Vector3(100f, 100f, 100f);
        });

        Observable.Timer(TimeSpan.FromSeconds(2.5f)).Subscribe(_ =>
        {
            // Resets both clear flags before repainting. The SetTreasureStage call below therefore
            // skips MoveNextLevel and does not start the sequence again. The idle-effect checks in
            // both places now pass.
            GameGlobalData.isClearLevelTbox = false;

            GameGlobalData.isLastStageLevelTboxClear = false;

            if (PoolManager.Pools["PoolManager_Stage"].IsSpawned(levelFX))
            {
                PoolManager.Pools["PoolManager_Stage"].Despawn(levelFX);
            }

            // Full repaint at the new level. Its LoadUserPictures despawns the tweened picture and
            // spawns a new one 60 units above the new ball.
            SetTreasureStage();
        });

        // At 3 s this removes the open effect and any idle effect, including one the 2.5 s repaint
        // just spawned, then spawns a fresh idle effect on the current ball.
        Observable.Timer(TimeSpan.FromSeconds(3f)).Subscribe(_ =>
        {
            if (PoolManager.Pools["PoolManager_Stage"].IsSpawned(levelOpenFX))
            {
                PoolManager.Pools["PoolManager_Stage"].Despawn(levelOpenFX);
            }

            if (idleFX != null)
            {
                if(PoolManager.Pools["PoolManager_Stage"].IsSpawned(idleFX))
                {
                    PoolManager.Pools["PoolManager_Stage"].Despawn(idleFX);
                }
                
            }

            Transform nextLevle1 = null;
            nextLevle1 = FindLevelball(Singleton<NetworkManager>.Instance.userInfo.game_level_tbox);
            if (nextLevle1 != null)
            {
                if(GameGlobalData.isClearLevelTbox == false)
                {
                    idleFX = PoolManager.Pools["PoolManager_Stage"].Spawn("FX_TRSLvBallIdle");
                    idleFX.SetParent(nextLevle1);
                    idleFX.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);

                    idleFX.GetComponent<RectTransform>().SetAsFirstSibling();

                    idleFX.localScale = new Vector3(1f, 1f, 1f);               
                }
            }
        });

        // At 3.2 s, after the effects settle, clicks are unlocked and the new level is recorded as
        // NowPlayTreasureLevel before 51 is added.
        Observable.Timer(TimeSpan.FromSeconds(3.2f)).Subscribe(_ =>
        {
            isMoveTreasureLevel = false;

            GameGlobalData.NowPlayTreasureLevel = Singleton<NetworkManager>.Instance.userInfo.game_level_tbox;

            POPUP_DEFINE.Add(51);
        });
    }

    /// <summary>
    /// Spawns a pooled FX_PictureB, shows its TreasureIcon and hides both hit pivots. Only for a
    /// non-empty fb_uid does it set uidString and call SetUserImage. With null or empty, the pooled
    /// instance keeps whatever image it already had. The caller owns the returned transform and
    /// must despawn it.
    /// </summary>
    public Transform SpawnUserPicture(string fb_uid)
    {
        Transform new_ball = PoolManager.Pools["PoolManager_Stage"].Spawn("FX_PictureB");
        UserPicture user_picture = new_ball.GetComponent<UserPicture>();

        user_picture.TreasureIcon.SetActive(true);

        user_picture.SetActiveHitImagePivot(false);
        user_picture.SetActiveHitFXPivot(false);

        if(fb_uid != string.Empty && fb_uid != null)
        {
            user_picture.uidString = fb_uid;
            user_picture.SetUserImage();
        }

        return new_ball;
    }

    /// <summary>
    /// Replaces the player picture. Any spawned previous picture goes back to the pool under the
    /// pool's own transform. If the current level has no ball, for example a level above
    /// LevelTransforms.Length, it returns with no picture.
    /// </summary>
    public void LoadUserPictures()
    {
        if (myPicture != null)
        {
            if (PoolManager.Pools["PoolManager_Stage"].IsSpawned(myPicture))
            {
                PoolManager.Pools["PoolManager_Stage"].Despawn(myPicture, PoolManager.Pools["PoolManager_Stage"].transform);
            }
        }

        Transform startBall = null;

        startBall = FindLevelball(Singleton<NetworkManager>.Instance.userInfo.game_level_tbox);

        if (startBall == null)
        {
            return;
        }

        myPicture = SpawnUserPicture(Singleton<NetworkManager>.Instance.userInfo.fb_uid);

        // Passing false keeps the local values, so the offset below is measured in the parent's
        // space. Sharing the ball's parent lets the picture sit beside the balls rather than
        // inside one.
        myPicture.SetParent(startBall.parent, false);

        // Sixty units above the ball. MoveNextLevel's tween aims at 54 above, so the spawn after
        // its repaint sets the final spot.
        myPicture.localPosition = startBall.localPosition + new Vector3(0, 60f, 0);

        // Last sibling, so the picture draws on top of the level balls under the same parent.
        myPicture.SetAsLastSibling();
    }

    /// <summary>
    /// Maps a 1-based level to its ball transform. With six transforms, level 6 returns element 5
    /// and level 7 returns null. Level 0 or below passes the length check and indexes below zero,
    /// which throws, so callers must pass at least 1.
    /// </summary>
    public Transform FindLevelball(int level)
    {
        if (LevelTransforms.Length < level)
        {
            return null;
        }

        return LevelTransforms[level - 1];
    }
}
