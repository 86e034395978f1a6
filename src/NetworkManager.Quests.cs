/*
 * Builds batched JSON command arrays for quest refresh, claim, cancel and extra-claim calls, posts
 * them through ServerProxy and applies each reply element by its position in the array; the same
 * partial class also claims share rewards, reads world rankings and queries challenge data. Most
 * quest calls follow one path: a public method stores the caller's callback in QuestActionDelegate
 * and shows the loading animation, a private sender posts the message, and its success handler
 * parses results, runs the stored callback once, clears it and hides the animation. Profile
 * pictures are fetched from the Facebook Graph API, saved under Application.persistentDataPath by
 * user id, and kept in userPictureDictionary, with NotifierPortraitReady announcing each loaded id
 * to every subscriber. QuestActionDelegate and tempTexture each hold a single pending value at a
 * time.
 */
using BestHTTP;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Firebase;

public partial class NetworkManager : Singleton<NetworkManager> {

    /// <summary>
    /// Posts a prebuilt batch message and, in the success handler, feeds only the element at index
    /// 1 into DataParseForUnity_GameResultForQuest; index 0 is skipped. Afterwards it runs and
    /// clears QuestActionDelegate and hides the loading animation. The error handler only logs and
    /// hides the animation, leaving QuestActionDelegate as it was.
    /// </summary>
    void CallforAdViewQuestByBestHTTP(string message)
    {
        ServerProxy serverProxy = new ServerProxy();
        serverProxy.SendMessage(serverURL, message, Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout, (response, cmd, retry) => {
            JSONObject res = new JSONObject(response.DataAsText);

            if (res == null)
            {
                SendJsonError(cmd, retry);
            }
            else if (res.list == null)
            {
                SendJsonListError(cmd, retry);
            }

            // The checks above only report problems; parsing goes ahead only when the reply was
            // read as a JSON list.
            if (res != null && res.list != null)
            {
                // Each reply element is matched to its request by position: it is used only if it
                // has a "result" key and its "id" equals its index, so an element at index 1
                // carrying id 0 is ignored.
                for (var i = 0; i < res.list.Count; i++)
                {
					// 적어도 result 를 내려주도록.
                    if (res.list[i].keys.Contains("result") && res.list[i]["id"].i == i)
                    {                        
                        if (i == 0)
                        {
                            //result
                            continue;
                        }
                        else if (i == 1)
                        {
                            DataParseForUnity_GameResultForQuest(res.list[i].ToString());
                        }
                    }
                }
            }

            if (QuestActionDelegate != null)
            {
                QuestActionDelegate();
                // Clearing right after the call makes the callback one-shot, so a later reply with
                // no new delegate set does not run it again.
                QuestActionDelegate = null;
            }

            ShowLoadingAnimation(false);
        }, (errorCode) => {
            Debug.Log("error");
            ShowLoadingAnimation(false);
        });
    }
    
