using BestHTTP;
using Dorteria.GDPR;
using DG.Tweening;
using Facebook.Unity;
using Firebase;
using JsonFx.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Purchasing;
using UnityEngine.UI;

#if UNITY_EDITOR
#pragma warning disable CS1998, 162, 649, 0168, 168, 0219, 414
#endif

public partial class NetworkManager : Singleton<NetworkManager> {

    public UniRx.IObservable<bool> ReqAmazonRewardInfo(AWSChallenge.MOMENT_TYPE moment) {
        return Observable.Create<bool>(observer => {
            JSONObject json = new JSONObject();
            json.AddField("cmd", "set_ev_amazon_reward");
            json.AddField("id", 1);
            JSONObject jParams = new JSONObject();
            jParams.SetCAUID();
            jParams.SetAWSChallengeGroupID();
            jParams.AddField("moment_id", moment.ToString());
            json.AddField("params", jParams);
            var network = Post(json);
            network.WhereSuccess()
                    .Subscribe(res => {
                        if(!res.IsNull && res.list[0] != null) {
                            var result = JsonUtility.FromJson<ResultAmazonRewardInfo>(res.list[0].ToString());
                            if(result != null) {
                                PopupSingleton<AwsChallengeRewardPopup>.Instance.Info = new AwsChallengeRewardPopup.PopupInfo(moment, result.reward_notification_url);
                                observer.OnNext(true);
                            } else {
                                observer.OnNext(false);
                            }
                        } else {
                            observer.OnNext(false);
                        }
                        observer.OnCompleted();
                    });
            network.WhereFailed()
                    .Subscribe(y => {
                        if(moment == AWSChallenge.MOMENT_TYPE.level30)
                            GameGlobalData.awsChallengeReamin.level30_remain.Value = 0;
                        else if(moment == AWSChallenge.MOMENT_TYPE.level150)
                            GameGlobalData.awsChallengeReamin.level100_remain.Value = 0;
                        else if(moment == AWSChallenge.MOMENT_TYPE.treasure5)
                            GameGlobalData.awsChallengeReamin.treasurehunt_remain.Value = 0;
                        observer.OnNext(false);
                    });
            return Disposable.Create(() => {
            });
        });
    }
    #region firebase
    public void InitializeFirebase() {
        initFirebaseAction();
    }

    private void implInitFirebaseAndorid() {
    }

    private void implInitFirebaseIos() {
        int isAsked = LocalDataManager.Instance.GetIosPushAsked();
        if(isAsked == 0)
            return;

    }

    private void OnDestroy() {
    }
    #endregion
    #region GDPR
    public void UploadGDPRStatus(GDPR_STATUS status) {
        if(LocalDataManager.Instance.GetCAUID() == string.Empty || LocalDataManager.Instance.GetCAUID() == "none" || LocalDataManager.Instance.GetCAUID() == "off") {
            BackgroundSave(status);
            return;
        }
        SetGDPR(status)
            .Subscribe(
                isSuccess => {
                    if(!isSuccess) {
                        BackgroundSave(status);
                    }
                },
                e => {
                    BackgroundSave(status);
                }
            );
    }

