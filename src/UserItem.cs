/*
 * Fills one row of a league ranking board from a UserInfo record: name, rank, honor points, medal,
 * frame, promotion or demotion arrow, rank reward and profile picture. SetItem is the entry point.
 * When the row is the local player's, it first updates the shared NetworkManager.userInfo, then
 * calls ShowArrowAdvancedOrDemoted, ShowRewardNumPerRank and InitRankBoard, and finally picks the
 * picture. The picture comes from ImageManager.DummyImage, from the per-uid cache in
 * NetworkManager.userPictureDictionary, or from an asynchronous GetImage request. That request's
 * SetPhoto callback sets the image and adds the texture to the cache under uidString.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UserItem : MonoBehaviour
{
    /// <summary>
    /// Holds the fb_uid from the latest SetItem call, because SetPhoto receives only a texture and
    /// needs this to know which cache key to store it under.
    /// </summary>
    private string uidString;

    public GameObject NormalFrame;
    public GameObject YellowFrame;
    public GameObject Gold;
    public GameObject Silver;
    public GameObject Bronze;
    public GameObject Advanced;
    public GameObject Demoted;
    public GameObject reward1Obj;
    public GameObject reward2Obj;
    public GameObject ItemBuff;
    public RawImage ImageProfile;
    public Text nameText;
    public Text rewardNumText;
    public Image rewardNum2_2Image;
    public Text rewardNum2_1Text;
    public Text rewardNum2_2Text;
    public Text rankText;
    public Text honorPointText;
    public Texture defaultTexture;

    UserInfo userInfo;

    public void SetItem(UserInfo user)
    {
        userInfo = user;

        // The buff icon starts hidden on every call and is turned back on below only for the local
        // player's row when isMedalBuff is 1.
        ItemBuff.SetActive(false);

        // set name
        if (user.ca_uid == Singleton<NetworkManager>.Instance.userInfo.ca_uid)
        {
            // If the local player has no Facebook id (empty, null or "0") or is not logged into
            // Facebook, both this row's name and the shared record's name become "You".
            // InitRankBoard later checks for that exact string to pick the name color.
            if (Singleton<NetworkManager>.Instance.userInfo.fb_uid == string.Empty ||
                Singleton<NetworkManager>.Instance.userInfo.fb_uid == null ||
                Singleton<NetworkManager>.Instance.userInfo.fb_uid == "0")
            {
                Singleton<NetworkManager>.Instance.userInfo.fname = user.fname = "You";
            }
            else if (!Singleton<FacebookManager>.Instance.isFBLogin)
            {
                Singleton<NetworkManager>.Instance.userInfo.fname = user.fname = "You";
            }
            else
            {
                // With a Facebook login, the shared record takes the row's name instead of the
                // other way round.
                Singleton<NetworkManager>.Instance.userInfo.fname = user.fname;
            }


            // The board entry's rank and honor point are copied into the shared record, which
            // names the points field league_honor_point.
            Singleton<NetworkManager>.Instance.userInfo.leagueRank = user.leagueRank;
            Singleton<NetworkManager>.Instance.userInfo.league_honor_point = user.honor_point;

            if (Singleton<LifeManager>.Instance.isMedalBuff == 1)
            {
                ItemBuff.SetActive(true);
            }
        }

        // These three calls run after the name handling above, since InitRankBoard reads
        // user.fname as rewritten there.
        ShowArrowAdvancedOrDemoted(user);


        ShowRewardNumPerRank(user);


        InitRankBoard(user);



        // set image
        uidString = user.fb_uid;
        // Without a Facebook id there is nothing to download, so the picture comes from the
        // DummyImage array.
        if (user.fb_uid == "0" || user.fb_uid == null || user.fb_uid == string.Empty)
        {
            // A negative ca_uid marks a dummy entry whose absolute value picks the DummyImage
            // index, for example "-3" gives DummyImage[3]. Values beyond -9 match no case and
            // leave the texture unchanged. ca_uid must be numeric here, because int.Parse throws
            // otherwise.
            if (int.Parse(user.ca_uid) < 0)
            {
                switch (-int.Parse(user.ca_uid))
                {
                    case 1:
                        ImageProfile.texture = Singleton<ImageManager>.Instance.DummyImage[1];
                        break;
                    case 2:
                        ImageProfile.texture = Singleton<ImageManager>.Instance.DummyImage[2];
                        break;
                    case 3:
                        ImageProfile.texture = Singleton<ImageManager>.Instance.DummyImage[3];
                        break;
                    case 4:
                        ImageProfile.texture = Singleton<ImageManager>.Instance.DummyImage[4];
                        break;
                    case 5:
                        ImageProfile.texture = Singleton<ImageManager>.Instance.DummyImage[5];
                        break;
                    case 6:
                        ImageProfile.texture = Singleton<ImageManager>.Instance.DummyImage[6];
                        break;
                    case 7:
                        ImageProfile.texture = Singleton<ImageManager>.Instance.DummyImage[7];
                        break;
                    case 8:
                        ImageProfile.texture = Singleton<ImageManager>.Instance.DummyImage[8];
                        break;
                    case 9:
                        ImageProfile.texture = Singleton<ImageManager>.Instance.DummyImage[9];
                        break;
                }
            }
            else if (user.ca_uid == Singleton<NetworkManager>.Instance.userInfo.ca_uid)
            {
                // The local player without a Facebook id gets DummyImage[0].
                ImageProfile.texture = Singleton<ImageManager>.Instance.DummyImage[0];
            }
            else
            {
                // Any other real player without a Facebook id gets DummyImage[7].
                ImageProfile.texture = Singleton<ImageManager>.Instance.DummyImage[7];
            }
        }
        else if (user.ca_uid == Singleton<NetworkManager>.Instance.userInfo.ca_uid && !Singleton<FacebookManager>.Instance.isFBLogin)
        {
            // The local player who has a Facebook id but is logged out also gets DummyImage[0]
            // rather than a download.
            ImageProfile.texture = Singleton<ImageManager>.Instance.DummyImage[0];
        }
        else
        {
            // Pictures already fetched are reused from the NetworkManager cache, keyed by fb_uid.
            if (Singleton<NetworkManager>.Instance.userPictureDictionary.ContainsKey(user.fb_uid))
            {
                // A cached DummyImage[0] is treated as a placeholder, so the entry is dropped and
                // the picture is requested again.
                if (Singleton<NetworkManager>.Instance.userPictureDictionary[user.fb_uid] == Singleton<ImageManager>.Instance.DummyImage[0])
                {
                    Singleton<NetworkManager>.Instance.userPictureDictionary.Remove(user.fb_uid);
                    Singleton<NetworkManager>.Instance.GetImage(user.fb_uid, SetPhoto);
                    return;
                }
                ImageProfile.texture = Singleton<NetworkManager>.Instance.userPictureDictionary[user.fb_uid];
            }
            else
            {
                // On a cache miss the picture is requested asynchronously. Until SetPhoto runs,
                // the image keeps whatever texture it already had.
                Singleton<NetworkManager>.Instance.GetImage(user.fb_uid, SetPhoto);
            }
        }
    }

    /// <summary>
    /// One rank band from leagueResultInfo: resultType is the league_result value (-1, 0 or 1), and
    /// resultTop and resultBottom are the band's first and last rank (rank_s and rank_e).
    /// </summary>
    public class ResultClass
    {
        public int resultType;
        public int resultTop;
        public int resultBottom;
    }

    /// <summary>
    /// Shows the demotion or promotion arrow when the row's rank lies in the matching band for the
    /// local player's league type.
    /// </summary>
    public void ShowArrowAdvancedOrDemoted(UserInfo user)
    {
        // League type 0 has no bands, so both arrows are hidden.
        if (Singleton<NetworkManager>.Instance.userInfo.league_type == 0)
        {
            Advanced.SetActive(false);
            Demoted.SetActive(false);
            return;
        }


        List<ResultClass> resultList = new List<ResultClass>();
        // Collects at most one band each for league_result -1, 0 and 1, taking the first match for
        // the local league type. A result value with no entry is skipped.
        for (int i = -1; i <= 1; ++i)
        {
            if (Singleton<NetworkManager>.Instance.leagueResultInfo.Find(obj => obj.league_type == Singleton<NetworkManager>.Instance.userInfo.league_type
                && obj.league_result == i) != null)
            {
                resultList.Add(new ResultClass());
                resultList[resultList.Count - 1].resultType = i;
                resultList[resultList.Count - 1].resultTop = Singleton<NetworkManager>.Instance.leagueResultInfo.Find(obj => obj.league_type == Singleton<NetworkManager>.Instance.userInfo.league_type 
                    && obj.league_result == i).rank_s;
                resultList[resultList.Count - 1].resultBottom = Singleton<NetworkManager>.Instance.leagueResultInfo.Find(obj => obj.league_type == Singleton<NetworkManager>.Instance.userInfo.league_type
                    && obj.league_result == i).rank_e;
            }
        }
        // Each loop walks ranks top-1 to bottom-1 and compares them with leagueRank-1, which
        // amounts to top <= rank <= bottom. For example, with rank_s 1, rank_e 3 and rank 2, the
        // match comes at j = 1. The arrows are switched off only in the result 0 band or for
        // league type 0, so other ranks keep their earlier arrow state.
        for (int i = 0; i < resultList.Count; ++i)
        {
            switch (resultList[i].resultType)
            {
                case -1:
                    for (int j = resultList[i].resultTop - 1; j <= resultList[i].resultBottom - 1; ++j)
                    {
                        if (j == user.leagueRank - 1)
                        {
                            Demoted.SetActive(true);
                            break;
                        }
                    }
                        break;
                case 0:
                    for (int j = resultList[i].resultTop - 1; j <= resultList[i].resultBottom - 1; ++ j)
                    {
                        if (j == user.leagueRank - 1)
                        {
                            Advanced.SetActive(false);
                            Demoted.SetActive(false);
                            break;
                        }
                    }
                    break;
                case 1:
                    for (int j = resultList[i].resultTop - 1; j <= resultList[i].resultBottom - 1; ++ j)
                    {
                        if (j == user.leagueRank - 1)
                        {
                            Advanced.SetActive(true);
                            break;
                        }
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Looks up the reward entry for the local league type and this row's rank. With no such entry,
    /// the reward objects and texts are left untouched.
    /// </summary>
    public void ShowRewardNumPerRank(UserInfo user)
    {
        if (Singleton<NetworkManager>.Instance.leagueRewardInfo.Find(obj => obj.league_type == Singleton<NetworkManager>.Instance.userInfo.league_type
            && obj.rank == user.leagueRank) != null)
        {
            // An entry whose reward_2 and reward_2_num are both 0 uses the single-reward layout
            // showing reward_1_num. Otherwise the two-reward layout shows both counts.
            if (Singleton<NetworkManager>.Instance.leagueRewardInfo.Find(obj => obj.league_type == Singleton<NetworkManager>.Instance.userInfo.league_type
                && obj.rank == user.leagueRank).reward_2 == 0 && Singleton<NetworkManager>.Instance.leagueRewardInfo.Find(obj => obj.league_type == Singleton<NetworkManager>.Instance.userInfo.league_type
                && obj.rank == user.leagueRank).reward_2_num == 0)
            {
                reward1Obj.SetActive(true);
                reward2Obj.SetActive(false);
                rewardNumText.text = Singleton<NetworkManager>.Instance.leagueRewardInfo.Find(obj => obj.league_type == Singleton<NetworkManager>.Instance.userInfo.league_type
                    && obj.rank == user.leagueRank).reward_1_num.ToString();
            }
            else
            {
                reward1Obj.SetActive(false);
                reward2Obj.SetActive(true);
                rewardNum2_1Text.text = Singleton<NetworkManager>.Instance.leagueRewardInfo.Find(obj => obj.league_type == Singleton<NetworkManager>.Instance.userInfo.league_type
                    && obj.rank == user.leagueRank).reward_1_num.ToString();
                rewardNum2_2Text.text = Singleton<NetworkManager>.Instance.leagueRewardInfo.Find(obj => obj.league_type == Singleton<NetworkManager>.Instance.userInfo.league_type
                    && obj.rank == user.leagueRank).reward_2_num.ToString();
                // The second reward's icon is chosen by reward_2 from earnItemImage, for example
                // reward_2 2 gives index 6. Values outside 2 to 9 leave the sprite as it was.
                if (Singleton<NetworkManager>.Instance.leagueRewardInfo.Find(obj => obj.league_type == Singleton<NetworkManager>.Instance.userInfo.league_type
                    && obj.rank == user.leagueRank).reward_2 == 2)
                {
                    rewardNum2_2Image.sprite = Singleton<ImageManager>.Instance.earnItemImage[6];
                }
                else if (Singleton<NetworkManager>.Instance.leagueRewardInfo.Find(obj => obj.league_type == Singleton<NetworkManager>.Instance.userInfo.league_type
                    && obj.rank == user.leagueRank).reward_2 == 3)
                {
                    rewardNum2_2Image.sprite = Singleton<ImageManager>.Instance.earnItemImage[7];
                }
                if (Singleton<NetworkManager>.Instance.leagueRewardInfo.Find(obj => obj.league_type == Singleton<NetworkManager>.Instance.userInfo.league_type
                    && obj.rank == user.leagueRank).reward_2 == 4)
                {
                    rewardNum2_2Image.sprite = Singleton<ImageManager>.Instance.earnItemImage[8];
                }
                else if (Singleton<NetworkManager>.Instance.leagueRewardInfo.Find(obj => obj.league_type == Singleton<NetworkManager>.Instance.userInfo.league_type
                    && obj.rank == user.leagueRank).reward_2 == 5)
                {
                    rewardNum2_2Image.sprite = Singleton<ImageManager>.Instance.earnItemImage[9];
                }
                else if (Singleton<NetworkManager>.Instance.leagueRewardInfo.Find(obj => obj.league_type == Singleton<NetworkManager>.Instance.userInfo.league_type
                    && obj.rank == user.leagueRank).reward_2 == 6)
                {
                    rewardNum2_2Image.sprite = Singleton<ImageManager>.Instance.earnItemImage[4];
                }
                else if (Singleton<NetworkManager>.Instance.leagueRewardInfo.Find(obj => obj.league_type == Singleton<NetworkManager>.Instance.userInfo.league_type
                    && obj.rank == user.leagueRank).reward_2 == 7)
                {
                    rewardNum2_2Image.sprite = Singleton<ImageManager>.Instance.earnItemImage[5];
                }
                else if (Singleton<NetworkManager>.Instance.leagueRewardInfo.Find(obj => obj.league_type == Singleton<NetworkManager>.Instance.userInfo.league_type
                    && obj.rank == user.leagueRank).reward_2 == 8)
                {
                    rewardNum2_2Image.sprite = Singleton<ImageManager>.Instance.earnItemImage[3];
                }
                else if (Singleton<NetworkManager>.Instance.leagueRewardInfo.Find(obj => obj.league_type == Singleton<NetworkManager>.Instance.userInfo.league_type
                    && obj.rank == user.leagueRank).reward_2 == 9)
                {
                    rewardNum2_2Image.sprite = Singleton<ImageManager>.Instance.earnItemImage[1];
                }
            }
        }
    }


    /// <summary>
    /// Sets the name, name color, frame, rank, honor points and medal for the row.
    /// </summary>
    public void InitRankBoard(UserInfo user)
    {
        // In league type 0, other players' rows are dummy entries, so their name comes from
        // DummyFriendsNaming using the negated ca_uid, for example "-4" gives 4.
        if (Singleton<NetworkManager>.Instance.userInfo.league_type == 0 && user.ca_uid != Singleton<NetworkManager>.Instance.userInfo.ca_uid)
        {
            nameText.text = DummyFriendsNaming(-int.Parse(user.ca_uid));
        }
        else
        {
            nameText.text = user.fname.ToString();

            // The "You" name set by SetItem gets its own color, distinct from every other name.
            if (user.fname == "You")
            {
                nameText.color = new Color(0.25f, 0.074f, 0.792f);
            }
            else
            {
                nameText.color = new Color(0, 0.45f, 0.58f);
            }
        }

        // Only the local player's row gets the yellow frame.
        if (user.ca_uid == Singleton<NetworkManager>.Instance.userInfo.ca_uid)
        {
            NormalFrame.SetActive(false);
            YellowFrame.SetActive(true);
        }
        else
        {
            NormalFrame.SetActive(true);
            YellowFrame.SetActive(false);
        }

        rankText.text = user.leagueRank.ToString();
        honorPointText.text = user.honor_point.ToString();

        // Ranks 1 to 3 show exactly one of the gold, silver and bronze medals. A rank of 0 or
        // below matches no case and leaves the medals as they were.
        if (user.leagueRank <= 3)
        {
            switch (user.leagueRank - 1)
            {
                case 0:
                    Gold.SetActive(true);
                    Silver.SetActive(false);
                    Bronze.SetActive(false);
                    return;
                case 1:
                    Gold.SetActive(false);
                    Silver.SetActive(true);
                    Bronze.SetActive(false);
                    return;
                case 2:
                    Gold.SetActive(false);
                    Silver.SetActive(false);
                    Bronze.SetActive(true);
                    return;
            }
        }
        else
        {
            // Ranks above 3 hide all three medals.
            for (int i = 0; i < 3; i++)
            {
                Gold.SetActive(false);
                Silver.SetActive(false);
                Bronze.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Maps dummy ids 1 to 9 to fixed display names. Any other value returns an empty string.
    /// </summary>
    public string DummyFriendsNaming(int ca_uid)
    {
        string str = string.Empty;
        switch (ca_uid)
        {
            case 1:
                str = "Gretel";
                break;
            case 2:
                str = "Oris";
                break;
            case 3:
                str = "Pete";
                break;
            case 4:
                str = "Andrew";
                break;
            case 5:
                str = "Coco";
                break;
            case 6:
                str = "Milo";
                break;
            case 7:
                str = "Bunny";
                break;
            case 8:
                str = "Jack";
                break;
            case 9:
                str = "Tiny";
                break;
        }
        return str;
    }

    /// <summary>
    /// Callback for NetworkManager.GetImage. A null texture, or an image that Unity reports as
    /// null, leaves everything unchanged.
    /// </summary>
    void SetPhoto(Texture2D texture)
    {
        if (ImageProfile == null || texture == null)
        {
            return;
        }

        ImageProfile.texture = texture;
        // The texture is cached under uidString only when that key is absent, so an entry added by
        // another row in the meantime is kept.
        if (!Singleton<NetworkManager>.Instance.userPictureDictionary.ContainsKey(uidString))
        {
            Singleton<NetworkManager>.Instance.userPictureDictionary.Add(uidString, texture);
        }
    }
}