    /// <summary>
    /// Sends a single quest_process command with id 0. It does not turn the loading animation on,
    /// though its handler turns it off.
    /// </summary>
    public void AskNewQuestForServer()
    {
        JSONObject jsonObj = new JSONObject();
        jsonObj.AddField("cmd", "quest_process");
        jsonObj.AddField("id", 0);

        JSONObject parameters = new JSONObject();
        // Device, version and CAUID are attached only when the stored CAUID is neither "none" nor
        // "off"; otherwise params goes out as an empty object.
        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref parameters);
        }

        jsonObj.AddField("params", parameters);

        AskQuestByBestHTTP(jsonObj.ToString());
    }

    /// <summary>
    /// Parses the index 0 result into quest state and then may rebuild QuestPopup; unlike the claim
    /// and cancel handlers it never touches QuestActionDelegate.
    /// </summary>
    void AskQuestByBestHTTP(string message)
    {
        ServerProxy serverProxy = new ServerProxy();
        serverProxy.SendMessage(serverURL, message, Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout, (response, cmd, retry) => {
            JSONObject res = new JSONObject(response.DataAsText);
            
            if (res == null)
            {
                SendJsonError(cmd, retry);
            }
            else if (res.list == null)
            {
                SendJsonListError(cmd, retry);
            }

            if (res != null && res.list != null)
            {
                for (var i = 0; i < res.list.Count; i++)
                {
					//적어도 result 를 내려주도록.
                    if (res.list[i].keys.Contains("result") && res.list[i]["id"].i == i)
                    {
                        if (i == 0)
                        {
                            //result
                            DataParseForUnity_GameResultForQuest(res.list[i].ToString());
                        }
                    }
                }
            }

            //퀘스트 팝업이 떠있으면 다시 재생성해준다.
            if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE && POPUP_DEFINE.POPUP_STATE == 36)
            {
                // InitPopup runs after the quest result parse in the same handler, and only when
                // the current scene is the lobby and POPUP_STATE equals 36.
                PopupSingleton<QuestPopup>.Instance.InitPopup();
            }

            ShowLoadingAnimation(false);
        }, (errorCode) => {
            Debug.Log("error");
            ShowLoadingAnimation(false);
        });
    }

    /// <summary>
    /// Stores questAction in QuestActionDelegate, shows the loading animation and sends one batch:
    /// quest_claim (id 0) with the quest id, user_info (id 1), quest_process (id 2) and, when
    /// isDouble, honor_double_view_ad (id 3). Each id must stay equal to its command's position in
    /// the batch, because the reply handler accepts an element only when its id matches its index.
    /// </summary>
    public void ClaimQuestForNetwork(string qid, System.Action questAction, bool isDouble = false)
    {
        QuestActionDelegate = questAction;
        ShowLoadingAnimation(true, true);
        JSONObject jsonObj1 = new JSONObject();
        jsonObj1.AddField("cmd", "quest_claim");
        jsonObj1.AddField("id", 0);

        JSONObject parameters1 = new JSONObject();
        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref parameters1);
        }

        parameters1.AddField("qid", qid);
        // With isDouble the claim itself carries ad_watch = 1, in addition to the fourth command
        // built below.
        if (isDouble)
        {
            parameters1.AddField("ad_watch", 1);
        }

        jsonObj1.AddField("params", parameters1);

        JSONObject jsonObj2 = new JSONObject();
        jsonObj2.AddField("cmd", "user_info");
        jsonObj2.AddField("id", 1);

        JSONObject parameters2 = new JSONObject();
        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref parameters2);
        }

        jsonObj2.AddField("params", parameters2);

        JSONObject jsonObj3 = new JSONObject();
        jsonObj3.AddField("cmd", "quest_process");
        jsonObj3.AddField("id", 2);

        JSONObject parameters3 = new JSONObject();
        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref parameters3);
        }

        jsonObj3.AddField("params", parameters3);

        JSONObject jsonObj4 = new JSONObject();
        JSONObject parameters4;
        // The fourth command is built only for isDouble and appended only in the matching branch
        // further down, so a normal claim sends three entries with ids 0 to 2.
        if (isDouble)
        {
            jsonObj4.AddField("cmd", "honor_double_view_ad");
            jsonObj4.AddField("id", 3);

            parameters4 = new JSONObject();
            if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
            {
                AddDeviceAndVersionAndCAUID(ref parameters4);
            }

            jsonObj4.AddField("params", parameters3);
        }

        // The order of these Add calls fixes the array positions 0, 1, 2 and optionally 3 that the
        // reply loop relies on.
        JSONObject jsonObj = new JSONObject();
        jsonObj.Add(jsonObj1);
        jsonObj.Add(jsonObj2);
        jsonObj.Add(jsonObj3);

        if (isDouble)
        {
            jsonObj.Add(jsonObj4);
        }

        CallforClaimQuestByBestHTTP(jsonObj.ToString());
    }

    /// <summary>
    /// Applies index 1 to SetUserInfo and index 2 to the quest parser; the claim reply at index 0
    /// and any ad reply at index 3 are not read. It then runs the stored callback once and hides
    /// the loading animation. The trailing string argument is passed to SendMessage together with
    /// the message.
    /// </summary>
    void CallforClaimQuestByBestHTTP(string message)
    {
        ServerProxy serverProxy = new ServerProxy();
        serverProxy.SendMessage(serverURL, message, Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout, (response, cmd, retry) => {

            JSONObject res = new JSONObject(response.DataAsText);
            
            if (res == null)
            {
                SendJsonError(cmd, retry);
            }
            else if (res.list == null)
            {
                SendJsonListError(cmd, retry);
            }

            if (res != null && res.list != null)
            {
                for (var i = 0; i < res.list.Count; i++)
                {
					//적어도 result 를 내려주도록.
                    if (res.list[i].keys.Contains("result") && res.list[i]["id"].i == i)
                    {
                        // Example: for a reply [{id:0,result}, {id:1,result}, {id:2,result}] user
                        // info is applied first, then quest state, and only after the loop does
                        // QuestActionDelegate run, so it sees both.
                        if (i == 1)
                        {
                            SetUserInfo(res.list[i]["result"]);
                        }
                        else if (i == 2)
                        {
                            DataParseForUnity_GameResultForQuest(res.list[i].ToString());
                        }
                    }
                }
            }

            if (QuestActionDelegate != null)
            {
                QuestActionDelegate();
                QuestActionDelegate = null;
            }

            ShowLoadingAnimation(false);

        }, (errorCode) => {
            Debug.Log("error");
            ShowLoadingAnimation(false);
        }
        , "8888_CLAIM_QUEST"
        );
    }

    /// <summary>
    /// Stores the callback and shows the loading animation like a claim, then sends quest_cancel
    /// (id 0, with qid) followed by quest_process (id 1), so one reply carries both the cancel
    /// result and the quest state.
    /// </summary>
    public void CancelQuestForNetwork(string qid, System.Action questAction)
    {
        QuestActionDelegate = questAction;
        ShowLoadingAnimation(true, true);
        JSONObject jsonObj1 = new JSONObject();
        jsonObj1.AddField("cmd", "quest_cancel");
        jsonObj1.AddField("id", 0);

        JSONObject parameters1 = new JSONObject();
        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref parameters1);
        }

        parameters1.AddField("qid", qid);

        jsonObj1.AddField("params", parameters1);

        JSONObject jsonObj2 = new JSONObject();
        jsonObj2.AddField("cmd", "quest_process");
        jsonObj2.AddField("id", 1);

        JSONObject parameters2 = new JSONObject();
        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref parameters2);
        }

        jsonObj2.AddField("params", parameters2);

        JSONObject jsonObj = new JSONObject();
        jsonObj.Add(jsonObj1);
        jsonObj.Add(jsonObj2);

        CallforCancelQuestByBestHTTP(jsonObj.ToString());
    }

    /// <summary>
    /// Reads only index 1 into the quest parser; the cancel result at index 0 appears only in the
    /// logged raw text. It passes the same trailing string argument as the claim sender.
    /// </summary>
    void CallforCancelQuestByBestHTTP(string message)
    {
        ServerProxy serverProxy = new ServerProxy();
        serverProxy.SendMessage(serverURL, message, Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout, (response, cmd, retry) => {

            JSONObject res = new JSONObject(response.DataAsText);
            Debug.Log("ggg : "+ response.DataAsText);
            if (res == null)
            {
                SendJsonError(cmd, retry);
            }
            else if (res.list == null)
            {
                SendJsonListError(cmd, retry);
            }

            if (res != null && res.list != null)
            {
                for (var i = 0; i < res.list.Count; i++)
                {
					//적어도 result 를 내려주도록.
                    if (res.list[i].keys.Contains("result") && res.list[i]["id"].i == i)
                    {
                        if (i == 1)
                        {
                            Debug.Log("gg : "+ res.list[i].ToString());
                            DataParseForUnity_GameResultForQuest(res.list[i].ToString());
                        }
                    }
                }
            }

            if (QuestActionDelegate != null)
            {
                QuestActionDelegate();
                QuestActionDelegate = null;
            }

            ShowLoadingAnimation(false);

        }, (errorCode) => {
            Debug.Log("error");
            ShowLoadingAnimation(false);
        }
        , "8888_CLAIM_QUEST"
        );
    }

