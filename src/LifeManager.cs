/*
 * Tracks a heart count that refills with wall-clock time, an unlimited-life period, several timed
 * buffs (medal, turtle, rocket, UFO, one-move) and an ad-coin cooldown, each stored in PlayerPrefs
 * as a start timestamp plus a duration in seconds. Awake calls StartLifeManager, which restores
 * the saved state and then subscribes one UniRx EveryFixedUpdate callback that runs every refresh
 * and countdown method on each fixed step. The refresh methods compare the current UTC timestamp
 * with the stored start, clear the buff flag or add hearts once a full period has passed, save,
 * and return the remaining time as text. Countdowns held on NetworkManager and the AWS challenge's
 * remain_time are lowered by whole seconds gathered from frame or realtime deltas. Coroutine
 * timers that report elapsed whole seconds can also be created and stopped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class LifeManager : Singleton<LifeManager>
{

    /// <summary>
    /// Locale key whose string RefreshLifeTime returns when hearts are at the cap and no
    /// unlimited-life period is running.
    /// </summary>
    [HeaderAttribute("STRING_ID")]
    [SerializeField]
    private string strID_Full;
    
    #region life
    /// <summary>
    /// Heart cap used by IsLifeFull, DecreaseLife, RemoveOneLife and AddLifeMax; the clamp in
    /// RefreshLifeTime and the check in AddLife1 are written with the literal 5, so they match this
    /// only while it stays 5.
    /// </summary>
    private int maxLifeCount = 5;
    /// <summary>
    /// Seconds needed to regain one heart, 1200 = 20 minutes.
    /// </summary>
    private int feedHeartTimeSec = 1200;
    public int life = 5;
    /// <summary>
    /// Second-based timestamp that is the start of the current heart-refill period and also the
    /// start of the unlimited-life period; stored under "HeartTick".
    /// </summary>
    public int lastLifeTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
    /// <summary>
    /// Shared by every refresh method, each writing it only while its own state is active; after
    /// one fixed step it holds the value of the last active one in the order life, medal, turtle,
    /// rocket, UFO, one-move.
    /// </summary>
    public int restTime;
    public bool isMax;
    private TimeSpan lifeRemainTimeSpan = new TimeSpan();

    /// <summary>
    /// 1 while an unlimited-life period runs; every check compares it with 1. Stored under
    /// "FreeLifeAble".
    /// </summary>
    public int isFreeLife;
    /// <summary>
    /// Length in seconds of the unlimited-life period, counted from lastLifeTick.
    /// </summary>
    public int freeFeedTime;
    /// <summary>
    /// Holds the fixed-update subscription made in StartLifeManager; disposing it stops every
    /// per-step refresh and countdown.
    /// </summary>
    public IDisposable LifeTimerDisposable;
    #endregion life

    #region Medal
    /// <summary>
    /// Start of the medal buff; isMedalBuff is 1 while it lasts, and medalBuffTime (declared near
    /// the end of the class) is its length.
    /// </summary>
    public int lastMedalTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
    public int isMedalBuff;
    private TimeSpan medalbuffTimeSpan = new TimeSpan();
    #endregion Medal

    #region Turtle
    public int lastTurtleTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
    /// <summary>
    /// Turtle buff flag (1 = active) and its length in seconds, counted from lastTurtleTick.
    /// </summary>
    public int isTurtleBuff;
    public int TurtleBuffTime;
    private TimeSpan turtlebuffTimeSpan = new TimeSpan();
    #endregion Turtle
    

    #region Rocket
    /// <summary>
    /// Rocket buff start, flag and length, handled the same way as the turtle buff.
    /// </summary>
    public int lastRocketTick= GameUtils.ConvertToTimestamp(DateTime.UtcNow);
    public int isRocketBuff;
    public int RocketBuffTime;
    private TimeSpan rocketbuffTimeSpan = new TimeSpan();
    #endregion Rocket


    #region UFO
    /// <summary>
    /// UFO buff start, flag and length, handled the same way as the turtle buff.
    /// </summary>
    public int lastUFOTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
    public int isUFOBuff;
    public int UFOBuffTime;
    private TimeSpan UFObuffTimeSpan = new TimeSpan();
    #endregion UFO

    #region One Move
    /// <summary>
    /// One-move buff start, flag and length; its expiry also resets the worn costume item.
    /// </summary>
    public int lastOneMoveTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
    public int isOneMoveBuff;
    public int OneMoveBuffTime;
    private TimeSpan OneMovebuffTimeSpan = new TimeSpan();
    #endregion One Move

    #region Ad Coin
    // Ad Coin
    public int adCoinFeedTime = 14400;  // 4*60*60
    /// <summary>
    /// Start of the ad-coin cooldown, mirrored in PlayerPrefs through SetAdCoinTime and
    /// GetAdCoinTime.
    /// </summary>
    public int AdCoinLifeTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
    /// <summary>
    /// Last remaining cooldown in seconds, written only by AdCoinTimeRefresh for the shop label.
    /// </summary>
    private int CoinTime;

    private TimeSpan CoinRemainTimeSpan = new TimeSpan();
    #endregion Ad Coin

    /// <summary>
    /// Starts as a no-op so TickingEvt can invoke it without a null check; listeners get the count
    /// of whole seconds since the last call, normally 1. Assigning with = drops earlier listeners,
    /// += keeps them.
    /// </summary>
    public Action<int> OnTicking = (int sec) => { return; };

    
    #region timer

    #region Common timer
    
    /// <summary>
    /// Realtime bookkeeping for AwsChallenge; initAWSChallenge must be true, and
    /// GameGlobalData.awsChallengeInfo non-null, before it counts down.
    /// </summary>
    float aws_prevTimeSinceStartUp;
    float aws_nowTimeSinceStartUp;
    public bool initAWSChallenge;
    float aws_elapsedSec;

    /// <summary>
    /// Separate realtime bookkeeping for TickingEvt, so the two counters never share a fraction.
    /// </summary>
    float prevTimeSinceStartUp;
    float nowTimeSinceStartUp;
    float elapsedSec;
    #endregion Common timer
    
    #endregion timer

    /// <summary>
    /// While the cooldown runs, checks whether a whole adCoinFeedTime has passed; if so, ends the
    /// wait and shows the ad button in the lobby shop, otherwise refreshes the shop's countdown
    /// text.
    /// </summary>
    void AdCoinTimeRefresh()
    {
        if(isPure)
        {
            return;
        }
        if(isCoinADWaiting)
        {
            int nowTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
            // Integer division is above 0 only after a full period: with the tick at T and now at
            // T+14399 it gives 0, at T+14400 it gives 1.
            int Cnt = (nowTick - AdCoinLifeTick) / adCoinFeedTime;
            if (Cnt > 0)
            {
                // The tick is moved to now, so from here on the stored value marks when the reward
                // became available, not when the cooldown began.
                AdCoinLifeTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
                isCoinADWaiting = false;

                if(GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
                {
                    // The shop buttons are only switched while the free-coin ad panel is showing.
                    if (PopupSingleton<CoinShopPopup>.Instance.FreeCoinAdObj.activeSelf)
                    {
                        PopupSingleton<CoinShopPopup>.Instance.GetAdBtnObj.SetActive(true);
                        PopupSingleton<CoinShopPopup>.Instance.NoAdBtnObj.SetActive(false);
                    }
                        
                }
                else if(GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
                {
                }

                SetAdCoinTime(AdCoinLifeTick);
            }
            else
            {
                // Remaining seconds, never below 0 because GetFreeCoinRemainTimeSec clamps.
                CoinTime = GetFreeCoinRemainTimeSec();
                SetAdCoinTime(AdCoinLifeTick);
                if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
                {
                    if (PopupSingleton<CoinShopPopup>.Instance.FreeCoinAdObj.activeSelf)
                    {
                        PopupSingleton<CoinShopPopup>.Instance.FreeCoinTime.text = MakeTimeString(CoinTime);
                    }
                }
                else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
                {
                }
            }
        }
    }

    #region tBoxRemainTime
    /// <summary>
    /// Counts down NetworkManager.tBoxRemainTime: unscaled time gathers in tBoxTime, and once it
    /// passes one second the whole seconds are subtracted.
    /// </summary>
    void tBoxTimeLoop()
    {
        if(isPure)
        {
            return;
        }
        if(Singleton<NetworkManager>.Instance.tBoxRemainTime > 0)
        {
            tBoxTime += Time.unscaledDeltaTime;
            if(tBoxTime > 1)
            {
                // The cast truncates, and resetting tBoxTime to 0 below drops the fraction: 1.02
                // seconds subtracts 1 and discards 0.02.
                Singleton<NetworkManager>.Instance.tBoxRemainTime -= (int)tBoxTime;
                

                if(Singleton<NetworkManager>.Instance.tBoxRemainTime <= 0)
                {
                    
                }
                
                tBoxTime = 0;
            }
        }
    }
    #endregion

    #region FreeGachaTime
    /// <summary>
    /// Same countdown as tBoxTimeLoop, applied to NetworkManager.freeGachaRemaintime with its own
    /// accumulator.
    /// </summary>
    void FreeGachaTimeLoop()
    {
        if(isPure)
        {
            return;
        }
        
        if(Singleton<NetworkManager>.Instance.freeGachaRemaintime > 0)
        {
            freeGachaTime += Time.unscaledDeltaTime;
            if(freeGachaTime > 1)
            {
                Singleton<NetworkManager>.Instance.freeGachaRemaintime -= (int)freeGachaTime;
                

                if(Singleton<NetworkManager>.Instance.freeGachaRemaintime <= 0)
                {
                    
                }
                
                freeGachaTime = 0;
            }
        }
    }
    #endregion FreeGachaTime
    /// <summary>
    /// Per-countdown accumulators of unscaled seconds, each reset to 0 after whole seconds are
    /// taken; questTime is declared further down.
    /// </summary>
    private float tBoxTime;
    private float freeGachaTime;
    private float saleTime;
    /// <summary>
    /// Counts down coinSaleInfo.remain_time the same way as tBoxTimeLoop, and hides the sale object
    /// of the current scene when it reaches 0 or below.
    /// </summary>
    private void SaleTime()
    {
        if(isPure)
        {
            return;
        }
     
        // Null check first, because coinSaleInfo may not be filled yet.
        if (Singleton<NetworkManager>.Instance.coinSaleInfo != null && Singleton<NetworkManager>.Instance.coinSaleInfo.remain_time > 0)
        {
            saleTime += Time.unscaledDeltaTime;
            if (saleTime > 1)
            {
                Singleton<NetworkManager>.Instance.coinSaleInfo.remain_time -= (int)saleTime;
                if (Singleton<NetworkManager>.Instance.coinSaleInfo.remain_time <= 0)
                {
                    if(GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
                    {
                        Singleton<Lobby>.Instance.SaleTimeObj.SetActive(false);
                    } 
                    else if(GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
                    {
                        Singleton<GamePlay>.Instance.SaleTimeObj.SetActive(false);
                    }
                }
                    
                saleTime = 0;
            }
        }
    }

    private void Awake()
    {
        // Seeds the AWS clock so its first measured step starts from now rather than from 0.
        aws_prevTimeSinceStartUp = Time.realtimeSinceStartup;
        StartLifeManager();
    }
    private float questTime;
    #region Lifecycle
    /// <summary>
    /// When true, the refresh and countdown methods return at once and change nothing; AwsChallenge
    /// and TickingEvt ignore it.
    /// </summary>
    public bool isPure;
    /// <summary>
    /// Restores the ad-coin state, loads each stored life and buff state, then starts the per-step
    /// loop; the loads come first so the first step already works on saved values.
    /// </summary>
    public void StartLifeManager()
    {
        isCoinADWaiting = true;
        AdCoinLifeTick = GetAdCoinTime();
        // PlayerPrefs returns the default 0 when nothing is stored, so 0 means no cooldown on
        // record: not waiting, and the clock starts now.
        if (AdCoinLifeTick == 0)
        {
            isCoinADWaiting = false;
            AdCoinLifeTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
        }

        LoadLifeData();
        LoadMedalData();
        LoadTurtleData();
        LoadRocketData();
        LoadUFOData();
        LoadOneMoveData();
        // The refresh methods' returned strings are discarded here; the calls are made for their
        // state changes and saves.
        LifeTimerDisposable = Observable.EveryFixedUpdate().Subscribe(_ =>
        {
            AwsChallenge();
            RefreshLifeTime();
            TickingEvt();
            QuestLeftTime();
            SaleTime();
            tBoxTimeLoop();
            RefreshMedalTime();
            RefreshTurtleTime();
            RefreshRocketTime();
            RefreshUFOTime();
            RefreshOneMoveTime();
            FreeGachaTimeLoop();
        });
    }
    #endregion Lifecycle

    

    #region quest

    /// <summary>
    /// Counts down questBasicInfo.newQuestRemainTime like tBoxTimeLoop; on reaching 0 it restarts a
    /// day-long countdown, asks the server for a new quest and, in the lobby, shows the quest
    /// animation according to IsQuestActive.
    /// </summary>
    private void QuestLeftTime()
    {
        if(isPure)
        {
            return;
        }
        

        if (Singleton<NetworkManager>.Instance.questBasicInfo != null && Singleton<NetworkManager>.Instance.questBasicInfo.newQuestRemainTime > 0)
        {
            questTime += Time.unscaledDeltaTime;
            if (questTime > 1)
            {
                Singleton<NetworkManager>.Instance.questBasicInfo.newQuestRemainTime -= (int)questTime;
                if (Singleton<NetworkManager>.Instance.questBasicInfo.newQuestRemainTime <= 0)
                {
                    // 86400 seconds is 24 hours; setting it before the request keeps the check
                    // above counting on the next steps.
                    Singleton<NetworkManager>.Instance.questBasicInfo.newQuestRemainTime = 86400;
                    Singleton<NetworkManager>.Instance.AskNewQuestForServer();

                    if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
                    {
                        Singleton<Lobby>.Instance.Complete3QuestsAnimationObj.SetActive(Singleton<Lobby>.Instance.IsQuestActive());
                    }
                }

                questTime = 0;
            }
        }
    }
    #endregion quest

    #region Medal
    /// <summary>
    /// While the medal buff is active, ends it once medalBuffTime seconds have passed since
    /// lastMedalTick, saves, and returns the remaining time. With a length of 3600 and a start at
    /// T: at T+3599 the remainder is 1 and it returns "00:01"; at T+3600 the flag clears and the
    /// tick moves to now, so that step computes a remainder of 3600 and returns "1:00:00".
    /// </summary>
    public string RefreshMedalTime()
    {
        if(isPure)
        {
            return string.Empty;
        }
        

        if (isMedalBuff == 1)
        {
            DateTime now = DateTime.UtcNow;
            int nowTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
            int Cnt = (nowTick - lastMedalTick) / medalBuffTime;
            if (Cnt > 0)
            {
                isMedalBuff = 0;
                lastMedalTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
            }
            
            restTime = GetMedalRemainTimeSec();
            // Saves on every step while the buff is active, not only when it ends.
            SavemedalData();
            
            return MakeTimeString(restTime);
        }
        return string.Empty;
    }
    #endregion Medal

    #region Turtle
    /// <summary>
    /// Ends the turtle buff and restarts its tick but keeps TurtleBuffTime, unlike InitTurtleTick,
    /// which zeroes it.
    /// </summary>
    public void initTurtleBuff()
    {
        isTurtleBuff = 0;
        lastTurtleTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
        
        SaveTurtleData();
    }
    /// <summary>
    /// Rocket counterpart of initTurtleBuff: clears the flag and restarts the tick, keeping
    /// RocketBuffTime.
    /// </summary>
    public void initRocketBuff()
    {
        isRocketBuff = 0;
        lastRocketTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);        
        SaveRocketData();
    }
    #endregion For Turtle and Rocket General Initialize
    
    #region Turtle
    /// <summary>
    /// Same expiry check as RefreshMedalTime, using TurtleBuffTime as the length.
    /// </summary>
    public string RefreshTurtleTime()
    {
        if(isPure)
        {
            return string.Empty;
        }
        

        if (isTurtleBuff == 1)
        {
            DateTime now = DateTime.UtcNow;
            int nowTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
            int Cnt = (nowTick - lastTurtleTick) / TurtleBuffTime;
            if (Cnt > 0)
            {
                isTurtleBuff = 0;
                lastTurtleTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
            }
            
            restTime = GetTurtleRemainTimeSec();
            SaveTurtleData();
            
            return MakeTimeString(restTime);
        }
        return string.Empty;
    }
    #endregion Turtle
    #region Rocket
    /// <summary>
    /// Same expiry check as RefreshMedalTime, using RocketBuffTime as the length.
    /// </summary>
    public string RefreshRocketTime()
    {
        if(isPure)
        {
            return string.Empty;
        }
        

        if (isRocketBuff == 1)
        {
            DateTime now = DateTime.UtcNow;
            int nowTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
            int Cnt = (nowTick - lastRocketTick) / RocketBuffTime;
            if (Cnt > 0)
            {
                isRocketBuff = 0;
                lastRocketTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
            }
            
            restTime = GetRocketRemainTimeSec();
            SaveRocketData();
            
            return MakeTimeString(restTime);
        }
        return string.Empty;
    }
    #endregion Rocket

    #region UFO
    /// <summary>
    /// Same expiry check as RefreshMedalTime, using UFOBuffTime as the length.
    /// </summary>
    public string RefreshUFOTime()
    {
        if(isPure)
        {
            return string.Empty;
        }
        
        if (isUFOBuff == 1)
        {
            DateTime now = DateTime.UtcNow;
            int nowTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
            int Cnt = (nowTick - lastUFOTick) / UFOBuffTime;
            if (Cnt > 0)
            {
                isUFOBuff = 0;
                lastUFOTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
            }
            
            restTime = GetUFORemainTimeSec();
            SaveUFOData();
            
            return MakeTimeString(restTime);
        }
        return string.Empty;
    }
    #endregion UFO
    #region One Move
    /// <summary>
    /// Same expiry check as RefreshMedalTime, using OneMoveBuffTime; on expiry it also sets the
    /// worn costume item back to 0.
    /// </summary>
    public string RefreshOneMoveTime()
    {
         if(isPure)
        {
            return string.Empty;
        }
        
        if (isOneMoveBuff == 1)
        {
            DateTime now = DateTime.UtcNow;
            int nowTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
            int Cnt = (nowTick - lastOneMoveTick) / OneMoveBuffTime;
            if (Cnt > 0)
            {
                isOneMoveBuff = 0;
                Singleton<LocalDataManager>.Instance.SetCostumeWearItem(0);
                lastOneMoveTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
            }
            
            restTime = GetOneMoveRemainTimeSec();
            SaveOneMoveData();
            
            return MakeTimeString(restTime);
        }
        return string.Empty;
    }
    #endregion One Move

    #region LifeHeal
    /// <summary>
    /// Runs one of two modes. While unlimited life is on, it waits for freeFeedTime to pass, then
    /// restores 5 hearts, ends the mode, removes costume items 10 to 12, logs an event and returns
    /// the countdown. Otherwise, below the cap it adds one heart per full refill period; at the cap
    /// it returns the localized full text.
    /// </summary>
    public string RefreshLifeTime()
    {
        if(isPure)
        {
            return string.Empty;
        }
        

        #region Unlimited Life
        // Unlimited mode returns before the refill code below, so no hearts are added while it
        // runs.
        if (isFreeLife == 1)
        {
            DateTime now = DateTime.UtcNow;
            int nowTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
            int Cnt = (nowTick - lastLifeTick) / freeFeedTime;
            if (Cnt > 0)
            {
                life = 5;
                isFreeLife = 0;
                lastLifeTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);               

                if (Singleton<LocalDataManager>.Instance.GetCostumeWearItem() == 10 || Singleton<LocalDataManager>.Instance.GetCostumeWearItem() == 11 || Singleton<LocalDataManager>.Instance.GetCostumeWearItem() == 12)
                {
                    Singleton<LocalDataManager>.Instance.SetCostumeWearItem(0);
                }

                if(GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
                {
                    // The event's first argument is 1 in game and 0 in the lobby; it is skipped
                    // while the stored level is 0.
                    if (Singleton<LocalDataManager>.Instance.GetGameLevel() != 0)
                        Singleton<FacebookManager>.Instance.SendAppEventFreeLife(1, "NULL", Singleton<LocalDataManager>.Instance.GetGameLevel().ToString());
                    
                    Singleton<LocalDataManager>.Instance.SetFreeLifeUp(0);
                }
                else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
                {
                    if (Singleton<LocalDataManager>.Instance.GetGameLevel() != 0)
                        Singleton<FacebookManager>.Instance.SendAppEventFreeLife(0, "NULL", Singleton<LocalDataManager>.Instance.GetGameLevel().ToString());
                    
                    Singleton<LocalDataManager>.Instance.SetFreeLifeUp(0);
                }

                
            }
            
            restTime = GetFreeLifeRemainTimeSec();
            SaveLifeData();
            
            return MakeTimeString(restTime);
        }
        #endregion Unlimited Life

        if (GetCurrentHeartCount() < maxLifeCount)  // 현재 카운트가 5개가 아니면
        {
            DateTime now = DateTime.UtcNow;
            int nowTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
            int Cnt = (nowTick - lastLifeTick) / feedHeartTimeSec;               // lastLifeTick = 마지막 하트 충전 시각, feedHeartTimeSec = 하트 충전 주기
            // Refill example: life 2, lastLifeTick T, now T+2500 gives Cnt 2, so life becomes 4
            // and the tick moves to now; the 100 seconds past the second heart are not carried
            // over.
            if (Cnt > 0)
            {
                // Caps at 5 even when several periods passed offline: life 4 with Cnt 3 gives 5.
                life = Mathf.Clamp(life + Cnt, 0, 5);
                lastLifeTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
            }
            
            restTime = GetLifeRemainTimeSec();
            SaveLifeData();
            
            return MakeTimeString(restTime);
        }

        return Singleton<LocaleManager>.Instance.GetStr(strID_Full);
    }
    #endregion LifeHeal

    #region Ad Coin
    // Ad Coin
    public int GetAdCoinTime()
    {
        // The key must stay spelled exactly as written so values already saved under it are still
        // read.
        return PlayerPrefs.GetInt("Ad_Coin_Tiem", 0);
    }

    public void SetAdCoinTime(int time)
    {
        PlayerPrefs.SetInt("Ad_Coin_Tiem", time);
    }
    #endregion Ad Coin


    #region Life

    /// <summary>
    /// Uses &gt;= so counts above the cap, such as those from Add3Life_Welrolin, also count as
    /// full.
    /// </summary>
    public bool IsLifeFull()
    {
        return GetCurrentHeartCount() >= maxLifeCount;
    }

    /// <summary>
    /// Zeroes the unlimited-life length and restarts the heart clock, then saves.
    /// </summary>
    public void InitLifeTick()
    {
        freeFeedTime = 0;
        lastLifeTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
        SaveLifeData();
    }

    /// <summary>
    /// Restarts the medal clock but, unlike the other Init*Tick methods, keeps its length.
    /// </summary>
    public void InitMedalTick()
    {        
        lastMedalTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
        SavemedalData();
    }

    /// <summary>
    /// This and the three methods below zero their buff's length and restart its clock, then save.
    /// </summary>
    public void InitTurtleTick()
    {        
        TurtleBuffTime = 0;
        lastTurtleTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
        SaveTurtleData();
    }

    public void InitRocketTick()
    {        
        RocketBuffTime = 0;
        lastRocketTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
        SaveRocketData();
    }
    public void InitUFOTick()
    {        
        UFOBuffTime = 0;
        lastUFOTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
        SaveUFOData();
    }
   public void InitOneMoveTick()
    {        
        OneMoveBuffTime = 0;
        lastOneMoveTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
        SaveOneMoveData();
    }

    /// <summary>
    /// Removes one heart. When leaving the cap, the refill clock starts now, so with life 5 at T
    /// the first heart returns at T+1200; below the cap the running clock is kept. It ignores
    /// unlimited life and logs nothing, unlike RemoveOneLife.
    /// </summary>
    public void DecreaseLife()
    {
        if (life > 0)
        {
            if (life == maxLifeCount)
            {
                lastLifeTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
            }

            --life;
            SaveLifeData();
        }
    }

    /// <summary>
    /// Refill period minus whole seconds since lastLifeTick, floored at 0: 300 seconds after the
    /// tick gives 1200 - 300 = 900.
    /// </summary>
    public int GetLifeRemainTimeSec()
    {
        lifeRemainTimeSpan = DateTime.UtcNow - GameUtils.UnixTimeStampToDateTime(lastLifeTick);
        return Mathf.Max(0, feedHeartTimeSec - (int)lifeRemainTimeSpan.TotalSeconds);
    }
    /// <summary>
    /// Same formula with freeFeedTime, sharing lifeRemainTimeSpan with GetLifeRemainTimeSec.
    /// </summary>
    public int GetFreeLifeRemainTimeSec()
    {
        lifeRemainTimeSpan = DateTime.UtcNow - GameUtils.UnixTimeStampToDateTime(lastLifeTick);
        return Mathf.Max(0, freeFeedTime - (int)lifeRemainTimeSpan.TotalSeconds);
    }

    /// <summary>
    /// This and the buff methods below use the same formula: the buff's length minus the whole
    /// seconds since its tick, never below 0.
    /// </summary>
    public int GetMedalRemainTimeSec()
    {   
        medalbuffTimeSpan = DateTime.UtcNow - GameUtils.UnixTimeStampToDateTime(lastMedalTick);
        return Mathf.Max(0, medalBuffTime - (int)medalbuffTimeSpan.TotalSeconds);
    }
    public int GetTurtleRemainTimeSec()
    {   
        turtlebuffTimeSpan = DateTime.UtcNow - GameUtils.UnixTimeStampToDateTime(lastTurtleTick);
        return Mathf.Max(0, TurtleBuffTime - (int)turtlebuffTimeSpan.TotalSeconds);
    }
    public int GetRocketRemainTimeSec()
    {   
        rocketbuffTimeSpan = DateTime.UtcNow - GameUtils.UnixTimeStampToDateTime(lastRocketTick);
        return Mathf.Max(0, RocketBuffTime - (int)rocketbuffTimeSpan.TotalSeconds);
    }
    public int GetUFORemainTimeSec()
    {   
        UFObuffTimeSpan = DateTime.UtcNow - GameUtils.UnixTimeStampToDateTime(lastUFOTick);
        return Mathf.Max(0, UFOBuffTime - (int)UFObuffTimeSpan.TotalSeconds);
    }
    public int GetOneMoveRemainTimeSec()
    {   
        OneMovebuffTimeSpan = DateTime.UtcNow - GameUtils.UnixTimeStampToDateTime(lastOneMoveTick);
        return Mathf.Max(0, OneMoveBuffTime - (int)OneMovebuffTimeSpan.TotalSeconds);
    }

    /// <summary>
    /// Ad-coin remainder: adCoinFeedTime minus the seconds since AdCoinLifeTick, floored at 0.
    /// </summary>
    public int GetFreeCoinRemainTimeSec()
    {
        CoinRemainTimeSpan = DateTime.UtcNow - GameUtils.UnixTimeStampToDateTime(AdCoinLifeTick);
        return Mathf.Max(0, adCoinFeedTime - (int)CoinRemainTimeSpan.TotalSeconds);
    }

    #region MakeTime
    /// <summary>
    /// Formats seconds as H:MM:SS from one hour up, hours unpadded, and as MM:SS below that: 3725
    /// gives "1:02:05", 3599 gives "59:59", 125 gives "02:05".
    /// </summary>
    public string MakeTimeString(int restTime)
    {
        int hour;
        int minute;
        int sec;
        if (restTime >= 3600)
        {
            hour = restTime / 60 / 60;
            minute = (restTime - (3600 * hour)) / 60;
            sec = restTime % 60;

            return hour.ToString() + ":" + minute.ToString("D2") + ":" + sec.ToString("D2");
        }
        else
        {
            int m = restTime / 60;
            int s = restTime % 60;
            return m.ToString("D2") + ":" + s.ToString("D2");
        }
    }
    #endregion MakeTime

    #region etc...
    public void SetLastHeartTime(DateTime date)
    {
        // Stores DateTime.Ticks (100-nanosecond units) as a string, since the value does not fit
        // PlayerPrefs' int.
        PlayerPrefs.SetString("LastHeartTime", date.Ticks.ToString());
    }


    public void SetLastUnlimitHeartTime(DateTime date)
    {
        PlayerPrefs.SetString("LastHeartUnlimitTime", date.Ticks.ToString());
    }

    public int GetCurrentHeartCount()
    {
        return life;
    }
    /// <summary>
    /// Adds one heart unless unlimited life is on; at 5 or more it calls AddLifeMax instead, which
    /// sets the count back to maxLifeCount.
    /// </summary>
    public void AddLife1()
    {
        if (isFreeLife == 1)  // 무제한 비율
        {
            return;
        }
        
        if (life < 5)
        {
            ++life;
        }
        else
        {
            AddLifeMax();
            return;
        }

        SaveLifeData();    
    }

    /// <summary>
    /// Sets hearts to the cap and records the time under "LastHeartTime"; lastLifeTick is not
    /// changed.
    /// </summary>
    public void AddLifeMax()
    {
        life = maxLifeCount;
        SaveLifeData();
        SetLastHeartTime(DateTime.UtcNow);
    }

    /// <summary>
    /// Adds lifeCnt as given with no cap, so the count can exceed maxLifeCount; RefreshLifeTime
    /// then treats it as full and does not refill.
    /// </summary>
    public void Add3Life_Welrolin(int lifeCnt)
    {
        life = life + lifeCnt;

        SaveLifeData();
    }

    /// <summary>
    /// Like DecreaseLife, but ignored during unlimited life, and it logs an event when the last
    /// heart is used.
    /// </summary>
    public void RemoveOneLife()
    {
        if (isFreeLife == 1)  // 무제한 비율
        {
            return;
        }

        if (life > 0)
        {
            if (life == maxLifeCount)
            {
                lastLifeTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
            }

            --life;

            if(life == 0)
            {
                Singleton<FacebookManager>.Instance.SendAppEventInitialLaunchFunnel("81. No More Lives", InitialLaunchFunnelParameter.Null, 0);
            }

            SaveLifeData();
        }
    }
    #endregion etc...

    #endregion Life

    #region Local Storage

    /// <summary>
    /// Defaults when nothing is stored: full hearts, clock at now, no unlimited life. The call to
    /// RefreshLifeTime at the end applies the refill for time spent away right after loading.
    /// </summary>
    public void LoadLifeData()
    {
        life = PlayerPrefs.GetInt("HeartCount", maxLifeCount);
        lastLifeTick = PlayerPrefs.GetInt("HeartTick", GameUtils.ConvertToTimestamp(DateTime.UtcNow));
        isFreeLife = PlayerPrefs.GetInt("FreeLifeAble", 0);
        freeFeedTime = PlayerPrefs.GetInt("FreeFeedTime", 0);

        if (lastLifeTick > GameUtils.ConvertToTimestamp(DateTime.UtcNow))
        {
            RefreshLifeTime();
        }
        else
        {
            RefreshLifeTime();
        }
    }

    public void LoadMedalData()
    {
        lastMedalTick = PlayerPrefs.GetInt("lastMedalTick", GameUtils.ConvertToTimestamp(DateTime.UtcNow));
        isMedalBuff = PlayerPrefs.GetInt("isMedalBuff", 0);
        // Only the medal length has a stored default, 3600; the other buffs load a length of 0.
        medalBuffTime = PlayerPrefs.GetInt("medalBuffTime", 3600);
    }
    public void LoadTurtleData()
    {
        lastTurtleTick = PlayerPrefs.GetInt("lastTurtleTick", GameUtils.ConvertToTimestamp(DateTime.UtcNow));
        isTurtleBuff = PlayerPrefs.GetInt("isTurtleBuff", 0);
        TurtleBuffTime = PlayerPrefs.GetInt("TurtleBuffTime", 0);
    }
    public void LoadRocketData()
    {
        lastRocketTick = PlayerPrefs.GetInt("lastRocketTick", GameUtils.ConvertToTimestamp(DateTime.UtcNow));
        isRocketBuff = PlayerPrefs.GetInt("isRocketBuff", 0);
        RocketBuffTime = PlayerPrefs.GetInt("RocketBuffTime", 0);
    }
    public void LoadUFOData()
    {
        lastUFOTick = PlayerPrefs.GetInt("lastUFOTick", GameUtils.ConvertToTimestamp(DateTime.UtcNow));
        isUFOBuff = PlayerPrefs.GetInt("isUFOBuff", 0);
        UFOBuffTime = PlayerPrefs.GetInt("UFOBuffTime", 0);
    }
    public void LoadOneMoveData()
    {
        lastOneMoveTick = PlayerPrefs.GetInt("lastOneMoveTick", GameUtils.ConvertToTimestamp(DateTime.UtcNow));
        isOneMoveBuff = PlayerPrefs.GetInt("isOneMoveBuff", 0);
        OneMoveBuffTime = PlayerPrefs.GetInt("OneMoveBuffTime", 0);
    }


    /// <summary>
    /// Each Save method writes the same three keys its Load method reads; key names must match
    /// exactly.
    /// </summary>
    public void SavemedalData()
    {
        PlayerPrefs.SetInt("lastMedalTick", lastMedalTick);
        PlayerPrefs.SetInt("isMedalBuff", isMedalBuff);
        PlayerPrefs.SetInt("medalBuffTime", medalBuffTime);
    }
    public void SaveTurtleData()
    {
        PlayerPrefs.SetInt("lastTurtleTick", lastTurtleTick);
        PlayerPrefs.SetInt("isTurtleBuff", isTurtleBuff);
        PlayerPrefs.SetInt("TurtleBuffTime", TurtleBuffTime);
    }
    public void SaveRocketData()
    {
        PlayerPrefs.SetInt("lastRocketTick", lastRocketTick);
        PlayerPrefs.SetInt("isRocketBuff", isRocketBuff);
        PlayerPrefs.SetInt("RocketBuffTime", RocketBuffTime);
    }
    public void SaveUFOData()
    {
        PlayerPrefs.SetInt("lastUFOTick", lastUFOTick);
        PlayerPrefs.SetInt("isUFOBuff", isUFOBuff);
        PlayerPrefs.SetInt("UFOBuffTime", UFOBuffTime);
    }
    public void SaveOneMoveData()
    {
        PlayerPrefs.SetInt("lastOneMoveTick", lastOneMoveTick);
        PlayerPrefs.SetInt("isOneMoveBuff", isOneMoveBuff);
        PlayerPrefs.SetInt("OneMoveBuffTime", OneMoveBuffTime);
    }

    public void SaveLifeData()
    {
        PlayerPrefs.SetInt("HeartCount", life);
        PlayerPrefs.SetInt("HeartTick", lastLifeTick);
        PlayerPrefs.SetInt("FreeLifeAble", isFreeLife);
        PlayerPrefs.SetInt("FreeFeedTime", freeFeedTime);
    }
    #endregion Local Storage
    
    #region AWS_Challenge

    /// <summary>
    /// Lowers the AWS challenge's remain_time.Value by whole realtime seconds. While disabled or
    /// without info it only moves the previous time forward, so enabling it later adds no backlog.
    /// The fraction is kept: 1.3 seconds subtracts 1 and leaves 0.3.
    /// </summary>
    private void AwsChallenge()
    {
        if (initAWSChallenge == false)
        {
            aws_prevTimeSinceStartUp = Time.realtimeSinceStartup;
            return;
        }
        
        if (GameGlobalData.awsChallengeInfo == null)
        {
            aws_prevTimeSinceStartUp = Time.realtimeSinceStartup;
            return;
        }
        
        aws_nowTimeSinceStartUp = Time.realtimeSinceStartup;
        aws_elapsedSec += aws_nowTimeSinceStartUp - aws_prevTimeSinceStartUp;
        aws_prevTimeSinceStartUp = aws_nowTimeSinceStartUp;

        if (aws_elapsedSec >= 1f)
        {
            int sec = (int) Mathf.Floor(aws_elapsedSec);
            aws_elapsedSec %= 1f;
            GameGlobalData.awsChallengeInfo.remain_time.Value -= sec;
        }
    }

    #endregion
    #region Timer

    private static Action<int> tickCallback;
    /// <summary>
    /// Same realtime whole-second accumulation as AwsChallenge, reported through OnTicking instead
    /// of lowering a value.
    /// </summary>
    private void TickingEvt()
    {
        nowTimeSinceStartUp = Time.realtimeSinceStartup;
        elapsedSec += nowTimeSinceStartUp - prevTimeSinceStartUp;
        prevTimeSinceStartUp = nowTimeSinceStartUp;

        if (elapsedSec >= 1f)
        {
            int sec = (int) Mathf.Floor(elapsedSec);
            elapsedSec %= 1f;
            OnTicking.Invoke(sec);
        }
    }

    /// <summary>
    /// Starts a separate coroutine on this component that calls OnTick with whole elapsed seconds;
    /// keep the returned handle to stop it with KillTimer.
    /// </summary>
    public Coroutine CreateTimer(Action<int> OnTick)
    {
        return StartCoroutine(tickTimer(OnTick));
    }
    /// <summary>
    /// A null handle is ignored, so a timer that was never created can be passed.
    /// </summary>
    public void KillTimer(Coroutine timer)
    {
        if (timer != null)
            StopCoroutine(timer);
    }
    /// <summary>
    /// Nothing fires on the first pass, since elapsed is 0; after each frame the realtime delta is
    /// added, and once a second has built up the whole seconds are reported with the fraction kept.
    /// It loops until stopped.
    /// </summary>
    private IEnumerator tickTimer(Action<int> OnTick)
    {
        float nowSinceStartupInSec = Time.realtimeSinceStartup;
        float elapsedTimeInSec = 0f;
        float prevSinceStartUpInSec = nowSinceStartupInSec;
        int sec = 0;

        while (true)
        {
            if (elapsedTimeInSec >= 1f)
            {
                sec = (int) Mathf.Floor(elapsedTimeInSec);
                elapsedTimeInSec %= 1f;
                OnTick.Invoke(sec);
            }

            yield return null;
            nowSinceStartupInSec = Time.realtimeSinceStartup;
            elapsedTimeInSec += nowSinceStartupInSec - prevSinceStartUpInSec;
            prevSinceStartUpInSec = nowSinceStartupInSec;
        }
    }
    #endregion

    #region Medal
    /// <summary>
    /// Medal buff length in seconds; LoadMedalData overwrites it with the stored value or 3600.
    /// </summary>
    public int medalBuffTime = 3600;
    #endregion Medal

    #region AdCoin
    /// <summary>
    /// True while the ad-coin cooldown runs; StartLifeManager sets it false when no start time is
    /// stored, and AdCoinTimeRefresh sets it false once the cooldown passes.
    /// </summary>
    public bool isCoinADWaiting = true;
    #endregion AdCoin
}
