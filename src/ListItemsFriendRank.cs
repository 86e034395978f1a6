/*
 * Fills one row of a friend ranking list and chooses every visible part of it from the arguments
 * and from shared singleton state. SetItem sets the name, the formatted score and the rank, and
 * picks one of three medal objects or the plain rank number. It also picks a frame sprite and a
 * crystal icon from isUser and starPoint, a profile texture, and for most uids a league star.
 * Profile textures come from fixed dummy images, from the NetworkManager picture cache, or from a
 * fetch whose callback SetPhoto fills the row and adds the texture to that cache under the uid
 * that SetItem recorded.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListItemsFriendRank : MonoBehaviour
{
    public RawImage ImageProfile;

    public Text TextUserName;

    public Text TextScore;

    /// <summary>
    /// Index i is the medal for rank i + 1. ObjsRankMetalText is read with the same index inside
    /// loops bounded by ObjsRankMetal.Length, so it needs at least as many entries.
    /// </summary>
    public GameObject[] ObjsRankMetal = new GameObject[3];

    public GameObject[] ObjsRankMetalText = new GameObject[3];

    public GameObject ObjUserOtherRank;

    public GameObject ObjUserOtherRankText;

    public Text TextUserOtherRank;

    public Image UserFrameImage;

    /// <summary>
    /// Uid from the most recent SetItem call. SetPhoto uses it as the cache key when a fetched
    /// picture arrives.
    /// </summary>
    private string uidString;

    /// <summary>
    /// League type 1 to 4 activates index 0 to 3. This script never deactivates these objects.
    /// </summary>
    public GameObject[] leagueRankStar = new GameObject[4];

    public GameObject iconCrystal;

    public void SetItem(int rank, string fb_uid, string name, int score, int starPoint, bool isUser = false)
    {
        // The default picture is assigned first, so the row shows it while a fetch is pending and
        // when no other branch sets a texture.
        ImageProfile.texture = Singleton<ImageManager>.Instance.textureDefaultPic;
        uidString = fb_uid;

        if(name == "You")
        {
            // Gives the name the colour (0, 0.486, 1), a blue, when the caller passes the literal
            // display name "You".
            TextUserName.color = new Color(0 / 255f, 0.486f, 1f);
        }

        TextUserName.text = name;
        TextScore.text = GameUtils.GetCurrencyNumberString(score);
        // The rank number is always written, but it is only visible when the rank is above 3 and
        // the other-rank objects are switched on.
        TextUserOtherRank.text = rank.ToString();

        // Frame index rule: 1 for the player's own row, otherwise 2 when starPoint is above 3 and
        // 0 when it is not. For example, starPoint 4 gives index 2 and starPoint 3 gives index 0.
        if (isUser)
        {
            UserFrameImage.sprite = Singleton<ImageManager>.Instance.userFrameImage[1];
        }
        else
        {
            if(starPoint > 3)
            {
                UserFrameImage.sprite = Singleton<ImageManager>.Instance.userFrameImage[2];
            }
            else
            {
                UserFrameImage.sprite = Singleton<ImageManager>.Instance.userFrameImage[0];
            }
        }

        // Any rank of 3 or less takes this branch. For rank 0 or below, rank - 1 matches no index,
        // so neither a medal nor the rank number is shown.
        if (rank <= 3)
        {
            ObjUserOtherRank.SetActive(false);
            ObjUserOtherRankText.SetActive(false);
            // Only the medal whose index equals rank - 1 stays on. For example, rank 2 turns on
            // index 1 and turns off indices 0 and 2.
            for (int i = 0; i < ObjsRankMetal.Length; i++)
            {
                if ((rank - 1) == i)
                {
                    ObjsRankMetal[i].SetActive(true);
                    ObjsRankMetalText[i].SetActive(true);
                }
                else
                {
                    ObjsRankMetal[i].SetActive(false);
                    ObjsRankMetalText[i].SetActive(false);
                }
            }
        }
        else
        {
            ObjUserOtherRank.SetActive(true);
            ObjUserOtherRankText.SetActive(true);
            for (int i = 0; i < ObjsRankMetal.Length; i++)
            {
                ObjsRankMetal[i].SetActive(false);
                ObjsRankMetalText[i].SetActive(false);
            }
        }

        // Uses the same starPoint > 3 threshold as the frame choice, so the crystal and frame
        // index 2 appear together on other players' rows.
        if(starPoint > 3)
        {
            iconCrystal.SetActive(true);
        }
        else
        {
            iconCrystal.SetActive(false);
        }

        // A null uid falls through to FindImageDummyFriendsProfile. That method has an empty body,
        // so such rows keep the default picture and get no league star.
        if (fb_uid != null)
        {
            // Six fixed uid strings map straight to DummyImage indices. These rows skip the
            // picture cache, the fetch and the league star logic.
            if (fb_uid == "Oris")
                ImageProfile.texture = Singleton<ImageManager>.Instance.DummyImage[2];
            else if (fb_uid == "Pete")
                ImageProfile.texture = Singleton<ImageManager>.Instance.DummyImage[3];
            else if (fb_uid == "Gretel")
                ImageProfile.texture = Singleton<ImageManager>.Instance.DummyImage[1];
            else if (fb_uid == "Joyce")
                ImageProfile.texture = Singleton<ImageManager>.Instance.DummyImage[0];
            else if (fb_uid == "Coco")
                ImageProfile.texture = Singleton<ImageManager>.Instance.DummyImage[5];
            else if (fb_uid == "Andrew")
                ImageProfile.texture = Singleton<ImageManager>.Instance.DummyImage[4];
            else
            {
                // A cached texture is used at once. On a miss, GetImage is given SetPhoto as its
                // callback, which stores the result under uidString.
                if (Singleton<NetworkManager>.Instance.userPictureDictionary.ContainsKey(fb_uid))
                {
                    ImageProfile.texture = Singleton<NetworkManager>.Instance.userPictureDictionary[fb_uid];
                }
                else
                {
                    Singleton<NetworkManager>.Instance.GetImage(fb_uid, SetPhoto);
                }

                // League stars need a reachable network, the includeLeague flag, and the local
                // player's game_level at or above leagueStartLevel. These conditions are checked
                // for friends' rows too, not only for the player's own row.
                if(UnityEngine.Application.internetReachability != NetworkReachability.NotReachable && Singleton<NetworkManager>.Instance.includeLeague && Singleton<NetworkManager>.Instance.userInfo.game_level >= GameGlobalData.leagueStartLevel)
                {
                    // The own row reads the league type from userInfo. Other rows take the type
                    // from the first friendsList entry whose fb_uid matches, and skip the stars
                    // when no entry matches or its type is 0 or below.
                    if(isUser && Singleton<NetworkManager>.Instance.userInfo.league_type > 0)
                    {
                        int temp = Singleton<NetworkManager>.Instance.userInfo.league_type;

                        // Types outside 1 to 4 fall to the default case and switch nothing on.
                        switch(temp)
                        {
                            case 1:
                                leagueRankStar[0].gameObject.SetActive(true);
                                break;
                            case 2:
                                leagueRankStar[1].gameObject.SetActive(true);
                                break;
                            case 3:
                                leagueRankStar[2].gameObject.SetActive(true);
                                break;
                            case 4:
                                leagueRankStar[3].gameObject.SetActive(true);
                                break;
                            default:
                                break;
                        }
                    }
                    else if(Singleton<NetworkManager>.Instance.friendsList.Find(Item => Item.fb_uid == fb_uid) != null && Singleton<NetworkManager>.Instance.friendsList.Find(Item => Item.fb_uid == fb_uid).league_type > 0)
                    {
                        // Same mapping as the own-row switch: league type n turns on
                        // leagueRankStar[n - 1].
                        switch(Singleton<NetworkManager>.Instance.friendsList.Find(Item => Item.fb_uid == fb_uid).league_type)
                        {
                            case 1:
                                leagueRankStar[0].gameObject.SetActive(true);
                                break;
                            case 2:
                                leagueRankStar[1].gameObject.SetActive(true);
                                break;
                            case 3:
                                leagueRankStar[2].gameObject.SetActive(true);
                                break;
                            case 4:
                                leagueRankStar[3].gameObject.SetActive(true);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }
        else
        {
            FindImageDummyFriendsProfile(name);
        }
    }

    /// <summary>
    /// Receives a fetched texture, shows it, and caches it under uidString unless that key is
    /// already present. The check matters because another row may have cached the same uid first.
    /// </summary>
    void SetPhoto(Texture2D texture)
    {
        ImageProfile.texture = texture;
        if (!Singleton<NetworkManager>.Instance.userPictureDictionary.ContainsKey(uidString))
        {
            Singleton<NetworkManager>.Instance.userPictureDictionary.Add(uidString, texture);
        }
    }

    /// <summary>
    /// The body is empty, so a row with a null uid keeps the default texture set at the start of
    /// SetItem.
    /// </summary>
    void FindImageDummyFriendsProfile(string name)
    {
    }
}
