using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's picture on the stage map (the "FX_PictureB" pool object): the Facebook portrait of uidString,
/// from NetworkManager's portrait cache or loaded through NetworkManager.GetImage, the treasure hunt icon,
/// and the pivots of the hit image and hit effect.
/// </summary>
public class UserPicture : MonoBehaviour
{
    public RawImage picture;
    public GameObject TreasureIcon;
    public GameObject hitImagePivot;
    public GameObject hitFXPivot;

    public string uidString = string.Empty;

    public void SetUserImage()
    {
        if (string.IsNullOrEmpty(uidString))
        {
            SetTexture(Singleton<ImageManager>.Instance.textureDefaultPic);
            return;
        }

        // The uid is captured for the callback. If the pooled object gets a new uidString while
        // the image loads, the late texture is still cached but not shown.
        string uid = uidString;
        NetworkManager network = Singleton<NetworkManager>.Instance;
        // On a cache hit the texture is set through the callback, and no load is started.
        if (network.GetPortraitFromCache(uid, SetTexture))
        {
            return;
        }

        network.GetImage(uid, texture =>
        {
            // A failed load leaves the current picture unchanged and caches nothing.
            if (texture == null)
            {
                return;
            }
            if (network.userPictureDictionary != null && !network.userPictureDictionary.ContainsKey(uid))
            {
                network.userPictureDictionary.Add(uid, texture);
            }
            // Unity's null check is true for a destroyed object, so a picture destroyed during the
            // load is not touched.
            if (this != null && uid == uidString)
            {
                SetTexture(texture);
            }
        });
    }

    public void SetActiveHitImagePivot(bool active)
    {
        if (hitImagePivot != null)
        {
            hitImagePivot.SetActive(active);
        }
    }

    public void SetActiveHitFXPivot(bool active)
    {
        if (hitFXPivot != null)
        {
            hitFXPivot.SetActive(active);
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
