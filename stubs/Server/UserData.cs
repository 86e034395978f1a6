// Stand-in for the game's server ("magiccat" api.php): what it keeps per user and for the whole server.
using System.Collections.Generic;

namespace GameServerStandIn
{
    /// <summary>Everything the server keeps, saved as one JSON file in its data folder.</summary>
    public sealed class ServerData
    {
        public int next_uid = 100001;                                   // next ca_uid handed to a new user
        public int next_mid = 1;                                        // next message id
        public Dictionary<string, UserData> users = new Dictionary<string, UserData>();
        public Dictionary<string, string> fb_users = new Dictionary<string, string>();      // fb_uid -> ca_uid
        public List<string> receipts = new List<string>();              // store receipts already granted
        public Dictionary<string, int> amazon_stock = new Dictionary<string, int>();        // moment -> rewards left
    }

    /// <summary>One user (ca_uid) as the server keeps it.</summary>
    public sealed class UserData
    {
        public string ca_uid;
        public string fb_uid;
        public List<string> fb_friends = new List<string>();  // Facebook ids of the friends the sign-in service named
        public string name;
        public string fname;
        public string device_id;
        public string device;
        public int version;
        public string locale;

        public long reg_time;                       // unix seconds
        public long last_login_time;
        public long prev_login_time;
        public int connect_count;

        public int coin = GameServer.NewUserCoin;
        public int game_level = 1;                  // the next level to clear
        public int game_level_tbox = 1;
        public int tbox_id;                         // treasure map the tbox level belongs to
        public int client_max_level;                // level count the client holds (game_init_v2 MAX_LEVEL)

        public int life = GameServer.LifeMax;
        public long life_time;                      // when the last life was counted
        public long unlimited_life_until;

        public Dictionary<int, int> items = new Dictionary<int, int>();                 // iid -> count
        public Dictionary<int, LevelRecord> levels = new Dictionary<int, LevelRecord>();  // gid -> record
        public Dictionary<int, LevelRecord> tbox_levels = new Dictionary<int, LevelRecord>();

        public int game_success_count;
        public int game_fail_count;
        public int total_play;
        public int game_again_count;
        public int first_fail_level;
        public int first_pay_level;
        public int first_login_level;
        public int last_start_gid;

        public int pay_count;
        public int pay_price;                       // cents
        public long last_pay_time;
        public List<int> labor_purchases = new List<int>();
        public List<string> hashes = new List<string>();                // item_buy / life_buy hashes done

        public int ad_day;                          // day number the ad counters belong to
        public Dictionary<string, int> ad_views = new Dictionary<string, int>();
        public Dictionary<string, int> logs = new Dictionary<string, int>();            // appevent / action_ad / ... counts
        public int rate;                            // last review rate (action_rate)

        public Dictionary<int, int> tutorial_flags = new Dictionary<int, int>();
        public int coppa_year = -1;
        public int coppa_month = -1;
        public int gdpr_status;
        public string gdpr_locale;

        public int life_once_received;
        public int move_once_received;
        public int receive_hwshare_reward;
        public List<int> notices_claimed = new List<int>();
        public int dormant_days;                    // days away at the last login (4..6 the welcome back gift, 7+ the comeback boxes)
        public int dormant_claimed;                 // comeback boxes opened
        public int dormant_claim_day = -1;          // day number the last comeback box was opened
        public int comeback_day = -1;               // day number the comeback began (-1: none)
        public int welcomeback_claimed;
        public long welcomeback_until;              // when the welcome back gift ends
        public int oneclear_step;                   // one clear event: clears of the next level in a row
        public List<string> amazon_rewards = new List<string>();
        public int optimove_views;
        public List<int> optimove_bonus = new List<int>();

        // league
        public int league_type;                     // 0: beginner (no tier yet), 1 bronze .. 4 diamond
        public int max_league_type;
        public int league_week = -1;                // week joined (-1: not in this week's league)
        public int honor_point;
        public int last_honor_gain;
        public List<LeagueRecord> league_history = new List<LeagueRecord>();

        // quests
        public List<QuestState> quests = new List<QuestState>();
        public int quest_serial;
        public long next_quest_time;
        public int quest_cancel_left = GameServer.QuestCancelPerDay;
        public int extra_box;                       // quest boxes earned (quest_extra_claim)
        public int quest_claims;                    // quests claimed so far (every QuestSlots claims earn a box)

        // messages sent to this user
        public List<MessageState> messages = new List<MessageState>();
        public int invites;

        // gacha
        public long free_gacha_time;                // when the free gacha is ready again
        public long last_free_gacha;
        public int paid_gacha_count;
        public int gacha_count;
        public int free_premium_gacha;
        public Dictionary<int, int> gacha_rewards = new Dictionary<int, int>();         // reward id -> total seconds/count

        public int offline_syncs;
    }

    public sealed class LevelRecord
    {
        public int best_score;
        public int stars;                           // 1..3, 4 = crystal
        public int play_count;
        public int clear_count;
        public int fail_count;
    }

    public sealed class LeagueRecord
    {
        public int week;
        public int league_type;
        public int honor_point;
        public int rank;
        public int level;                           // game level at the end of the week
        public bool claimed;
    }

    public sealed class QuestState
    {
        public string qid;
        public int table_index;
        public int order;
        public int process_value;
    }

    public sealed class MessageState
    {
        public int mid;
        public int message_type;
        public int message_form;
        public string from_ca_uid;
        public string fb_uid;
        public string fname;
        public string name;
        public long time;
    }
}
