/*
 * Builds analytics event parameters. A caller passes a dictionary and one ParamType, and SetParam
 * writes a single entry keyed by that enum member's name. The value is read at call time from
 * global game data and manager singletons. Calls for several types build up one payload, and a
 * later call for the same type replaces the earlier value. Values are of mixed types (strings,
 * ints, floats, bools) because the dictionary holds object. The bPretendIngame flag lets a caller
 * report in-game context while the lobby scene is current, for the location and level cases that
 * check it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace AppEventParam
{
    public class AppEventParameters
    {
        public AppEventParameters()
        {
        }

        /// <summary>
        /// Each call writes one entry through the indexer, so an existing key is overwritten rather
        /// than causing an exception. Types the switch does not handle log an error and leave the
        /// dictionary unchanged. Most cases read NetworkManager.Instance.userInfo directly, so
        /// userInfo must be populated before those types are requested. GetPlayerUID is the only
        /// path here that checks it for null.
        /// </summary>
        public static void SetParam(Dictionary<string, object> dicParam, ParamType type, 
            bool bPretendIngame = false)
        {
            // The key is the enum member name, so ParamType.PLATFORM is stored under "PLATFORM".
            string typeStr = type.ToString();
            switch (type)
            {
                case ParamType.TIME_STAMP_DAY:
                    {
                        // DayOfWeek.ToString gives the weekday enum name of the device's local
                        // date, such as "Monday".
                        dicParam[typeStr] = DateTime.Now.DayOfWeek.ToString();
                    }
                    break;

                case ParamType.TIME_STAMP_TIME_IN_A_DAY:
                    {
                        dicParam[typeStr] = GameUtils.GetAppEventNowLocalTime();
                    }
                    break;

                case ParamType.PLATFORM:
                    {
                        dicParam[typeStr] = GetPlatformName();
                    }
                    break;

                case ParamType.OLD_PLAYER_FB_LOGIN_LAST_STEP:
                    {
                        dicParam[typeStr] = InitialLaunchFunnelManager.GetSLastStep();
                    }
                    break;

                case ParamType.PLAYER_APP_VERSION:
                    {
                        int version = 0;
                        // The versionAndroid field is read on every platform, and the initial 0 is
                        // always replaced by it.
                        version = Version_TP.Instance.versionAndroid;
                        dicParam[typeStr] = version;
                    }
                    break;

                case ParamType.PLAYER_UID:
                    {
                        dicParam[typeStr] = GetPlayerUID();
                    }
                    break;

                case ParamType.PLAYER_LOGGED_IN_AS:
                    {
                        // Any session where the login flag is false is reported as "Guest".
                        dicParam[typeStr] = FacebookManager.Instance.isFBLogin
                            ? "Facebook" : "Guest";
                    }
                    break;

                case ParamType.PLAYER_NUMBER_OF_GAME_FRIENDS:
                    {
                        dicParam[typeStr] = NetworkManager.Instance.friendsList.Count;
                    }
                    break;

                case ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE:
                    {
                        dicParam[typeStr] = NetworkManager.Instance.userInfo.game_level;
                    }
                    break;

                case ParamType.PLAYER_STAGE_HIGHEST_PLAYABLE:
                    {
                        // Groups levels into stages of 15 using integer division. Levels 1 to 15
                        // give stage 1, 16 to 30 give stage 2, and level 31 gives stage 3.
                        dicParam[typeStr] = (NetworkManager.Instance.userInfo.game_level - 1)/15 + 1;
                    }
                    break;

                case ParamType.PLAYER_COIN_BALANCE_BEFORE_EVENT:
                    {
                        dicParam[typeStr] = NetworkManager.Instance.userInfo.coin;
                    }
                    break;

                case ParamType.PLAYER_DAYS_SINCE_INSTALL:
                    {
                        dicParam[typeStr] = NetworkManager.Instance.userInfo.reg_since_ago;
                    }
                    break;

                case ParamType.PLAYER_DAYS_SINCE_LAST_PURCHASE:
                    {
                        dicParam[typeStr] = NetworkManager.Instance.userInfo.last_pay_since_ago;
                    }
                    break;

                case ParamType.PLAYER_DAYS_SINCE_LAST_LOGIN:
                    {
                        dicParam[typeStr] = NetworkManager.Instance.userInfo.last_login_since_ago;
                    }
                    break;

                case ParamType.PLAYER_TOTAL_SPENT_IN_DOLLAR:
                    {
                        // The integer total is scaled by 0.01 into a float, so 1999 becomes about
                        // 19.99.
                        dicParam[typeStr] = NetworkManager.Instance.userInfo.pay_price * 0.01f;
                    }
                    break;

                case ParamType.PLAYER_TOTAL_PURCHASE_COUNT:
                    {
                        dicParam[typeStr] = NetworkManager.Instance.userInfo.pay_count;
                    }
                    break;

                case ParamType.PLAYER_AVERAGE_PRICE_PER_PURCHASE:
                    {
                        string price = "0";
                        // With no recorded purchase the value stays the string "0", which also
                        // avoids dividing by zero. This case reads pay_price and pay_count from
                        // NetworkManager.Instance itself, not from userInfo as the total cases
                        // above do.
                        if(NetworkManager.Instance.pay_count > 0)
                        {
                            double realPrice = (double)NetworkManager.Instance.pay_price/(double)NetworkManager.Instance.pay_count;
                            realPrice *= 0.01;
                            // Subtracting 0.05 before the one-decimal format makes the rounding
                            // behave roughly like truncation. For example, pay_price 1000 and
                            // pay_count 3 give 333.33, then 3.3333, then 3.2833, which formats as
                            // "3.3".
                            realPrice -= 0.05;
                            price = string.Format("{0:F1}", realPrice);
                        }

                        dicParam[typeStr] = price;
                    }
                    break;

                case ParamType.PLAYER_TOTAL_MEDAL_POINT:
                    {
                        dicParam[typeStr] = NetworkManager.Instance.userInfo.league_honor_point;
                    }
                    break;

                case ParamType.PLAYER_LIFE_REMAINS:
                    {
                        // Any nonzero isFreeLife reports the fixed value 100 in place of the
                        // actual life count.
                        dicParam[typeStr] = LifeManager.Instance.isFreeLife != 0 ? 100 : LifeManager.Instance.life;
                    }
                    break;

                case ParamType.DID_PLAYER_EVER_PAY:
                    {
                        dicParam[typeStr] = NetworkManager.Instance.userInfo.pay_count > 0 ? "YES" : "NO";
                    }
                    break;

                case ParamType.IS_PARTY_TIME:
                    {
                        // Reads step.Value, so oneClearInfo and its step must both hold a value
                        // when this type is requested.
                        dicParam[typeStr] = GameGlobalData.oneClearInfo.step.Value;
                    }
                    break;

                case ParamType.IS_FPS_BELOW_10:
                    {
                        // The comparison is inclusive, so exactly 10 fps counts as below 10.
                        dicParam[typeStr] = FpsCounter.FPS() <= 10.0f;
                    }
                    break;

                case ParamType.TIME_ELAPSED_SINCE_LAUNCH_IN_SECONDS:
                    {
                        // Elapsed seconds are floored to a whole int, so 12.9 becomes 12.
                        dicParam[typeStr] = Mathf.FloorToInt(PerformanceChecker.SinceCheckStart());
                    }
                    break;

                case ParamType.TIME_ELAPSED_SINCE_LAST_STEP_IN_SECONDS:
                    {
                        dicParam[typeStr] = Mathf.FloorToInt(PerformanceChecker.SinceTimeLap());
                    }
                    break;

                case ParamType.PLAYER_VIP_TIER:
                    {
                        // Null, an empty string and the literal text "null" are all treated as
                        // having no grade. Any other grade is prefixed, so "3" becomes "VIP 3".
                        if( NetworkManager.Instance.userInfo.vip_grade == null 
                            || NetworkManager.Instance.userInfo.vip_grade == string.Empty
                            || NetworkManager.Instance.userInfo.vip_grade == "null")
                        {
                            dicParam[typeStr] = "Non-payer";
                        }
                        else
                        {
                            dicParam[typeStr] = "VIP " + NetworkManager.Instance.userInfo.vip_grade;
                        }
                    }
                    break;

                case ParamType.WHERE:
                    {
                        // bPretendIngame overrides the scene check. A lobby-scene call with the
                        // flag set falls into the in-game branch. Scenes that are neither lobby
                        // nor in-game report "Etc".
                        if(GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE
                            && !bPretendIngame)
                        {
                            dicParam[typeStr] = "Lobby";
                        }
                        else if(GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE
                            || bPretendIngame)
                        {
                            if(GameGlobalData.isTreauseLevel)
                            {
                                dicParam[typeStr] = "Ingame - TreasureHunt";
                            }
                            else
                            {
                                dicParam[typeStr] = "Ingame - Level";
                            }
                        }
                        else
                        {
                            dicParam[typeStr] = "Etc";
                        }
                    }
                    break;

                case ParamType.NEEDED_COINS_FOR_WHAT:
                    {
                        // Only location codes 0 to 6 are mapped. Any other value writes nothing,
                        // so the key is absent or keeps its earlier value.
                        if(GameGlobalData.CoinShopLocation == 0)
                        {
                            dicParam[typeStr] = "N/A";
                        }
                        else if(GameGlobalData.CoinShopLocation == 1)
                        {
                            dicParam[typeStr] = "Booster";
                        }
                        else if(GameGlobalData.CoinShopLocation == 2)
                        {
                            dicParam[typeStr] = "Ingame Item";
                        }
                        else if(GameGlobalData.CoinShopLocation == 3)
                        {
                            dicParam[typeStr] = "Move+";
                        }
                        else if(GameGlobalData.CoinShopLocation == 4)
                        {
                            dicParam[typeStr] = "Life";
                        }
                        else if(GameGlobalData.CoinShopLocation == 5)
                        {
                            dicParam[typeStr] = "Automatic Popup";
                        }
                        else if(GameGlobalData.CoinShopLocation == 6)
                        {
                            dicParam[typeStr] = "Premium Gacha";
                        }
                    }
                    break;

                case ParamType.LEVEL_PLAY_TYPE:
                    {
                        // A treasure level takes priority over the challenge flag. Within
                        // challenge and normal play, the hard-level lookup for NowPlayLevel picks
                        // the label.
                        if(GameUtils.IsLobbyScene() && !bPretendIngame)
                        {
                            dicParam[typeStr] = "N/A";
                        }
                        else
                        {
                            if(GameGlobalData.isTreauseLevel)
                            {
                                dicParam[typeStr] = "Treasure Level";
                            }
                            else if (GameGlobalData.isChallenge)
                            {
                                if(HardLevelManager.Instance.IsHardLevel(GameGlobalData.NowPlayLevel))
                                {
                                    dicParam[typeStr] = "Hard Crystal Level";
                                }
                                else
                                {
                                    dicParam[typeStr] = "Normal Crystal Level";
                                }
                            }
                            else
                            {
                                if(HardLevelManager.Instance.IsHardLevel(GameGlobalData.NowPlayLevel))
                                {
                                    dicParam[typeStr] = "Hard Level";
                                }
                                else
                                {
                                    dicParam[typeStr] = "Normal Level";
                                }
                            }
                        }
                    }
                    break;

                case ParamType.LEVEL_NUMBER:
                    {
                        // The lobby gives the int -1, a treasure level gives a string with the
                        // treasure level number, and normal play gives NowPlayLevel. Consumers
                        // must therefore accept both types.
                        if(GameUtils.IsLobbyScene() && !bPretendIngame)
                        {
                            dicParam[typeStr] = -1;
                        }
                        else
                        {
                            if(GameGlobalData.isTreauseLevel)
                            {
                                dicParam[typeStr] = "Treasurehunt " + NetworkManager.Instance.userInfo.game_level_tbox;
                            }
                            else
                            {
                                dicParam[typeStr] = GameGlobalData.NowPlayLevel;
                            }
                        }
                    }
                    break;

                case ParamType.STAGE_NUMBER:
                    {
                        // Uses the same 15-levels-per-stage formula as the highest-stage case,
                        // applied to the current level. Level 16 gives stage 2.
                        if(GameUtils.IsLobbyScene() && !bPretendIngame)
                        {
                            dicParam[typeStr] = -1;
                        }
                        else
                        {
                            if(GameGlobalData.isTreauseLevel)
                            {
                                dicParam[typeStr] = "Treasurehunt";
                            }
                            else
                            {
                                dicParam[typeStr] = (GameGlobalData.NowPlayLevel - 1)/15 + 1;
                            }
                        }
                    }
                    break;

                case ParamType.PLAYER_WHICH_LEAGUE:
                    {
                        dicParam[typeStr] = NetworkManager.Instance.userInfo.league_type;
                    }
                    break;

                case ParamType.IS_TBOX_BUFF_ON:
                    {
                        // Only isMedalBuff equal to exactly 1 reports "YES".
                        dicParam[typeStr] = LifeManager.Instance.isMedalBuff == 1 ? "YES" : "NO";
                    }
                    break;

                case ParamType.IS_HARD_LEVEL:
                    {
                        // This case does not check the scene, so in the lobby it reports on
                        // whatever NowPlayLevel currently holds.
                        dicParam[typeStr] = HardLevelManager.Instance.IsHardLevel(GameGlobalData.NowPlayLevel)
                                          ? "Yes" : "No";
                    }
                    break;

                case ParamType.NUMBER_OF_MOVES_USED:
                    {
                        dicParam[typeStr] = GameGlobalData.NUMBER_OF_MOVES_USED;
                    }
                    break;

                case ParamType.NUMBER_OF_SHUFFLES:
                    {
                        dicParam[typeStr] = GameGlobalData.NUMBER_OF_SHUFFLES;
                    }
                    break;

                case ParamType.IS_THIS_LEVEL_EVER_CLEARED:
                    {
                        string value = "N/A";
                        // This case ignores bPretendIngame. A current level equal to the highest
                        // playable level counts as not yet cleared. For example, with game_level
                        // 20, playing level 12 gives "YES" and playing level 20 gives "NO".
                        if(!GameUtils.IsLobbyScene())
                        {
                            if(GameGlobalData.NowPlayLevel == 0)
                            {
                                value = "NO";
                            }
                            else
                            {
                                value = GameGlobalData.NowPlayLevel != NetworkManager.Instance
                                                                             .userInfo
                                                                             .game_level
                                      ? "YES" : "NO";
                            }
                        }
                        dicParam[typeStr] = value;
                    }
                    break;

                case ParamType.SESSION_TIME_IN_SECONDS:
                    {
                        int totalSecond;
                        // The session length is measured against the local clock at
                        // SessionStartTime, and the cast to int drops fractional seconds.
                        TimeSpan myDiff = DateTime.Now - GameGlobalData.SessionStartTime;
                        totalSecond = (int)myDiff.TotalSeconds;
                        int FactorInside10Secs = 0;

                        // Rounds to the nearest 10 seconds, with a remainder of 5 rounding up. For
                        // example, 47 becomes 50, 45 becomes 50 and 44 becomes 40.
                        if( ( totalSecond % 10 ) > 4)
                        {
                            FactorInside10Secs = (totalSecond / 10 + 1 ) * 10;
                        }
                        else
                        {
                            FactorInside10Secs = (totalSecond / 10) * 10;
                        }

                        dicParam[typeStr] = FactorInside10Secs;
                    }
                    break;

                case ParamType.SESSION_COUNT_PLAY:
                    {
                        dicParam[typeStr] = GameGlobalData.sessionPlayCount;
                    }
                    break;

                case ParamType.SESSION_COUNT_CLEAR:
                    {
                        dicParam[typeStr] = GameGlobalData.sessionCleartCount;
                    }
                    break;

                case ParamType.SESSION_COUNT_FAIL:
                    {
                        dicParam[typeStr] = GameGlobalData.sessionFailCount;
                    }
                    break;

                case ParamType.IS_UNLIMITED_LIFE_ON:
                    {
                        // Only exactly 1 counts as on, whereas PLAYER_LIFE_REMAINS treats any
                        // nonzero isFreeLife as free life.
                        dicParam[typeStr] = LifeManager.Instance.isFreeLife == 1 ? "Yes" : "No";
                    }
                    break;

                default:
                    // Unhandled types only log, so the caller's payload simply lacks this key.
                    UnityEngine.Debug.LogError("[TP] Appevent not handled!! " + type.ToString());
                break;
            }
        }

        /// <summary>
        /// The comparison is exact and case-sensitive. Any Device_Text other than "android" gets
        /// the second label.
        /// </summary>
        private static string GetPlatformName()
        {
            if(Version_TP.Instance.Device_Text == "android")
            {
                return "Mobile Android";
            }
            else
            {
                return "Mobile Amazon";
            }
        }

        /// <summary>
        /// Falls back to "N/A" when userInfo is null, or when ca_uid is null, "none" or "off".
        /// Otherwise it returns the uid unchanged.
        /// </summary>
        private static string GetPlayerUID()
        {
            string ret = "N/A";
            if( NetworkManager.Instance.userInfo != null
                && NetworkManager.Instance.userInfo.ca_uid != null
                && NetworkManager.Instance.userInfo.ca_uid != "none"
                && NetworkManager.Instance.userInfo.ca_uid != "off")
            {
                ret = NetworkManager.Instance.userInfo.ca_uid;
            }

            return ret;
        }
    }
}