#region 보상에서 받을 수 있는 퀘스트 추가 연결 - LEGACY
    /// <summary>
    /// Sends four commands, quest_extra_claim, user_info, user_item and quest_process with ids 0 to
    /// 3, each with the same CAUID-gated device params. No quest id is sent; the extra claim is
    /// named by its command alone.
    /// </summary>
    public void ExtraClaimQuestForNetwork(System.Action questAction)
    {
        QuestActionDelegate = questAction;
        ShowLoadingAnimation(true, true);
        JSONObject jsonObj1 = new JSONObject();
        jsonObj1.AddField("cmd", "quest_extra_claim");
        jsonObj1.AddField("id", 0);

        JSONObject parameters1 = new JSONObject();
        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref parameters1);
        }

        jsonObj1.AddField("params", parameters1);

        JSONObject jsonObj2 = new JSONObject();
        jsonObj2.AddField("cmd", "user_info");
        jsonObj2.AddField("id", 1);

        JSONObject parameters2 = new JSONObject();
        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref parameters2);
        }

        jsonObj2.AddField("params", parameters2);

        JSONObject jsonObj3 = new JSONObject();
        jsonObj3.AddField("cmd", "user_item");
        jsonObj3.AddField("id", 2);

        JSONObject parameters3 = new JSONObject();
        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref parameters3);
        }

        jsonObj3.AddField("params", parameters3);

        JSONObject jsonObj4 = new JSONObject();
        jsonObj4.AddField("cmd", "quest_process");
        jsonObj4.AddField("id", 3);

        JSONObject parameters4 = new JSONObject();
        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref parameters4);
        }

        jsonObj4.AddField("params", parameters4);

        JSONObject jsonObj = new JSONObject();
        jsonObj.Add(jsonObj1);
        jsonObj.Add(jsonObj2);
        jsonObj.Add(jsonObj3);
        jsonObj.Add(jsonObj4);

        ExtraCallforClaimQuestByBestHTTP(jsonObj.ToString());
    }

    /// <summary>
    /// Dispatches each accepted element by index: 0 to the extra reward parser, 1 to SetUserInfo, 2
    /// rebuilds the item list, 3 to the quest parser. Then it runs the stored callback once and
    /// hides the loading animation.
    /// </summary>
    void ExtraCallforClaimQuestByBestHTTP(string message)
    {
        ServerProxy serverProxy = new ServerProxy();
        serverProxy.SendMessage(serverURL, message, Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout, (response, cmd, retry) => {

            JSONObject res = new JSONObject(response.DataAsText);
            
            if (res == null)
            {
                SendJsonError(cmd, retry);
            }
            else if (res.list == null)
            {
                SendJsonListError(cmd, retry);
            }

            if (res != null && res.list != null)
            {
                for (var i = 0; i < res.list.Count; i++)
                {
					//적어도 result 를 내려주도록.
                    if (res.list[i].keys.Contains("result") && res.list[i]["id"].i == i)
                    {
                        if (i == 1)
                        {
                            SetUserInfo(res.list[i]["result"]);
                        }
                        else if (i == 2)
                        {
                            JSONObject jsonData = res.list[i]["result"];

                            // The item list is created on first use and cleared before refilling,
                            // so it holds exactly the items in this reply; an empty result array
                            // leaves it empty and CheckInGameItem still runs.
                            if (userInfo.myItemList == null)
                            {
                                userInfo.myItemList = new List<MyItem_Json>();
                            }
                            userInfo.myItemList.Clear();

                            for (int k = 0; k < jsonData.list.Count; k++)
                            {
                                userInfo.myItemList.Add(ParseMyItem(jsonData.list[k]));
                            }

                            CheckInGameItem(userInfo.myItemList);
                        }
                        else if (i == 3)
                        {
                            DataParseForUnity_GameResultForQuest(res.list[i].ToString());
                        }
                        else if (i == 0)
                        {
                            // The other quest parses receive the whole element including its id,
                            // while the extra reward parser gets only the inner "result" object.
                            JSONObject jsonData = res.list[i]["result"];
                            DataParseForUnity_ExtraQuestReward(jsonData.ToString());
                        }
                    }
                }
            }

            if (QuestActionDelegate != null)
            {
                QuestActionDelegate();
                QuestActionDelegate = null;
            }

            ShowLoadingAnimation(false);

        }, (errorCode) => {
            Debug.Log("error");
            ShowLoadingAnimation(false);
        }
        , "8888_EXTRA_CLAIM"
        );
    }
