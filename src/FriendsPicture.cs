using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A friend's picture on a level ball of the stage map (the "FriendPicture" pool object): the Facebook portrait
/// of uidString from NetworkManager's portrait cache or NetworkManager.GetImage, with the mark of the friend's
/// league (leagIdx, 0 = none); or the picture of a map character (SetNPCImage).
/// </summary>
public class FriendsPicture : MonoBehaviour
{
    public RawImage picture;

    // League marks: leagueMarks[n - 1] is shown for league n.
    public GameObject[] leagueMarks;

    // Pictures of the map characters.
    public Texture[] npcTextures;

    public string uidString = string.Empty;
    public int leagIdx = 0;

    public void SetUserImage()
    {
        // The league mark is set first, so it is right even when the picture arrives later or
        // never.
        ShowLeagueMark(leagIdx);

        if (string.IsNullOrEmpty(uidString))
        {
            SetTexture(Singleton<ImageManager>.Instance.textureDefaultPic);
            return;
        }

        // Local copy of the uid: if this object is reused for another friend before the reply, the
        // late texture is cached but not shown.
        string uid = uidString;
        NetworkManager network = Singleton<NetworkManager>.Instance;
        if (network.GetPortraitFromCache(uid, SetTexture))
        {
            return;
        }

        network.GetImage(uid, texture =>
        {
            // A failed fetch keeps the current picture.
            if (texture == null)
            {
                return;
            }
            if (network.userPictureDictionary != null && !network.userPictureDictionary.ContainsKey(uid))
            {
                network.userPictureDictionary.Add(uid, texture);
            }
            // this != null uses Unity's destroyed-object check, so a reply after destruction
            // changes nothing.
            if (this != null && uid == uidString)
            {
                SetTexture(texture);
            }
        });
    }

    public void SetNPCImage(int npcIndex)
    {
        uidString = string.Empty;
        leagIdx = 0;
        ShowLeagueMark(0);

        // A missing or out-of-range index falls back to the default picture.
        if (npcTextures != null && npcIndex >= 0 && npcIndex < npcTextures.Length && npcTextures[npcIndex] != null)
        {
            SetTexture(npcTextures[npcIndex]);
        }
        else
        {
            SetTexture(Singleton<ImageManager>.Instance.textureDefaultPic);
        }
    }

    /// <summary>
    /// League 0, or any league above the array length, hides all marks; league 2 shows only
    /// leagueMarks[1].
    /// </summary>
    private void ShowLeagueMark(int league)
    {
        if (leagueMarks == null)
        {
            return;
        }

        for (int i = 0; i < leagueMarks.Length; i++)
        {
            if (leagueMarks[i] != null)
            {
                leagueMarks[i].SetActive(i == league - 1);
            }
        }
    }

    private void SetTexture(Texture texture)
    {
        if (picture != null)
        {
            picture.texture = texture;
        }
    }
}