    private UniRx.IObservable<bool> SetGDPR(GDPR_STATUS status) {
        return Observable.Create<bool>(
            observer => {
                JSONObject obj = new JSONObject();
                obj.AddField("cmd", "set_gdpr");
                obj.AddField("id", 0);

                JSONObject param = new JSONObject();
                param.SetCAUID();
                param.AddField("status", (int) status);
                param.AddField("locale", GameGlobalData.gdprLocale);
                obj.AddField("params", param);
                Singleton<NetworkManager>.Instance.Request(obj)
                    .Subscribe(
                        result => {
                            bool isSuccess = false;
                            if(result != null && result.list != null && result.list.Count > 0 && result.list[0] != null) {
                                JSONObject jsonSuccess = result.list[0];
                                if(jsonSuccess.keys != null && jsonSuccess.keys.Contains("success")) {
                                    isSuccess = (bool) jsonSuccess["success"];
                                }
                            }
                            observer.OnNext(isSuccess);
                            observer.OnCompleted();
                        },
                        e => {
                            Debug.LogError(e.Message);
                            observer.OnNext(false);
                            observer.OnCompleted();
                        }
                    );
                return Disposable.Create(() => {
                });
            }
        );
    }
    private void BackgroundSave(GDPR_STATUS status) {
        StartCoroutine(gdprSaver(status));
    }
    private IEnumerator gdprSaver(GDPR_STATUS status) {
        yield return new WaitForSeconds(60f);
        if(Application.internetReachability != NetworkReachability.NotReachable) {
            UploadGDPRStatus(status);
        }
    }
    #endregion
    #region buycoin
    public void SendBuyCoin(PurchaseEventArgs _purchaseEvt, string coinId, int cid, Action OnSuccess, Action OnFail) {
        string data = CreateReqBuyCoin(_purchaseEvt, coinId, cid);
        ServerProxy serverproxy = new ServerProxy();
        serverproxy.SendMessage(serverURL, data, Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout,
            delegate (HTTPResponse response, string cmd, int retry) {
                JSONObject jsonObject = new JSONObject(response.DataAsText, -2, false, false);
                Debug.Log("coin : " + response.DataAsText);
                if(!(jsonObject == null) && !(jsonObject.list == null) && jsonObject.list.Count == 2) {
                    // Success
                    if(!jsonObject.list[0].keys.Contains("success") || !jsonObject.list[1].keys.Contains("success")) {
                        FacebookManager.Instance.SendAppEventIAPFail("GameServer error");
                        OnFail?.Invoke();
                        return;
                    }
                    bool _buySuccess = jsonObject.list[0]["success"].b;
                    bool _infoSuccess = jsonObject.list[1]["success"].b;
                    if(_infoSuccess) {
                        SetUserInfo(jsonObject.list[1]["result"]);
                    }
                    if(!_buySuccess || !_infoSuccess) {
                        GameUtils.tempStringBuilder.Length = 0;
                        GameUtils.tempStringBuilder.Append("GameServer fail");
                        if(!_buySuccess)
                            GameUtils.tempStringBuilder.Append(" -BuyCoin");
                        if(!_infoSuccess)
                            GameUtils.tempStringBuilder.Append(" -UserInfo");
                        FacebookManager.Instance.SendAppEventIAPFail(GameUtils.tempStringBuilder.ToString());
                        OnFail?.Invoke();
                        return;
                    }
                    if(_purchaseEvt != null) {
                        var eventParams = new Dictionary<string, string> {
                            { "af_currency", _purchaseEvt.purchasedProduct.metadata.isoCurrencyCode },
                            { "af_revenue", _purchaseEvt.purchasedProduct.metadata.localizedPrice.ToString() },
                            { "af_quantity", "1" },
                            { "af_content_id", _purchaseEvt.purchasedProduct.definition.id },
                            {"CA_UID", Singleton<NetworkManager>.Instance.userInfo.ca_uid }
                        };
                        AppEventManager.Instance.LogAdTrackerEvent("af_purchase", eventParams);
                        AppEventManager.Instance.LogPurchaseToBraze(_purchaseEvt.purchasedProduct.definition.id,
                            _purchaseEvt.purchasedProduct.metadata.isoCurrencyCode, _purchaseEvt.purchasedProduct.metadata.localizedPrice);

                        if(GameGlobalData.coinPurchaseInfo != null) {
                            if(Singleton<NetworkManager>.Instance.userInfo.pay_count == 1) {
                                FacebookManager.Instance.SendAppEventPlayerFirstPurchase(GameGlobalData.coinPurchaseInfo.purchaseCoin, _purchaseEvt.purchasedProduct.metadata.localizedPrice.ToString(), cid, false, false);
                                var firstParams = new Dictionary<string, string> {
                                    { "af_currency", _purchaseEvt.purchasedProduct.metadata.isoCurrencyCode },
                                    { "af_price", _purchaseEvt.purchasedProduct.metadata.localizedPrice.ToString() },
                                    { "af_quantity", "1" },
                                    { "af_content_id", _purchaseEvt.purchasedProduct.definition.id },
                                    { "CA_UID", Singleton<NetworkManager>.Instance.userInfo.ca_uid }
                                };
                                AppEventManager.Instance.LogAdTrackerEvent("af_first_time_purchase", firstParams);
                            }
                            FacebookManager.Instance.SendAppEventCoinEarned(GameGlobalData.coinPurchaseInfo.purchaseCoin, "Purchased with Real Money", false, true);
                        }
                    }
                    OnSuccess?.Invoke();
                }
                else {
                    FacebookManager.Instance.SendAppEventIAPFail("JsonParsing error");
                    OnFail?.Invoke();
                }
            },
            delegate (int errorCode) {
                FacebookManager.Instance.SendAppEventIAPFail("HTTP Error " + errorCode.ToString());
                OnFail?.Invoke();
            },
            "8888_COIN_BUY"
            );
    }
    private string CreateReqBuyCoin(PurchaseEventArgs _purchaseEvt, string coinId, int cid) {
        JSONObject json1 = new JSONObject();
        json1.AddField("cmd", "buy_coin");
        json1.AddField("id", 0);
        JSONObject jParams1 = new JSONObject();

        if(LocalDataManager.Instance.GetCAUID() != "none" && LocalDataManager.Instance.GetCAUID() != "off") {
            AddDeviceAndVersionAndCAUID(ref jParams1);
        }
        jParams1.AddField("purchase_type", "coin");
        jParams1.AddField("cid", cid);
        jParams1.AddField("device", Version_TP.Instance.Device_Text);
        var jarr = (Dictionary<string, object>) JsonReader.Deserialize(_purchaseEvt.purchasedProduct.receipt);
        if(Version_TP.Instance.isAmazon) {
#if UNITY_ANDROID
            string receipt = (string) jarr["Payload"];
            jParams1.AddField("receipt", receipt);
#endif
        } else {
#if UNITY_ANDROID
            var jarr2 = (Dictionary<string, object>) JsonReader.Deserialize(((string) jarr["Payload"]));
            string signed_data = ((string) jarr2["json"]);
            string signature = ((string) jarr2["signature"]);
            jParams1.AddField("signature", signature);
            jParams1.AddField("signed_data", signed_data);
#endif
        }
        json1.AddField("params", jParams1);

        JSONObject json2 = new JSONObject();
        json2.AddField("cmd", "user_info");
        json2.AddField("id", 1);
        JSONObject jParams2 = new JSONObject();
        if(LocalDataManager.Instance.GetCAUID() != "none" && LocalDataManager.Instance.GetCAUID() != "off") {
            AddDeviceAndVersionAndCAUID(ref jParams2);
        }
        json2.AddField("params", jParams2);

        JSONObject json = new JSONObject();
        json.Add(json1);
        json.Add(json2);
        return json.ToString();
    }
    public void SendBuyCoinSale(PurchaseEventArgs _purchaseEvt, string coinId, int cid, Action OnSuccess, Action OnFail) {
        string data = CreateReqBuyCoinSale(_purchaseEvt, coinId, cid);
        ServerProxy serverproxy = new ServerProxy();
        serverproxy.SendMessage(serverURL, data, Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout,
            delegate (HTTPResponse response, string cmd, int retry) {
                JSONObject jsonObject = new JSONObject(response.DataAsText, -2, false, false);
                if(!(jsonObject == null) && !(jsonObject.list == null) && jsonObject.list.Count == 2) {
                    // Success
                    if(!jsonObject.list[0].keys.Contains("success") || !jsonObject.list[1].keys.Contains("success")) {
                        FacebookManager.Instance.SendAppEventIAPFail("GameServer error");
                        OnFail?.Invoke();
                        return;
                    }
                    bool _buySuccess = jsonObject.list[0]["success"].b;
                    bool _infoSuccess = jsonObject.list[1]["success"].b;
                    if(_infoSuccess) {
                        SetUserInfo(jsonObject.list[1]["result"]);
                    }
                    if(!_buySuccess || !_infoSuccess) {
                        GameUtils.tempStringBuilder.Length = 0;
                        GameUtils.tempStringBuilder.Append("GameServer fail");
                        if(!_buySuccess)
                            GameUtils.tempStringBuilder.Append(" -BuyCoin");
                        if(!_infoSuccess)
                            GameUtils.tempStringBuilder.Append(" -UserInfo");
                        FacebookManager.Instance.SendAppEventIAPFail(GameUtils.tempStringBuilder.ToString());
                        OnFail?.Invoke();
                        return;
                    }
                    if(_purchaseEvt != null) {
                        var eventParams = new Dictionary<string, string> {
                            { "af_currency", _purchaseEvt.purchasedProduct.metadata.isoCurrencyCode },
                            { "af_revenue", _purchaseEvt.purchasedProduct.metadata.localizedPrice.ToString() },
                            { "af_quantity", "1" },
                            { "af_content_id", _purchaseEvt.purchasedProduct.definition.id },
                            {"CA_UID", Singleton<NetworkManager>.Instance.userInfo.ca_uid }
                        };
                        AppEventManager.Instance.LogAdTrackerEvent("af_purchase", eventParams);
                        AppEventManager.Instance.LogPurchaseToBraze(_purchaseEvt.purchasedProduct.definition.id,
                            _purchaseEvt.purchasedProduct.metadata.isoCurrencyCode, _purchaseEvt.purchasedProduct.metadata.localizedPrice);

                        if(GameGlobalData.coinPurchaseInfo != null) {
                            if(Singleton<NetworkManager>.Instance.userInfo.pay_count == 1) {
                                GameGlobalData.productType = GameGlobalData.eProductType.COIN_PACK_SALE;
                                FacebookManager.Instance.SendAppEventPlayerFirstPurchase(GameGlobalData.coinPurchaseInfo.purchaseCoin, _purchaseEvt.purchasedProduct.metadata.localizedPrice.ToString(), cid, false, false);
                                var firstParams = new Dictionary<string, string> {
                                    { "af_currency", _purchaseEvt.purchasedProduct.metadata.isoCurrencyCode },
                                    { "af_price", _purchaseEvt.purchasedProduct.metadata.localizedPrice.ToString() },
                                    { "af_quantity", "1" },
                                    { "af_content_id", _purchaseEvt.purchasedProduct.definition.id },
                                    { "CA_UID", Singleton<NetworkManager>.Instance.userInfo.ca_uid }
                                };
                                AppEventManager.Instance.LogAdTrackerEvent("af_first_time_purchase", firstParams);
                            }
                            FacebookManager.Instance.SendAppEventCoinEarned(GameGlobalData.coinPurchaseInfo.purchaseCoin, "Purchased with Real Money", false, true);
                        }
                    }
                    OnSuccess?.Invoke();
                }
                else {
                    FacebookManager.Instance.SendAppEventIAPFail("JsonParsing error");
                    OnFail?.Invoke();
                }
            },
            delegate (int errorCode) {
                FacebookManager.Instance.SendAppEventIAPFail("HTTP Error " + errorCode.ToString());
                OnFail?.Invoke();
            },
            "8888_COIN_BUY"
            );
    }
    private string CreateReqBuyCoinSale(PurchaseEventArgs _purchaseEvt, string coinId, int cid) {
        JSONObject json1 = new JSONObject();
        json1.AddField("cmd", "buy_coin_sale");
        json1.AddField("id", 0);
        JSONObject jParams1 = new JSONObject();

        if(LocalDataManager.Instance.GetCAUID() != "none" && LocalDataManager.Instance.GetCAUID() != "off") {
            AddDeviceAndVersionAndCAUID(ref jParams1);
        }
        jParams1.AddField("purchase_type", "coin_sale");
        jParams1.AddField("cid", cid);
        jParams1.AddField("device", Version_TP.Instance.Device_Text);
        var jarr = (Dictionary<string, object>) JsonReader.Deserialize(_purchaseEvt.purchasedProduct.receipt);
        if(Version_TP.Instance.isAmazon) {
#if UNITY_ANDROID
            string receipt = (string) jarr["Payload"];
            jParams1.AddField("receipt", receipt);
#endif
        } else {
#if UNITY_ANDROID
            var jarr2 = (Dictionary<string, object>) JsonReader.Deserialize(((string) jarr["Payload"]));
            string signed_data = ((string) jarr2["json"]);
            string signature = ((string) jarr2["signature"]);
            jParams1.AddField("signature", signature);
            jParams1.AddField("signed_data", signed_data);
#endif
        }
        json1.AddField("params", jParams1);

        JSONObject json2 = new JSONObject();
        json2.AddField("cmd", "user_info");
        json2.AddField("id", 1);
        JSONObject jParams2 = new JSONObject();
        if(LocalDataManager.Instance.GetCAUID() != "none" && LocalDataManager.Instance.GetCAUID() != "off") {
            AddDeviceAndVersionAndCAUID(ref jParams2);
        }
        json2.AddField("params", jParams2);

        JSONObject json = new JSONObject();
        json.Add(json1);
        json.Add(json2);
        return json.ToString();
    }
    #endregion
    #region buypackage
    public void SendBuyPacakge(PurchaseEventArgs _purchaseEvt, string packageId, int pid, Action OnSuccess, Action OnFail) {
        string buydata = CreateReqBuyPackage(_purchaseEvt, packageId, pid);
        ServerProxy serverproxy = new ServerProxy();
        serverproxy.SendMessage(serverURL, buydata, Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout,
            delegate (HTTPResponse response, string cmd, int retry) {
                JSONObject jsonObject = new JSONObject(response.DataAsText, -2, false, false);
                Debug.Log("dd : " + response.DataAsText);
                if(!(jsonObject == null) && !(jsonObject.list == null) && jsonObject.list.Count == 3) {
                    // Success
                    if(!jsonObject.list[0].keys.Contains("success") || !jsonObject.list[1].keys.Contains("success") || !jsonObject.list[2].keys.Contains("success")) {
                        FacebookManager.Instance.SendAppEventIAPFail("GameServer error");
                        OnFail?.Invoke();
                        return;
                    }
                    bool _buySuccess = jsonObject.list[0]["success"].b;
                    bool _infoSuccess = jsonObject.list[1]["success"].b;
                    bool _itemSuccess = jsonObject.list[2]["success"].b;
                    if(_infoSuccess) {
                        SetUserInfo(jsonObject.list[1]["result"]);
                    }
                    if(_itemSuccess) {
                        JSONObject jItem = jsonObject.list[2]["result"];
                        if(userInfo.myItemList == null)
                            userInfo.myItemList = new List<MyItem_Json>();
                        userInfo.myItemList.Clear();
                        for(int i = 0; i < jItem.list.Count; i++) {
                            userInfo.myItemList.Add(ParseMyItem(jItem.list[i]));
                        }
                        CheckInGameItem(userInfo.myItemList);
                    }
                    if(!_buySuccess || !_infoSuccess || !_itemSuccess) {
                        GameUtils.tempStringBuilder.Length = 0;
                        GameUtils.tempStringBuilder.Append("GameServer fail");
                        if(!_buySuccess)
                            GameUtils.tempStringBuilder.Append(" -BuyPackage");
                        if(!_infoSuccess)
                            GameUtils.tempStringBuilder.Append(" -UserInfo");
                        if(!_itemSuccess)
                            GameUtils.tempStringBuilder.Append(" -UserItem");
                        FacebookManager.Instance.SendAppEventIAPFail(GameUtils.tempStringBuilder.ToString());
                        OnFail?.Invoke();
                        return;
                    }
                    if(_purchaseEvt != null) {
                        var eventParams = new Dictionary<string, string> {
                            { "af_currency", _purchaseEvt.purchasedProduct.metadata.isoCurrencyCode },
                            { "af_revenue", _purchaseEvt.purchasedProduct.metadata.localizedPrice.ToString() },
                            { "af_quantity", "1" },
                            { "af_content_id", _purchaseEvt.purchasedProduct.definition.id },
                            {"CA_UID", Singleton<NetworkManager>.Instance.userInfo.ca_uid }
                        };
                        AppEventManager.Instance.LogAdTrackerEvent("af_purchase", eventParams);
                        AppEventManager.Instance.LogPurchaseToBraze(_purchaseEvt.purchasedProduct.definition.id,
                            _purchaseEvt.purchasedProduct.metadata.isoCurrencyCode, _purchaseEvt.purchasedProduct.metadata.localizedPrice);
                        if(userInfo.pay_count == 1) {
                            FacebookManager.Instance.SendAppEventPlayerFirstPurchase(userInfo.coin - prevCoin, _purchaseEvt.purchasedProduct.metadata.localizedPrice.ToString(), locationID, false, true);
                            var firstParams = new Dictionary<string, string> {
                                    { "af_currency", _purchaseEvt.purchasedProduct.metadata.isoCurrencyCode },
                                    { "af_price", _purchaseEvt.purchasedProduct.metadata.localizedPrice.ToString() },
                                    { "af_quantity", "1" },
                                    { "af_content_id", _purchaseEvt.purchasedProduct.definition.id },
                                    { "CA_UID", Singleton<NetworkManager>.Instance.userInfo.ca_uid }
                                };
                            AppEventManager.Instance.LogAdTrackerEvent("af_first_time_purchase", firstParams);
                        }
                        FacebookManager.Instance.SendAppEventCoinEarned(userInfo.coin - prevCoin, "Purchased with Real Money", false, true);
                    }
                    OnSuccess?.Invoke();
                }
                else {
                    FacebookManager.Instance.SendAppEventIAPFail("JsonParsing error");
                    OnFail?.Invoke();
                }
            },
            delegate (int errorCode) {
                FacebookManager.Instance.SendAppEventIAPFail("HTTP Error " + errorCode.ToString());
                OnFail?.Invoke();
            },
            "8888_START_PACK"
            );
    }
    public void SendBuyFreePacakge(int pid, Action OnSuccess, Action OnFail) {
        JSONObject json1 = new JSONObject();
        json1.AddField("cmd", "buy_labor_package");
        json1.AddField("id", 0);
        JSONObject jParams1 = new JSONObject();
        if(LocalDataManager.Instance.GetCAUID() != "none" && LocalDataManager.Instance.GetCAUID() != "off") {
            AddDeviceAndVersionAndCAUID(ref jParams1);
        }
        jParams1.AddField("purchase_type", "package");
        jParams1.AddField("pid", pid);
        jParams1.AddField("device", Version_TP.Instance.Device_Text);
        json1.AddField("params", jParams1);

        JSONObject json2 = new JSONObject();
        json2.AddField("cmd", "user_info");
        json2.AddField("id", 1);
        JSONObject jParams2 = new JSONObject();
        if(LocalDataManager.Instance.GetCAUID() != "none" && LocalDataManager.Instance.GetCAUID() != "off") {
            AddDeviceAndVersionAndCAUID(ref jParams2);
        }
        json2.AddField("params", jParams2);
        JSONObject json3 = new JSONObject();
        json3.AddField("cmd", "user_item");
        json3.AddField("id", 2);
        JSONObject jParams3 = new JSONObject();
        if(LocalDataManager.Instance.GetCAUID() != "none" && LocalDataManager.Instance.GetCAUID() != "off") {
            AddDeviceAndVersionAndCAUID(ref jParams3);
        }
        json3.AddField("params", jParams3);

        JSONObject json = new JSONObject();
        json.Add(json1);
        json.Add(json2);
        json.Add(json3);
        ServerProxy serverproxy = new ServerProxy();
        serverproxy.SendMessage(serverURL, json.ToString(), Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout,
            delegate (HTTPResponse response, string cmd, int retry) {
                JSONObject jsonObject = new JSONObject(response.DataAsText, -2, false, false);
                if(!(jsonObject == null) && !(jsonObject.list == null) && jsonObject.list.Count == 3) {
                    // Success
                    if(!jsonObject.list[0].keys.Contains("success") || !jsonObject.list[1].keys.Contains("success") || !jsonObject.list[2].keys.Contains("success")) {
                        FacebookManager.Instance.SendAppEventIAPFail("GameServer error");
                        OnFail?.Invoke();
                        return;
                    }
                    bool _buySuccess = jsonObject.list[0]["success"].b;
                    bool _infoSuccess = jsonObject.list[1]["success"].b;
                    bool _itemSuccess = jsonObject.list[2]["success"].b;
                    if(_infoSuccess) {
                        SetUserInfo(jsonObject.list[1]["result"]);
                    }
                    if(_itemSuccess) {
                        JSONObject jItem = jsonObject.list[2]["result"];
                        if(userInfo.myItemList == null)
                            userInfo.myItemList = new List<MyItem_Json>();
                        userInfo.myItemList.Clear();
                        for(int i = 0; i < jItem.list.Count; i++) {
                            userInfo.myItemList.Add(ParseMyItem(jItem.list[i]));
                        }
                        CheckInGameItem(userInfo.myItemList);
                    }
                    if(!_buySuccess || !_infoSuccess || !_itemSuccess) {
                        GameUtils.tempStringBuilder.Length = 0;
                        GameUtils.tempStringBuilder.Append("GameServer fail");
                        if(!_buySuccess)
                            GameUtils.tempStringBuilder.Append(" -BuyPackage");
                        if(!_infoSuccess)
                            GameUtils.tempStringBuilder.Append(" -UserInfo");
                        if(!_itemSuccess)
                            GameUtils.tempStringBuilder.Append(" -UserItem");
                        FacebookManager.Instance.SendAppEventIAPFail(GameUtils.tempStringBuilder.ToString());
                        OnFail?.Invoke();
                        return;
                    }
                    if(Singleton<NetworkManager>.Instance.userInfo.pay_count == 1) {
                        FacebookManager.Instance.SendAppEventPlayerFirstPurchase(userInfo.coin - prevCoin, "0", locationID, false, false);
                    }
                    OnSuccess?.Invoke();
                }
                else {
                    FacebookManager.Instance.SendAppEventIAPFail("JsonParsing error");
                    OnFail?.Invoke();
                }
            },
            delegate (int errorCode) {
                FacebookManager.Instance.SendAppEventIAPFail("HTTP Error " + errorCode.ToString());
                OnFail?.Invoke();
            },
            "8888_START_PACK"
            );
    }
    private string CreateReqBuyPackage(PurchaseEventArgs e, string packageId, int pid) {
        JSONObject json1 = new JSONObject();
        json1.AddField("cmd", "buy_package");
        json1.AddField("id", 0);
        JSONObject jParams1 = new JSONObject();

        if(LocalDataManager.Instance.GetCAUID() != "none" && LocalDataManager.Instance.GetCAUID() != "off") {
            AddDeviceAndVersionAndCAUID(ref jParams1);
        }
        jParams1.AddField("purchase_type", "package");
        jParams1.AddField("pid", pid);
        jParams1.AddField("device", Version_TP.Instance.Device_Text);
        var jarr = (Dictionary<string, object>) JsonReader.Deserialize(e.purchasedProduct.receipt);
        if(Version_TP.Instance.isAmazon) {
#if UNITY_ANDROID
            string receipt = (string) jarr["Payload"];
            jParams1.AddField("receipt", receipt);
#endif
        } else {
#if UNITY_ANDROID
            var jarr2 = (Dictionary<string, object>) JsonReader.Deserialize(((string) jarr["Payload"]));
            string signed_data = ((string) jarr2["json"]);
            string signature = ((string) jarr2["signature"]);
            jParams1.AddField("signature", signature);
            jParams1.AddField("signed_data", signed_data);
#endif
        }
        prevCoin = Singleton<NetworkManager>.Instance.userInfo.coin;
        json1.AddField("params", jParams1);

        JSONObject json2 = new JSONObject();
        json2.AddField("cmd", "user_info");
        json2.AddField("id", 1);
        JSONObject jParams2 = new JSONObject();
        if(LocalDataManager.Instance.GetCAUID() != "none" && LocalDataManager.Instance.GetCAUID() != "off") {
            AddDeviceAndVersionAndCAUID(ref jParams2);
        }
        json2.AddField("params", jParams2);
        JSONObject json3 = new JSONObject();
        json3.AddField("cmd", "user_item");
        json3.AddField("id", 2);
        JSONObject jParams3 = new JSONObject();
        if(LocalDataManager.Instance.GetCAUID() != "none" && LocalDataManager.Instance.GetCAUID() != "off") {
            AddDeviceAndVersionAndCAUID(ref jParams3);
        }
        json3.AddField("params", jParams3);

        JSONObject json = new JSONObject();
        json.Add(json1);
        json.Add(json2);
        json.Add(json3);
        return json.ToString();
    }
    #endregion
    #region Optivmove
    public void SendOptivmovePopupShow() {
        JSONObject data = new JSONObject();
        data.SetCMD("set_ev_optimove_view", 0);
        JSONObject jParam = new JSONObject();
        jParam.SetCAUID();
        data.AddField("params", jParam);
        proxy.SendMessage(serverURL, data.ToString(), retry, connectionTimeout, timeout, (response, cmd, retry) => {
            Debug.Log(response.DataAsText);
        });
    }
    public void SendOptivmoveBonusEarn(int pid, Action OnComplete) {
        JSONObject data = new JSONObject();
        data.SetCMD("set_ev_optimove_bonus", 0);
        JSONObject jParam = new JSONObject();
        jParam.SetCAUID();
        jParam.AddField("pid", pid);
        data.AddField("params", jParam);
        proxy.SendMessage(serverURL, data.ToString(), retry, connectionTimeout, timeout, (response, cmd, retry) => {
            Debug.Log(response.DataAsText);
            OnComplete?.Invoke();
        });
    }
    #endregion
}