#endregion

#region Quest 테스트
    /// <summary>
    /// Shows the loading animation and sends quest_test (id 0) with quest_process (id 1). It does
    /// not assign QuestActionDelegate; the handler runs it only if it is already non-null.
    /// </summary>
    public void TestQuestNetwork()
    {
        ShowLoadingAnimation(true, true);
        JSONObject jsonObj1 = new JSONObject();
        jsonObj1.AddField("cmd", "quest_test");
        jsonObj1.AddField("id", 0);

        JSONObject parameters1 = new JSONObject();
        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref parameters1);
        }

        jsonObj1.AddField("params", parameters1);

        JSONObject jsonObj2 = new JSONObject();
        jsonObj2.AddField("cmd", "quest_process");
        jsonObj2.AddField("id", 1);

        JSONObject parameters2 = new JSONObject();
        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref parameters2);
        }

        jsonObj2.AddField("params", parameters2);

        JSONObject jsonObj = new JSONObject();
        jsonObj.Add(jsonObj1);
        jsonObj.Add(jsonObj2);

        CallforClaimQuestTestByBestHTTP(jsonObj.ToString());
    }

    /// <summary>
    /// Parses and logs index 1 as quest state; the quest_test reply at index 0 is not read.
    /// </summary>
    void CallforClaimQuestTestByBestHTTP(string message)
    {
        ServerProxy serverProxy = new ServerProxy();
        serverProxy.SendMessage(serverURL, message, Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout, (response, cmd, retry) => {

            JSONObject res = new JSONObject(response.DataAsText);
            
            if (res == null)
            {
                SendJsonError(cmd, retry);
            }
            else if (res.list == null)
            {
                SendJsonListError(cmd, retry);
            }

            if (res != null && res.list != null)
            {
                for (var i = 0; i < res.list.Count; i++)
                {
					//적어도 result 를 내려주도록.
                    if (res.list[i].keys.Contains("result") && res.list[i]["id"].i == i)
                    {
                        if (i == 1)
                        {
                            Debug.Log("cc : "+ res.list[i].ToString());
                            DataParseForUnity_GameResultForQuest(res.list[i].ToString());
                        }
                    }
                }
            }

            if (QuestActionDelegate != null)
            {
                QuestActionDelegate();
                QuestActionDelegate = null;
            }

            ShowLoadingAnimation(false);

        }, (errorCode) => {
            Debug.Log("error");
            ShowLoadingAnimation(false);
        });
    }
