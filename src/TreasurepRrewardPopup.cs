/*
 * Shows the rewards earned from a treasure level. First, a box animation chosen by
 * GameGlobalData.NowPlayTreasureLevel (10 or 5) plays; then the entries in
 * NetworkManager.Instance.treasureResult.rewardInfo are laid out in one of five layouts picked by
 * their count. Laying out a reward also credits it to local state, such as medal points, item
 * counts, coins, lives and timed buffs. When the level-5 path finds no result, it opens
 * TreasureConnectionPopup in mode 1, whose close can ask for a retry. At level 10, closing is
 * refused until a result with rewards exists; otherwise the close hands off to
 * LevelTreasureClearPopup.Close1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class TreasureRewardPopup : PopupSingleton<TreasureRewardPopup>
{
    public GameObject Switch;
    public GameObject Main;

    /// <summary>
    /// reward5Object is the box shown at level 10; reward10Object1 and reward10Object2 are the
    /// closed and opened boxes of the level-5 path.
    /// </summary>
    public GameObject reward5Object;
    public GameObject reward10Object1;
    public GameObject reward10Object2;

    public GameObject buttonObj;
    /// <summary>
    /// One root per layout; entry n-1 holds the layout for n rewards.
    /// </summary>
    public GameObject[] IconAniObject;

    /// <summary>
    /// Each IconImagesN and IconTextN pair belongs to the layout for N rewards and needs at least N
    /// entries.
    /// </summary>
    public Image[] IconImages1;
    public Text[] IconText1;
    public Image[] IconImages2;
    public Text[] IconText2;
    public Image[] IconImages3;
    public Text[] IconText3;
    public Image[] IconImages4;
    public Text[] IconText4;
    public Image[] IconImages5;
    public Text[] IconText5;

   

    protected TreasureRewardPopup()
    {

    }

    /// <summary>
    /// Displays reward i in the given slot and applies it locally in the same call, so each call
    /// credits the reward again. reward_value is a string read with int.Parse, which throws on text
    /// that is not an integer. For most types the sprite index is reward_type minus 1; type 8 uses
    /// index 7, the same value, and type 15 uses 11. Any type not listed, such as 12 or 14, leaves
    /// both the sprite and the text unchanged.
    /// </summary>
    void SetITemInfo(Image IconImages, Text IconText, int i)
    {
        if (NetworkManager.Instance.treasureResult.rewardInfo[i].reward_type == 1)
        {
            IconImages.sprite = ImageManager.Instance.TreasureRewardIconImage[NetworkManager.Instance.treasureResult.rewardInfo[i].reward_type - 1];
            IconText.text = "x" + NetworkManager.Instance.treasureResult.rewardInfo[i].reward_value;

            // Medal points are added to league_honor_point and reported as an event tagged Other
            // Reward.
            int medalPoint = int.Parse(NetworkManager.Instance.treasureResult.rewardInfo[i].reward_value);
            NetworkManager.Instance.userInfo.league_honor_point += medalPoint;
            FacebookManager.Instance.SendMedalPointEarned(medalPoint, "Other Reward");
        }
        else if (NetworkManager.Instance.treasureResult.rewardInfo[i].reward_type == 2)
        {
            IconImages.sprite = ImageManager.Instance.TreasureRewardIconImage[NetworkManager.Instance.treasureResult.rewardInfo[i].reward_type - 1];
            // An item count grows only for an item already in myItemList; without an entry, the
            // reward is shown but not stored locally.
            if (NetworkManager.Instance.userInfo.myItemList.Find(Item => Item.iid == 2) != null)
            {
                NetworkManager.Instance.userInfo.myItemList.Find(Item => Item.iid == 2).item_cnt += int.Parse(NetworkManager.Instance.treasureResult.rewardInfo[i].reward_value);
            }
            IconText.text = "x" + NetworkManager.Instance.treasureResult.rewardInfo[i].reward_value;
        }
        else if (NetworkManager.Instance.treasureResult.rewardInfo[i].reward_type == 3)
        {
            IconImages.sprite = ImageManager.Instance.TreasureRewardIconImage[NetworkManager.Instance.treasureResult.rewardInfo[i].reward_type - 1];
            if (NetworkManager.Instance.userInfo.myItemList.Find(Item => Item.iid == 3) != null)
            {
                NetworkManager.Instance.userInfo.myItemList.Find(Item => Item.iid == 3).item_cnt += int.Parse(NetworkManager.Instance.treasureResult.rewardInfo[i].reward_value);
            }
            IconText.text = "x" + NetworkManager.Instance.treasureResult.rewardInfo[i].reward_value;
        }
        else if (NetworkManager.Instance.treasureResult.rewardInfo[i].reward_type == 4)
        {
            IconImages.sprite = ImageManager.Instance.TreasureRewardIconImage[NetworkManager.Instance.treasureResult.rewardInfo[i].reward_type - 1];
            if (NetworkManager.Instance.userInfo.myItemList.Find(Item => Item.iid == 4) != null)
            {
                NetworkManager.Instance.userInfo.myItemList.Find(Item => Item.iid == 4).item_cnt += int.Parse(NetworkManager.Instance.treasureResult.rewardInfo[i].reward_value);
            }
            IconText.text = "x" + NetworkManager.Instance.treasureResult.rewardInfo[i].reward_value;
        }
        else if (NetworkManager.Instance.treasureResult.rewardInfo[i].reward_type == 5)
        {
            IconImages.sprite = ImageManager.Instance.TreasureRewardIconImage[NetworkManager.Instance.treasureResult.rewardInfo[i].reward_type - 1];
            if (NetworkManager.Instance.userInfo.myItemList.Find(Item => Item.iid == 5) != null)
            {
                NetworkManager.Instance.userInfo.myItemList.Find(Item => Item.iid == 5).item_cnt += int.Parse(NetworkManager.Instance.treasureResult.rewardInfo[i].reward_value);
            }
            IconText.text = "x" + NetworkManager.Instance.treasureResult.rewardInfo[i].reward_value;
        }
        else if (NetworkManager.Instance.treasureResult.rewardInfo[i].reward_type == 6)
        {
            IconImages.sprite = ImageManager.Instance.TreasureRewardIconImage[NetworkManager.Instance.treasureResult.rewardInfo[i].reward_type - 1];
            if (NetworkManager.Instance.userInfo.myItemList.Find(Item => Item.iid == 6) != null)
            {
                NetworkManager.Instance.userInfo.myItemList.Find(Item => Item.iid == 6).item_cnt += int.Parse(NetworkManager.Instance.treasureResult.rewardInfo[i].reward_value);
            }
            IconText.text = "x" + NetworkManager.Instance.treasureResult.rewardInfo[i].reward_value;
        }
        else if (NetworkManager.Instance.treasureResult.rewardInfo[i].reward_type == 7)
        {
            IconImages.sprite = ImageManager.Instance.TreasureRewardIconImage[NetworkManager.Instance.treasureResult.rewardInfo[i].reward_type - 1];
            if (NetworkManager.Instance.userInfo.myItemList.Find(Item => Item.iid == 7) != null)
            {
                NetworkManager.Instance.userInfo.myItemList.Find(Item => Item.iid == 7).item_cnt += int.Parse(NetworkManager.Instance.treasureResult.rewardInfo[i].reward_value);
            }
            IconText.text = "x" + NetworkManager.Instance.treasureResult.rewardInfo[i].reward_value;
        }
        else if (NetworkManager.Instance.treasureResult.rewardInfo[i].reward_type == 8)
        {
            IconImages.sprite = ImageManager.Instance.TreasureRewardIconImage[7];
            if (NetworkManager.Instance.userInfo.myItemList.Find(Item => Item.iid == 8) != null)
            {
                NetworkManager.Instance.userInfo.myItemList.Find(Item => Item.iid == 8).item_cnt += int.Parse(NetworkManager.Instance.treasureResult.rewardInfo[i].reward_value);
            }
            IconText.text = "x" + NetworkManager.Instance.treasureResult.rewardInfo[i].reward_value;
        }
        else if (NetworkManager.Instance.treasureResult.rewardInfo[i].reward_type == 9)
        {
            IconImages.sprite = ImageManager.Instance.TreasureRewardIconImage[NetworkManager.Instance.treasureResult.rewardInfo[i].reward_type - 1];
            // Coins are added directly, as lives are for type 10, with no item lookup.
            NetworkManager.Instance.userInfo.coin += int.Parse(NetworkManager.Instance.treasureResult.rewardInfo[i].reward_value);

            IconText.text = "x" + NetworkManager.Instance.treasureResult.rewardInfo[i].reward_value;
        }
        else if (NetworkManager.Instance.treasureResult.rewardInfo[i].reward_type == 10)
        {
            IconImages.sprite = ImageManager.Instance.TreasureRewardIconImage[NetworkManager.Instance.treasureResult.rewardInfo[i].reward_type - 1];
            LifeManager.Instance.life += int.Parse(NetworkManager.Instance.treasureResult.rewardInfo[i].reward_value);
            IconText.text = "x" + NetworkManager.Instance.treasureResult.rewardInfo[i].reward_value;
        }
        else if (NetworkManager.Instance.treasureResult.rewardInfo[i].reward_type == 11)
        {
            IconImages.sprite = ImageManager.Instance.TreasureRewardIconImage[NetworkManager.Instance.treasureResult.rewardInfo[i].reward_type - 1];

            // If the free-life timer is already running, the value extends it; otherwise the tick
            // is reset and the flag is set before the value is added.
            if (LifeManager.Instance.isFreeLife == 1)
            {
                LifeManager.Instance.freeFeedTime += int.Parse(NetworkManager.Instance.treasureResult.rewardInfo[i].reward_value);
            }
            else
            {
                LifeManager.Instance.InitLifeTick();
                LifeManager.Instance.isFreeLife = 1;
                LifeManager.Instance.freeFeedTime += int.Parse(NetworkManager.Instance.treasureResult.rewardInfo[i].reward_value);
            }
            // The value is treated as seconds and shown in whole hours, rounded down: 7200 gives
            // 2hr and 5400 gives 1hr.
            IconText.text = (int.Parse(NetworkManager.Instance.treasureResult.rewardInfo[i].reward_value) / 60 / 60).ToString() + "hr";
        }
        else if (NetworkManager.Instance.treasureResult.rewardInfo[i].reward_type == 15)
        {
            // Type 15 uses icon 11 and credits item iid 15.
            IconImages.sprite = ImageManager.Instance.TreasureRewardIconImage[11];
            if (NetworkManager.Instance.userInfo.myItemList.Find(Item => Item.iid == 15) != null)
            {
                NetworkManager.Instance.userInfo.myItemList.Find(Item => Item.iid == 15).item_cnt += int.Parse(NetworkManager.Instance.treasureResult.rewardInfo[i].reward_value);
            }
            IconText.text = "x" + NetworkManager.Instance.treasureResult.rewardInfo[i].reward_value;
        }
        else if (NetworkManager.Instance.treasureResult.rewardInfo[i].reward_type == 13)
        {
            IconImages.sprite = ImageManager.Instance.TreasureRewardIconImage[NetworkManager.Instance.treasureResult.rewardInfo[i].reward_type - 1];
            // An active medal buff is extended; an inactive one restarts its tick and sets the
            // time to exactly this value, replacing any earlier remainder.
            if (LifeManager.Instance.isMedalBuff == 1)
            {
                LifeManager.Instance.medalBuffTime += int.Parse(NetworkManager.Instance.treasureResult.rewardInfo[i].reward_value);
            }
            else
            {
                LifeManager.Instance.InitMedalTick();
                LifeManager.Instance.isMedalBuff = 1;
                LifeManager.Instance.medalBuffTime = int.Parse(NetworkManager.Instance.treasureResult.rewardInfo[i].reward_value);
            }
            IconText.text = (int.Parse(NetworkManager.Instance.treasureResult.rewardInfo[i].reward_value) / 60 / 60).ToString() + "hr";
        }
    }

    public void InitPopup()
    {

        // Layouts are hidden only when rewards exist; with no result, the previous layout state is
        // left as it was.
        if (NetworkManager.Instance.treasureResult != null && NetworkManager.Instance.treasureResult.rewardInfo != null && NetworkManager.Instance.treasureResult.rewardInfo.Count > 0)
        {
            for (int i = 0; i < IconAniObject.Length; i++)
            {
                IconAniObject[i].SetActive(false);
            }
        }


    }

    void ShowItemReward()
    {
        // The reward count selects the layout: with 3 rewards, IconAniObject[2] is shown and
        // entries 0 to 2 fill IconImages3 and IconText3. A count of 0 or above 5 shows nothing.
        if (NetworkManager.Instance.treasureResult.rewardInfo.Count == 1)
        {

            IconAniObject[0].SetActive(true);
            SetITemInfo(IconImages1[0], IconText1[0], 0);
        }
        else if (NetworkManager.Instance.treasureResult.rewardInfo.Count == 2)
        {
            IconAniObject[1].SetActive(true);
            SetITemInfo(IconImages2[0], IconText2[0], 0);
            SetITemInfo(IconImages2[1], IconText2[1], 1);
        }
        else if (NetworkManager.Instance.treasureResult.rewardInfo.Count == 3)
        {
            IconAniObject[2].SetActive(true);
            SetITemInfo(IconImages3[0], IconText3[0], 0);
            SetITemInfo(IconImages3[1], IconText3[1], 1);
            SetITemInfo(IconImages3[2], IconText3[2], 2);
        }
        else if (NetworkManager.Instance.treasureResult.rewardInfo.Count == 4)
        {
            IconAniObject[3].SetActive(true);
            SetITemInfo(IconImages4[0], IconText4[0], 0);
            SetITemInfo(IconImages4[1], IconText4[1], 1);
            SetITemInfo(IconImages4[2], IconText4[2], 2);
            SetITemInfo(IconImages4[3], IconText4[3], 3);
        }
        else if (NetworkManager.Instance.treasureResult.rewardInfo.Count == 5)
        {
            IconAniObject[4].SetActive(true);
            SetITemInfo(IconImages5[0], IconText5[0], 0);
            SetITemInfo(IconImages5[1], IconText5[1], 1);
            SetITemInfo(IconImages5[2], IconText5[2], 2);
            SetITemInfo(IconImages5[3], IconText5[3], 3);
            SetITemInfo(IconImages5[4], IconText5[4], 4);
        }
    }


    /// <summary>
    /// Unlike the other treasure popups, this one has no isTween guard and does not touch the popup
    /// blocker; the coroutine is started by its name.
    /// </summary>
    public void ShowPopup()
    {
        Switch.SetActive(true);
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.TreasureReward;
        InitPopup();

        StartCoroutine("ShowBoxAni");
    }


    /// <summary>
    /// All three box objects and the button start hidden, so a level other than 10 or 5 leaves the
    /// popup with no box and no button.
    /// </summary>
    IEnumerator ShowBoxAni()
    {
        reward5Object.SetActive(false);
        reward10Object1.SetActive(false);
        reward10Object2.SetActive(false);

        buttonObj.SetActive(false);

        if (GameGlobalData.NowPlayTreasureLevel == 10)
        {
            reward5Object.SetActive(true);

            Observable.Timer(TimeSpan.FromSeconds(0.3f)).Subscribe(_ =>
            {
            });
            // The rewards appear 1.2 seconds in through a UniRx timer while the coroutine keeps
            // waiting, and the button follows at 1.6 seconds.
            Observable.Timer(TimeSpan.FromSeconds(1.2f)).Subscribe(_ =>
            {
                ShowItemReward();
            });

            yield return new WaitForSeconds(1.6f);

            buttonObj.SetActive(true);

        }
        else if (GameGlobalData.NowPlayTreasureLevel == 5)
        {
            reward10Object1.SetActive(true);

            Observable.Timer(TimeSpan.FromSeconds(0.3f)).Subscribe(_ =>
            {
            });

            // The result is checked after 0.7 seconds; if it is present, the opened box replaces
            // the closed one 1.2 seconds in, together with the rewards and the button.
            yield return new WaitForSeconds(0.7f);
            if (NetworkManager.Instance.treasureResult != null && NetworkManager.Instance.treasureResult.rewardInfo.Count > 0)
            {
                yield return new WaitForSeconds(0.5f);
                reward10Object1.SetActive(false);
                reward10Object2.SetActive(true);
                ShowItemReward();

                buttonObj.SetActive(true);
            }
            else
            {
                // Without rewards, the connection popup opens in mode 1; its Close reopens it
                // while offline and otherwise asks GameManager for a retry when the result is
                // still empty.
                TreasureConnectionPopup.Instance.ShowPopup(1);
                Debug.Log("cc");
            }
        }
    }

    /// <summary>
    /// Reaches the same end state as the successful level-5 path without its delays; it calls
    /// ShowItemReward, so the rewards are credited locally each time this runs.
    /// </summary>
    public void ShowGold()
    {
        reward10Object1.SetActive(false);
        reward10Object2.SetActive(true);
        buttonObj.SetActive(true);
        ShowItemReward();
    }


    public void ClosePopup()
    {
        // At level 10 the close is ignored until a result with at least one reward exists, which
        // keeps the popup on screen; other levels close at once.
        if (GameGlobalData.NowPlayTreasureLevel == 10)
        {
            if (NetworkManager.Instance.treasureResult == null || NetworkManager.Instance.treasureResult.rewardInfo.Count <= 0)
                return;
        }

        Switch.SetActive(false);

        // After the popup is hidden, control passes to LevelTreasureClearPopup.Close1() to
        // continue the flow.
        LevelTreasureClearPopup.Instance.Close1();
    }
}
