/*
 * Enum values are numbered from 0 in declaration order, so adding a key anywhere but the end
 * shifts the number of every later key. Code that looks a key up by its number rather than its
 * name would then read a different parameter.
 */
namespace AppEventParam
{
    /// <summary>
    /// App event parameters that AppEventParameters.SetParam fills in; the name of each value is the parameter key.
    /// </summary>
    public enum ParamType
    {
        // time and device
        TIME_STAMP_DAY,
        TIME_STAMP_TIME_IN_A_DAY,
        PLATFORM,

        // player
        OLD_PLAYER_FB_LOGIN_LAST_STEP,
        PLAYER_APP_VERSION,
        PLAYER_UID,
        PLAYER_CAUID,
        PLAYER_LOGGED_IN_AS,
        PLAYER_NUMBER_OF_GAME_FRIENDS,
        /// <summary>
        /// This is a key of its own, apart from PLAYER_NUMBER_OF_GAME_FRIENDS just above. The
        /// spelling of the name is the key text, so renaming either one changes what is sent.
        /// </summary>
        PLAYER_NUMBER_OF_GAME_FIRENDS,
        PLAYER_LEVEL_HIGHEST_PLAYABLE,
        PLAYER_STAGE_HIGHEST_PLAYABLE,
        PLAYER_COIN_BALANCE_BEFORE_EVENT,
        PLAYER_DAYS_SINCE_INSTALL,
        PLAYER_DAYS_SINCE_LAST_PURCHASE,
        PLAYER_DAYS_SINCE_LAST_LOGIN,
        PLAYER_TOTAL_SPENT_IN_DOLLAR,
        PLAYER_TOTAL_PURCHASE_COUNT,
        PLAYER_AVERAGE_PRICE_PER_PURCHASE,
        PLAYER_TOTAL_MEDAL_POINT,
        PLAYER_LIFE_REMAINS,
        PLAYER_VIP_TIER,
        PLAYER_WHICH_LEAGUE,
        PLAYER_LANGUAGE,
        PLAYER_COUNTRY,
        DID_PLAYER_EVER_PAY,
        IS_CHAMP_LEAGUE_PLAYER,
        IS_UNLIMITED_LIFE_ON,
        IS_TBOX_BUFF_ON,

        // session and performance
        IS_PARTY_TIME,
        IS_FPS_BELOW_10,
        TIME_ELAPSED_SINCE_LAUNCH_IN_SECONDS,
        TIME_ELAPSED_SINCE_LAST_STEP_IN_SECONDS,
        SESSION_TIME_IN_SECONDS,
        SESSION_COUNT_PLAY,
        SESSION_COUNT_CLEAR,
        SESSION_COUNT_FAIL,

        // where and what is played
        WHERE,
        NEEDED_COINS_FOR_WHAT,
        LEVEL_PLAY_TYPE,
        LEVEL_NUMBER,
        STAGE_NUMBER,
        IS_HARD_LEVEL,
        IS_THIS_LEVEL_EVER_CLEARED,
        NUMBER_OF_MOVES_USED,
        NUMBER_OF_SHUFFLES,
    }
}
