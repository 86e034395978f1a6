/*
 * DataManager holds the exposure settings and the first package, and counts down pack_remain_time
 * with a LifeManager timer that reports each change. Manager wraps it. Its Initialize ignores null
 * or empty input, may register a popup before the coin shop, and only then marks itself
 * initialized. Play counting and popup readiness need initialization, remaining time above zero
 * and a non-zero show_playcount. ShowPopup queues the popup, and SendPopupShowed marks it shown
 * locally and notifies the server.
 */
using System.Collections.Generic;
using UnityEngine;


namespace OptimoveTargeting
{
    public class DataManager
    {
        public OptimoveExposeInfo ExposeInfo { get { return exposeInfo; } }
        public PackageList_Json PackageInfo { get { return packageInfo; } }

        OptimoveExposeInfo exposeInfo = new OptimoveExposeInfo();
        PackageList_Json packageInfo = new PackageList_Json();

        Coroutine coroutineTimer;

        public System.Action<int> OnReaminTimeChange;

        /// <summary>
        /// Only the first package is used, so the list must hold one, which Manager.Initialize
        /// checks. A running timer is killed before a new one starts, so repeated calls keep a
        /// single timer.
        /// </summary>
        public void Initialize(OptimoveExposeInfo info, List<PackageList_Json> listPacakge)
        {
            exposeInfo = info;
            packageInfo = listPacakge[0];

            exposeInfo.Log();
            Debug.LogFormat("[OptiMove] Package pid:{0} type:{1} name:{2} price:{3} ID_1:{4}  ID_1_Cnt:{5}", packageInfo.pid, packageInfo.package_type, packageInfo.name, packageInfo.price, packageInfo.bundle_1_id, packageInfo.bundle_1_cnt);

            if (coroutineTimer != null)
            {
                Singleton<LifeManager>.Instance.KillTimer(coroutineTimer);
            }

            coroutineTimer = Singleton<LifeManager>.Instance.CreateTimer(OnTick);
        }

        /// <summary>
        /// sec is subtracted directly, so a tick of 5 from 3 leaves -2. Listeners get every value
        /// before the stop check, including the final non-positive one.
        /// </summary>
        private void OnTick(int sec)
        {
            exposeInfo.pack_remain_time -= sec;


            if (OnReaminTimeChange != null)
            {
                OnReaminTimeChange(exposeInfo.pack_remain_time);
            }

            if (exposeInfo.pack_remain_time <= 0)
            {
                if (coroutineTimer != null)
                {
                    Singleton<LifeManager>.Instance.KillTimer(coroutineTimer);
                }
            }
        }

        /// <summary>
        /// is_view of 1 means shown; any other value counts as not shown.
        /// </summary>
        public bool IsPopupShowed { get { return exposeInfo.is_view == 1; } }

        public void SetPopupShowed()
        {
            exposeInfo.is_view = 1;
        }
    }


    public class Manager
    {
        public bool IsInitialized { get { return isInitialize; } }
        public DataManager DataMgr { get { return optimoveData; } }

        public bool IsPopupShowedOnSessionStart { get { return popupShowOnSessionStart; } }

        bool isInitialize = false;
        DataManager optimoveData = new DataManager();

        bool popupShowOnSessionStart = false;

        int playCount = 0;



        public void SetPopupShowedOnSessionStart()
        {
            popupShowOnSessionStart = true;
        }

        /// <summary>
        /// On bad input isInitialize stays false, which makes IncreasePlayCount a no-op and
        /// IsPlayCountReachToShowPopup return false.
        /// </summary>
        public void Initialize(OptimoveExposeInfo _exposeInfo, List<PackageList_Json> _listPackage)
        {
            if (_exposeInfo == null)
                return;

            if (_listPackage == null || _listPackage.Count == 0)
                return;

            DataMgr.Initialize(_exposeInfo, _listPackage);

            if (IsBeforeCoinShop == true)
            {
                GameGlobalData.showBeforeCoinshop.AddPopup((int)BEFORE_COINSHOP_TYPE.POP_OPTIMOVE, USE_POPUP_TYPE.ALL);
            }

            isInitialize = true;
        }

        /// <summary>
        /// Counts only while the pack has time left and play-count showing is on. With
        /// show_playcount 3, the third counted play makes IsPlayCountReachToShowPopup true until
        /// ResetPlayCount.
        /// </summary>
        public void IncreasePlayCount()
        {
            if (isInitialize == false)
                return;

            if (DataMgr.ExposeInfo.pack_remain_time <= 0)
                return;

            if (IsShowWhenPlayCount == false)
                return;

            playCount += 1;
        }

        public bool IsPlayCountReachToShowPopup()
        {
            if (isInitialize == false)
                return false;

            if (DataMgr.ExposeInfo.pack_remain_time <= 0)
                return false;


            if (IsShowWhenPlayCount == false)
                return false;

            if (playCount < DataMgr.ExposeInfo.show_playcount)
                return false;

            return true;
        }

        public void ResetPlayCount()
        {
            playCount = 0;
        }

        public bool IsPopupShowed()
        {
            return DataMgr.IsPopupShowed;
        }
        public bool IsShowOnce { get { return DataMgr.ExposeInfo.is_once == 1; } }
        public bool IsBeforeCoinShop { get { return DataMgr.ExposeInfo.is_before_coinshop == 1; } }

        /// <summary>
        /// show_playcount 0 turns the play-count trigger off.
        /// </summary>
        public bool IsShowWhenPlayCount { get { return DataMgr.ExposeInfo.show_playcount != 0; } }

        public bool IsBonus { get { return DataMgr.PackageInfo.package_type == 4; } }


        /// <summary>
        /// Does not check isInitialize; it returns early when the popup was already shown or the
        /// pack has expired. Outside the lobby, and in the lobby after the start-up check, the
        /// popup takes the same POPUP_DEFINE path.
        /// </summary>
        public void ShowPopup()
        {
            if (DataMgr.IsPopupShowed)
                return;

            if (DataMgr.ExposeInfo.pack_remain_time <= 0)
                return;

            if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)             // 로비에서 팝업 표시
            {
                if (GameGlobalData.isCheckedGameStartUpPopup == false)                  // 게임 시작후 1번은 로비에 팝업이 표시되어야 한다.
                {
                    Singleton<Lobby>.Instance.FirstShowPopupList.Add((int)GameGlobalData.POPUP_TYPE.POPUP_OPTIMOVE);
                } else
                {
                    POPUP_DEFINE.Add((int)GameGlobalData.POPUP_TYPE.POPUP_OPTIMOVE);                
                }
            } else
            {
                POPUP_DEFINE.Add((int)GameGlobalData.POPUP_TYPE.POPUP_OPTIMOVE);
            }
        }

        /// <summary>
        /// The local flag is set before, and apart from, the network call.
        /// </summary>
        public void SendPopupShowed()
        {
            DataMgr.SetPopupShowed();
            Singleton<NetworkManager>.Instance.SendOptivmovePopupShow();
        }

        /// <summary>
        /// Only forwards pid and the callback; no local state changes here.
        /// </summary>
        public void SendBonusClaimed(int pid, System.Action OnComplete)
        {
            Singleton<NetworkManager>.Instance.SendOptivmoveBonusEarn(pid, OnComplete);
        }
    }

}
