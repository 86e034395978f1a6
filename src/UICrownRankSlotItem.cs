/*
 * Fills one row of a crown ranking list from a CrownRankSlotData. It shows the rank, name and
 * score, switches between the normal and player backgrounds, and starts the portrait from fb_uid.
 * It then picks one of three reward layouts from the reward ids, treating an id of zero as no
 * reward.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plain data for one ranking row; a reward iid of 0 means that reward slot is empty.
/// </summary>
public class CrownRankSlotData
{
    public int rank;
    public bool isPlayer;
    public string fb_uid;
    public int score;
    public string name;
    public int reward_1_iid;
    public int reward_1_value;
    public int reward_2_iid;
    public int reward_2_value;
}

public class UICrownRankSlotItem : MonoBehaviour
{
    [SerializeField]
    private GameObject goBG;

    [SerializeField]
    private GameObject goBG_Player;


    [SerializeField]
    private Text txtRank;

    [SerializeField]
    private UIPortrait portrait;

    [SerializeField]
    private Text txtName;

    [SerializeField]
    private Text txtScore;

    [Header("보상 1개")]
    [SerializeField]
    private GameObject goReward;

    [SerializeField]
    private Image imgIcon;

    [SerializeField]
    private Text txtCount;


    [Header("보상 2개")]
    [SerializeField]
    private GameObject goReward2;

    [SerializeField]
    private Image imgIcon01;

    [SerializeField]
    private Text txtCount01;

    [SerializeField]
    private Image imgIcon02;

    [SerializeField]
    private Text txtCount02;

    private CrownRankSlotData rawData;


    public void Setup(CrownRankSlotData data)
    {
        this.rawData = data;

        txtRank.text = rawData.rank.ToString();

        txtName.text = rawData.name;

        txtScore.text = rawData.score.ToString();

        goBG.SetActive(!rawData.isPlayer);

        goBG_Player.SetActive(rawData.isPlayer);

        portrait.Initialize(rawData.fb_uid);


        // A reward_1_iid of 0 hides both reward groups whatever reward_2 holds. reward_1 alone
        // uses the single group, and two ids use the double group. Any id of 9 takes its icon from
        // PackageItemImage[8] instead of GameUtils.GetItemIcon, and counts are formatted by
        // GameUtils.RewardCountToString.
        if (rawData.reward_1_iid == 0)
        {
            goReward.SetActive(false);
            goReward2.SetActive(false);
        }
        else if (rawData.reward_2_iid == 0)
        {
            goReward.SetActive(true);
            goReward2.SetActive(false);

            if (data.reward_1_iid == 9)            
            {
                imgIcon.sprite = Singleton<ImageManager>.Instance.PackageItemImage[8];
            }
            else
            {
                imgIcon.sprite = GameUtils.GetItemIcon(data.reward_1_iid);
            }

            txtCount.text = GameUtils.RewardCountToString(rawData.reward_1_value);
        }
        else
        {
            goReward.SetActive(false);
            goReward2.SetActive(true);

            if (data.reward_1_iid == 9)
            {
                imgIcon01.sprite = Singleton<ImageManager>.Instance.PackageItemImage[8];
            }
            else
            {
                imgIcon01.sprite = GameUtils.GetItemIcon(data.reward_1_iid);
            }
            txtCount01.text = GameUtils.RewardCountToString(rawData.reward_1_value);

            if (data.reward_2_iid == 9)
            {
                imgIcon02.sprite = Singleton<ImageManager>.Instance.PackageItemImage[8];
            }
            else
            {
                imgIcon02.sprite = GameUtils.GetItemIcon(data.reward_2_iid);
            }

            txtCount02.text = GameUtils.RewardCountToString(rawData.reward_2_value);
        }
    }
}
