/*
 * Shows a user's portrait in a RawImage, trying three sources in order: the network manager's
 * cache, local storage, then a server download. A cache hit sets the texture straight through
 * SetPortrait. The storage and download paths report back through OnPortraitReady, which checks
 * the id again and reads the cache. fb_uid holds the current id so stale callbacks are dropped,
 * and the ready callback is unsubscribed when the id changes, when a portrait arrives and on
 * destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPortrait : MonoBehaviour {
    [SerializeField] private RawImage imgPortrait;
    [SerializeField] private Texture defaultPortrait;
    public string fb_uid = string.Empty;

    public void Initialize(string newFBUID)
    {
        // An unchanged id makes the call a no-op. Because fb_uid starts empty, a first call with
        // an empty id also returns here and does not set the default.
        if (fb_uid == newFBUID)
        {
            return;
        }

        fb_uid = newFBUID;
        UnsubPortraitReady();

        if (string.IsNullOrEmpty(fb_uid))
        {
            SetDefaultPortrait();
            return;
        }

        bool isCache = Singleton<NetworkManager>.Instance.GetPortraitFromCache(fb_uid, SetPortrait);
        if(isCache == false)
        {
            // The default image stays in place while the storage or download request is pending.
            SetDefaultPortrait();

            Debug.Log("[PORTRAIT] 1st Cache Faield");

            bool isLocalStarage = Singleton<NetworkManager>.Instance.IsPortraitExistInStorage(fb_uid);
            if(isLocalStarage == true)
            {
                Debug.Log("[PORTRAIT] 2st Local Starage Success");
                
                Singleton<NetworkManager>.Instance.GetPortraitFromStorage(fb_uid, OnPortraitReady);
            }
            else
            {
                Debug.Log("[PORTRAIT] 2st Local Starage Failed");
                Debug.Log("[PORTRAIT] 3rd Download from server");
                
                Singleton<NetworkManager>.Instance.RequestDownLoadPortrait(fb_uid, OnPortraitReady);
            }
        }
        else
        {
            Debug.Log("[PORTRAIT] 1st Cache Success");
        }
    }

    void UnsubPortraitReady()
    {
        if(Singleton<NetworkManager>.Instance != null)
        {
            Singleton<NetworkManager>.Instance.UnsubPortraitReady(OnPortraitReady);
        }
    }

    void SetPortrait(Texture tex)
    {
        imgPortrait.texture = tex;
    }

    void OnPortraitReady(string fbuid)
    {
        // Drops callbacks for an id this component no longer shows.
        if (fbuid != fb_uid)
        {
            return;
        }

        UnsubPortraitReady();

        bool isCache = Singleton<NetworkManager>.Instance.GetPortraitFromCache(fb_uid, SetPortrait);
    }

    private void OnDestroy()
    {
        UnsubPortraitReady();
    }

    public void SetDefaultPortrait()
    {
        if(defaultPortrait != null)
        {
            SetPortrait(defaultPortrait);
        }
        else
        {
            SetPortrait(Singleton<ImageManager>.Instance.textureDefaultPic);
        }
    }
}