#endregion

    /// <summary>
    /// Needs a usable CAUID: when it is "none" or "off" it reports API_ERROR_MANAGER_NO_CAUID
    /// through OnFailed and returns without sending or calling either callback. Otherwise it sends
    /// set_claim_hwshare (id 0) with user_info (id 1) and reports through OnSuccess or OnFail with
    /// the server's status code.
    /// </summary>
    public void ClaimShareReward(Action<int> OnSuccess, Action<int> OnFail)
    {
        JSONObject claimHWShare = new JSONObject();
        claimHWShare.AddField("cmd", "set_claim_hwshare");
        claimHWShare.AddField("id", 0);

        JSONObject paramClaim = new JSONObject();
        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref paramClaim);
        }
        else
        {
            OnFailed((int)ERROR_TYPE.API_ERROR_MANAGER_NO_CAUID);
            return;
        }

        claimHWShare.AddField("params", paramClaim);

        JSONObject reqUserInfo = new JSONObject();
        reqUserInfo.AddField("cmd", "user_info");
        reqUserInfo.AddField("id", 1);

        JSONObject paramUser = new JSONObject();
        // No CAUID check is needed here, because reaching this line means the check above passed.
        AddDeviceAndVersionAndCAUID(ref paramUser);
        reqUserInfo.AddField("params", paramUser);

        JSONObject jsonObj = new JSONObject();
        jsonObj.Add(claimHWShare);
        jsonObj.Add(reqUserInfo);

        ServerProxy serverProxy = new ServerProxy();
        serverProxy.SendMessage(   serverURL, jsonObj.ToString()
                                ,  Singleton<NetworkManager>.Instance.retry
                                ,  Singleton<NetworkManager>.Instance.connectionTimeout
                                ,  Singleton<NetworkManager>.Instance.timeout
                                ,  (response, cmd, retry) =>
        {
            JSONObject res = new JSONObject(response.DataAsText);

            if (res == null)
            {
                SendJsonError(cmd, retry);
            }
            else if (res.list == null)
            {
                SendJsonListError(cmd, retry);
            }
            else
            {
                //Parsing CHS
                string jsonStr = res.list[0].ToString();
                // JsonUtility maps the whole first element onto ClaimHardwareShare, so success and
                // status_code are read from that element's top level. This branch does not compare
                // ids and reads positions 0 and 1 directly.
                ClaimHardwareShare chs = JsonUtility.FromJson<ClaimHardwareShare>(jsonStr);

                if (true == chs.success)
                {
                    SetUserInfo(res.list[1]["result"]);

                    // User info is applied before OnSuccess runs, so the caller already sees the
                    // updated user data.
                    OnSuccess(chs.status_code);
                }
                else
                {
                    // A refusal is reported twice: first the shared OnFailed with
                    // API_ERROR_MANAGER_NO_PREMIUM, then the caller's OnFail with the server's
                    // status code.
                    OnFailed((int)ERROR_TYPE.API_ERROR_MANAGER_NO_PREMIUM);
                    OnFail(chs.status_code);
                }
            }
        }, (errorCode) =>
        {
            // A transport failure passes its own error code to OnFailed and the fixed value 9999
            // to OnFail.
            OnFailed(errorCode);
            OnFail(9999);
        }
        , "9999_CLAIM_SHARE_REWARD"
        );
    }
#region Image Cache Mechanism for Share Scene
    /// <summary>
    /// Memory cache only. Setter is called at once in both cases, with the default picture on a
    /// miss, and the return value tells the caller whether a storage or network load is still
    /// needed.
    /// </summary>
    public bool GetPortraitFromCache(string fbuid, Action<Texture> Setter)
    {
        if (userPictureDictionary.ContainsKey(fbuid))
        {
            Setter(userPictureDictionary[fbuid]);
            return true;
        }

        Setter(Singleton<ImageManager>.Instance.textureDefaultPic);
        return false;
    }

    /// <summary>
    /// Checks only that a file named by fbuid exists under persistentDataPath, not its size;
    /// GetPortraitFromStorage also needs more than 100 bytes.
    /// </summary>
    public bool IsPortraitExistInStorage(string fbuid)
    {
        string path = Application.persistentDataPath + "/" + fbuid;
        FileInfo fileInfo = new FileInfo(path);
        return fileInfo.Exists;
    }

    /// <summary>
    /// OnComplete is subscribed before any check, so it stays subscribed even when no load starts
    /// because the file is missing or holds 100 bytes or less; remove it with UnsubPortraitReady.
    /// The event carries the fbuid and reaches every subscriber for every portrait, so handlers
    /// need to compare ids.
    /// </summary>
    public void GetPortraitFromStorage(string fbuid, Action<string> OnComplete)
    {
        NotifierPortraitReady += OnComplete;
        string path = Application.persistentDataPath + "/" + fbuid;
        FileInfo fileInfo = new FileInfo(path);
        if (fileInfo.Exists && 100 < fileInfo.Length)
        {
            // The load runs as a coroutine, so OnComplete fires later, when NotifierPortraitReady
            // is raised.
            StartCoroutine(LoadTextureFromStorage(fbuid, path));
        }
    }

    IEnumerator LoadTextureFromStorage(string fbuid, string path)
    {
        // The 4x4 texture is a placeholder: LoadImageIntoTexture replaces its size and contents
        // with the decoded image. If fbuid is already cached, the new texture is not stored, yet
        // the notification still fires.
        using (WWW www = new WWW("file:///" + path))
        {
            yield return www;
            Texture2D tex = new Texture2D(4, 4, TextureFormat.RGBA32, false);
            www.LoadImageIntoTexture(tex);
            if (!userPictureDictionary.ContainsKey(fbuid))
            {
                userPictureDictionary.Add(fbuid, tex);
            }
            if (NotifierPortraitReady != null)
            {
                NotifierPortraitReady(fbuid);
            }
        }
    }

    /// <summary>
    /// Downloads a 50x50 picture from the Facebook Graph API, writes the raw bytes to
    /// persistentDataPath/fbuid so IsPortraitExistInStorage and GetImage find them later, caches
    /// the texture in memory if absent, then notifies. An unsuccessful response writes nothing and
    /// raises no notification, and OnComplete stays subscribed.
    /// </summary>
    public void RequestDownLoadPortrait(string fbuid, Action<string> OnComplete)
    {
        string url = "https://graph.facebook.com/" + fbuid + "/picture?width=50&height=50";
        NotifierPortraitReady += OnComplete;
        var request = new HTTPRequest(new Uri(url), HTTPMethods.Get,
            (req, res) =>
            {
                if (res.IsSuccess)
                {
                    // FileMode.Create overwrites any earlier file for the same id.
                    using (BinaryWriter stream = new BinaryWriter(new FileStream(Application.persistentDataPath + "/" + fbuid, FileMode.Create)))
                    {
                        stream.Write(res.Data);
                        stream.Flush();
                    }

                    if (!userPictureDictionary.ContainsKey(fbuid))
                    {
                        // The texture is decoded from the response only when no entry exists, so
                        // the first cached texture for an id is kept.
                        var t = res.DataAsTexture2D;
                        userPictureDictionary.Add(fbuid, t);
                    }

                    if (NotifierPortraitReady != null)
                    {
                        NotifierPortraitReady(fbuid);
                    }
                }
            }
        );
        request.Send();
    }

    /// <summary>
    /// Removal matches by delegate equality, so pass a delegate equal to the one given to
    /// GetPortraitFromStorage or RequestDownLoadPortrait.
    /// </summary>
    public void UnsubPortraitReady(Action<string> OnComplete)
    {
        NotifierPortraitReady -= OnComplete;
    }
#endregion

    /// <summary>
    /// Each path calls the delegate exactly once: the decoded texture on success, or the default
    /// picture when the request errored, returned no bytes or produced no texture. The texture is
    /// non-readable, so its pixels cannot be read back on the CPU.
    /// </summary>
    IEnumerator LoadTexture2D(string path, ResponseImgDelegate _mResponseImgDelegate)
    {
        var www = new WWW("file:///" + path);
        yield return www;

        if (null == www.error && 0 < www.bytes.Length)
        {
            var tex = www.textureNonReadable;

            if (null == tex)
            {
                _mResponseImgDelegate(Singleton<ImageManager>.Instance.textureDefaultPic);
            }
            else
            {
                _mResponseImgDelegate(tex);
            }
        }
        else
        {
            _mResponseImgDelegate(Singleton<ImageManager>.Instance.textureDefaultPic);
        }
    }

    /// <summary>
    /// Callback for image requests; it receives either a real portrait or the default picture.
    /// </summary>
    public delegate void ResponseImgDelegate(Texture2D texture);

    /// <summary>
    /// Tries three sources in order: a stored file larger than 100 bytes, the default picture when
    /// useDefaultProfile is 1, otherwise a network download. Example: a 60-byte file counts as
    /// missing, so with useDefaultProfile 0 the image is downloaded again and the file overwritten.
    /// This path does not fill userPictureDictionary itself.
    /// </summary>
    public void GetImage(string uid, ResponseImgDelegate _mResponseImgDelegate)
    {
        string path = Application.persistentDataPath + "/" + uid;
        FileInfo fileInfo = new FileInfo(path);

        if (fileInfo.Exists && 100 < fileInfo.Length)
        {
            StartCoroutine(LoadTexture2D(path, _mResponseImgDelegate));
        }
        else
        {
            if (GameGlobalData.useDefaultProfile == 1)
            {
                _mResponseImgDelegate(Singleton<ImageManager>.Instance.textureDefaultPic);
            }
            else
            {
                NetworkManager.SendRequest(uid, _mResponseImgDelegate);
            }
        }
    }

    /// <summary>
    /// Downloads the picture, saves it to persistentDataPath/uid and passes the decoded texture; a
    /// null or unsuccessful response gets the default picture instead. Being static, it reaches the
    /// default picture through Singleton&lt;ImageManager&gt; rather than instance state.
    /// </summary>
    public static void SendRequest(string uid, ResponseImgDelegate _mResponseImgDelegate)
    {
        string url = "https://graph.facebook.com/" + uid + "/picture?width=50&height=50";
        
        var request = new HTTPRequest(new Uri(url), HTTPMethods.Get,
            (req, res) =>
            {
                if (res != null && res.IsSuccess)
                {
                    using (BinaryWriter stream = new BinaryWriter(
                            new FileStream(Application.persistentDataPath + "/" + uid, 
                                            FileMode.Create)))
                    {
                        stream.Write(res.Data);
                        stream.Flush();
                    }

                    _mResponseImgDelegate(res.DataAsTexture2D);
                }
                else
                {
                    _mResponseImgDelegate(Singleton<ImageManager>.Instance.textureDefaultPic);
                }
            }
        );

        request.Send();
    }

    /// <summary>
    /// Returns the same 50x50 picture URL that the download methods build inline.
    /// </summary>
    private string getUserProfilePicSrc(string __uid)
    {
        string resultPath = string.Empty;

        resultPath = "https://graph.facebook.com/" + __uid + "/picture?width=50&height=50";

        return resultPath;
    }

    public void LoadFriendPictures()
    {
        StartCoroutine(LoadingPictures());
    }

    /// <summary>
    /// Loads friends' pictures one at a time: tempTexture is reset, GetImage starts, and the
    /// coroutine waits until SetPhoto stores a texture before caching it under the friend's fb_uid.
    /// Entries with a null fb_uid are skipped, and an existing cache entry is kept.
    /// </summary>
    IEnumerator LoadingPictures()
    {
        for (int i = 0; i < friendsList.Count; i++)
        {
            // tempTexture is one shared slot, so the reset before each request keeps the previous
            // friend's texture from ending the wait early.
            tempTexture = null;

			if (friendsList [i].fb_uid != null)
			{
				GetImage(friendsList[i].fb_uid, SetPhoto);
				yield return new WaitUntil(() => tempTexture != null);
				if (!userPictureDictionary.ContainsKey(friendsList[i].fb_uid))
				{
					userPictureDictionary.Add(friendsList[i].fb_uid, tempTexture);
				}
			}
        }
    }

    /// <summary>
    /// Used as the ResponseImgDelegate by LoadingPictures; filling tempTexture is what releases its
    /// WaitUntil.
    /// </summary>
    void SetPhoto(Texture2D texture)
    {
        tempTexture = texture;
    }

    /// <summary>
    /// The three rank wrappers differ only by the rank key; only this level key also makes
    /// GetWorldRanking return a champion point string.
    /// </summary>
    public void GetWorldRankByLevel(Action<string, string, int> OnSuccessed, Action OnFailed)
    {
        GetWorldRanking("magic_world_rank_game_level", OnSuccessed, OnFailed);
    }

    public void GetWorldRankByGoldTrophy(Action<string, string, int> OnSuccessed, Action OnFailed)
    {
        GetWorldRanking("magic_world_rank_gold_trophy", OnSuccessed, OnFailed);
    }

    public void GetWorldRankByCrystalTrophy(Action<string, string, int> OnSuccessed, Action OnFailed)
    {
        GetWorldRanking("magic_world_rank_crystal_trophy", OnSuccessed, OnFailed);
    }

    /// <summary>
    /// Sends get_world_rank with the rank key and scans every key of every reply element instead of
    /// matching ids. Success needs a non-empty rank_top_100, passed on as JSON text with the
    /// champion point text (empty unless the level key is used) and the player's rank.
    /// </summary>
    void GetWorldRanking(string rankKey, Action<string, string, int> OnSuccessed, Action OnFailed)
    {
        JSONObject jsonObject = new JSONObject();
        jsonObject.AddField("cmd", "get_world_rank");
        jsonObject.AddField("id", 0);

        JSONObject parameters = new JSONObject();
        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref parameters);
        }

        parameters.AddField("rank_key", rankKey);
        jsonObject.AddField("params", parameters);

        ServerProxy serverProxy = new ServerProxy();
        serverProxy.SendMessage(serverURL, jsonObject.ToString(), Singleton<NetworkManager>.Instance.retry,
                                Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout, (response, cmd, retry) => {
            JSONObject res = new JSONObject(response.DataAsText);
            string rankTop100 = string.Empty;
            string championPoint = string.Empty;
            // rankMy stays -1 when the reply has no rank_my key.
            int rankMy = -1;

            if (res == null)
            {
                SendJsonError(cmd, retry);
            }
            else if (res.list == null)
            {
                SendJsonListError(cmd, retry);
            }

            if (res != null && res.list != null)
            {
                for (int i = 0; i < res.list.Count; i++)
                {
                    for (int k = 0; k < res.list[i].keys.Count; k++)
                    {
                        if (res.list[i].keys[k] == "rank_top_100")
                        {
                            rankTop100 = res.list[i].list[k].ToString();
                        }

                        if (res.list[i].keys[k] == "rank_my")
                        {
                            // Example: "523" stays 523; "1500" becomes 999; text that does not
                            // parse becomes int.MaxValue and then 999; exactly 1000 is kept, since
                            // the test is strictly greater.
                            if (false == int.TryParse(res.list[i].list[k].ToString(), out rankMy))
                            {
                                rankMy = int.MaxValue;
                            }

                            if (1000 < rankMy)
                                rankMy = 999;
                        }

                        //현재 처치수 랭킹을을 하기 위해선 단순 총 처치수 랭킹을 하지 말고 챔피언 포인트 순으로 해야 한다.
                        if (rankKey == "magic_world_rank_game_level" && res.list[i].keys[k] == "rank_champ_point")
                        {
                            championPoint = res.list[i].list[k].ToString();
                        }
                    }
                }
            }

            // Without top-100 data the call counts as failed even when rank_my was found, and
            // OnSuccessed is not called.
            if (string.IsNullOrEmpty(rankTop100))
            {
                OnFailed();
                return;
            }
            OnSuccessed(rankTop100, championPoint, rankMy);
        }, (errorCode) => {
            // The error handler hides the loading animation, although this method never shows it,
            // and then calls OnFailed.
            ShowLoadingAnimation(false);
            OnFailed();
        });
    }

    /// <summary>
    /// Wraps the challenge-info request in Observable.Create, so each subscription builds and posts
    /// a new request (id 1, CAUID and challenge group id). The handler emits true once the first
    /// element deserializes and is stored into GameGlobalData, false otherwise, then completes.
    /// </summary>
    public IObservable<bool> ReqAmazonChallengeInfo()
    {
        return Observable.Create<bool>(observer => {

            JSONObject jsonObject = new JSONObject();
            jsonObject.AddField("cmd", "get_ev_amazon_info");
            jsonObject.AddField("id", 1);

            JSONObject parameters = new JSONObject();
            JSONObjectExtend.SetCAUID(parameters);
            JSONObjectExtend.SetAWSChallengeGroupID(parameters);
            jsonObject.AddField("params", parameters);

            IObservable<JSONObject> request = Singleton<NetworkManager>.Instance.Post(jsonObject);

            request.Subscribe(json => {

                // list[0] is read only after the null and IsNull checks; each branch of this
                // handler calls OnNext once, so subscribers get one value before OnCompleted.
                if (json != null && !json.IsNull && json.list[0] != null)
                {
                    var result = JsonUtility.FromJson<ResultAmazonChallengeInfo>(json.list[0].ToString());
                    if (result != null) {
                        Debug.LogFormat("[AWS] Rewarded Lv30:{0} Lv100:{1} Trasure:{2}"
                                      , result.is_reward_level30
                                      , result.is_reward_level100
                                      , result.is_reward_treasurehunt);

                        // The global is updated before true is emitted, so subscribers reacting to
                        // true read the new values.
                        GameGlobalData.awsChallengeInfo.UpdateValue(ref result);

                        observer.OnNext(true);
                    }
                    else
                        observer.OnNext(false);
                }
                else
                    observer.OnNext(false);

                observer.OnCompleted();
            });

            return Disposable.Create(() => {});
        });
    }

    /// <summary>
    /// Follows the same pattern as the request above for the remaining-product command; a
    /// successful parse updates the global remaining-product data before true is emitted.
    /// </summary>
    public IObservable<bool> ReqAmazonProductRemainInfo()
    {
        return Observable.Create<bool>(observer => {

            JSONObject jsonObject = new JSONObject();
            jsonObject.AddField("cmd", "get_ev_amazon_product");
            jsonObject.AddField("id", 1);

            JSONObject parameters = new JSONObject();
            JSONObjectExtend.SetCAUID(parameters);
            JSONObjectExtend.SetAWSChallengeGroupID(parameters);
            jsonObject.AddField("params", parameters);

            IObservable<JSONObject> request = Singleton<NetworkManager>.Instance.Post(jsonObject);

            request.Subscribe(json => {

                if (json != null && !json.IsNull && json.list[0] != null)
                {
                    var result = JsonUtility.FromJson<ResultAmazonProductRemainInfo>(json.list[0].ToString());
                    if (result != null) {
                        GameGlobalData.awsChallengeReamin.UpdateValue(ref result);
                        observer.OnNext(true);
                    }
                    else
                        observer.OnNext(false);
                }
                else
                    observer.OnNext(false);

                observer.OnCompleted();
            });

            // The disposable is empty, so disposing the outer subscription leaves the inner Post
            // subscription running.
            return Disposable.Create(() => {});
        });
    }
}
