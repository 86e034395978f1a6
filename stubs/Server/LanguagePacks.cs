// Stand-in for the game's server ("magiccat" api.php): the language packs it serves to LocaleManager.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    /// <summary>
    /// Language packs by locale code ("en", "ko"), each with a version number. A pack is the JSON text that
    /// LocaleManager.ParsingLocaleJson reads: an array of [id, key, text] entries. check_language answers the
    /// versions; GET .../language/real/{code}.txt (and .../dev/...) answers the pack.
    /// </summary>
    internal sealed class LanguagePacks
    {
        private readonly Dictionary<string, string> packs = new Dictionary<string, string>();
        private readonly Dictionary<string, int> versions = new Dictionary<string, int>();

        // key, English, Korean
        private static readonly string[][] BuiltIn =
        {
            new[] { "Title_Button_Guest", "Play as Guest", "게스트로 시작" },
            new[] { "Title_Button_Facebook", "Sign in with Facebook", "페이스북으로 시작" },
            new[] { "Popup_Title_Level_Info", "Level {0}", "레벨 {0}" },
            new[] { "Popup_Title_Message_Box_Invite_Friends_Api_Script", "Invite Friends", "친구 초대" },
            new[] { "Popup_Description_Message_Box_Invite_Friends_Api_Script", "Come and play with me!", "함께 플레이해요!" },
            new[] { "Popup_Title_Message_Box_Life_Send_Api_Script", "Send a Life", "하트 보내기" },
            new[] { "Popup_Description_Message_Box_Life_Send_Api_Script", "Here is a life for you!", "하트를 보냈어요!" },
            new[] { "Popup_Title_Message_Box_Life_Reques_Api_Script", "Ask for Lives", "하트 요청" },
            new[] { "Popup_Description_Message_Box_Life_Reques_Api_Script", "Please send me a life!", "하트를 보내주세요!" },
            new[] { "Popup_Title_Message_Box_Life_Respond_Api_Script", "Thank You", "고마워요" },
            new[] { "Popup_Description_Message_Box_Life_Respond_Api_Script", "Thanks for the life!", "하트 고마워요!" },
            new[] { "Popup_Title_Life_Send_Api_Script", "Lives", "하트" },
            new[] { "Common_Character_Name_Teddy", "Teddy", "테디" },
            new[] { "Common_Character_Name_Bunny", "Bunny", "버니" },
            new[] { "Popup_Description_Payment_Failed_1", "The payment failed.", "결제에 실패했습니다." },
            new[] { "Popup_Description_Payment_Failed_2", "Please try again later.", "잠시 후 다시 시도해 주세요." },
            new[] { "Push_Description_Local_Life_Full", "Your lives are full!", "하트가 가득 찼어요!" },
            new[] { "Push_Description_Local_Life_One", "A life is ready!", "하트 하나가 충전됐어요!" },
            new[] { "Lobby_Text_Life_Full", "FULL", "가득" },
            new[] { "Popup_Title_Level", "Level {0}", "레벨 {0}" },
            new[] { "Popup_Button_FBLogin", "Connect", "연결하기" },
            new[] { "Popup_Button_FBLogout", "Log out", "로그아웃" },
            new[] { "Popup_Title_Item_Move", "Move +3", "무브 +3" },
            new[] { "Popup_Title_Item_UFO", "UFO", "UFO" },
            new[] { "Popup_Title_Item_TURTLE", "Turtle", "거북이" },
            new[] { "Popup_Description_Item_Inducement_02", "Start the level with {0}!", "{0}(으)로 시작해 보세요!" },
            new[] { "Popup_Title_Item_PunchGun", "Punch Gun", "펀치건" },
            new[] { "Popup_Description_Item_PunchGun", "Removes one block.", "블록 하나를 없애요." },
            new[] { "Popup_Title_Item_SandShovel", "Sand Shovel", "모래삽" },
            new[] { "Popup_Description_Item_SandShovel", "Removes a row.", "한 줄을 없애요." },
            new[] { "Popup_Title_Item_Dart", "Cross Dart", "크로스 다트" },
            new[] { "Popup_Description_Item_Dart", "Removes a cross.", "십자로 없애요." },
            new[] { "Popup_Title_Item_NetGun", "Net Gun", "그물총" },
            new[] { "Popup_Description_Item_NetGun", "Removes one colour.", "한 색을 없애요." },
            new[] { "Popup_Title_Item_Scissors", "Scissors", "가위" },
            new[] { "Popup_Description_Item_Scissors", "Cuts an obstacle.", "장애물을 잘라요." },
            new[] { "Push_Description_Local_End_24Hour", "Milo and Bunny are waiting for you! {0}", "마일로와 버니가 기다려요! {0}" },
            new[] { "Push_Description_Local_End_48Hour", "Bunny misses you! Come back and play! {0}", "버니가 보고 싶어해요! {0}" },
            new[] { "Push_Description_Local_End_72Hour", "Milo misses you! Hurry back! {0}", "마일로가 보고 싶어해요! {0}" },
            new[] { "Popup_Description_Month_Abbreviation_01", "Jan", "1월" },
            new[] { "Popup_Description_Month_Abbreviation_02", "Feb", "2월" },
            new[] { "Popup_Description_Month_Abbreviation_03", "Mar", "3월" },
            new[] { "Popup_Description_Month_Abbreviation_04", "Apr", "4월" },
            new[] { "Popup_Description_Month_Abbreviation_05", "May", "5월" },
            new[] { "Popup_Description_Month_Abbreviation_06", "Jun", "6월" },
            new[] { "Popup_Description_Month_Abbreviation_07", "Jul", "7월" },
            new[] { "Popup_Description_Month_Abbreviation_08", "Aug", "8월" },
            new[] { "Popup_Description_Month_Abbreviation_09", "Sep", "9월" },
            new[] { "Popup_Description_Month_Abbreviation_10", "Oct", "10월" },
            new[] { "Popup_Description_Month_Abbreviation_11", "Nov", "11월" },
            new[] { "Popup_Description_Month_Abbreviation_12", "Dec", "12월" },
            new[] { "Common_Button_CLAIM", "Claim", "받기" },
            new[] { "Common_Title_Share_Function_Normal_01", "Share", "공유하기" },
            new[] { "Common_Description_Share_Function_Normal_01", "Come and play Hexa Puzzle with me!", "나와 함께 헥사 퍼즐을 플레이해요!" },
            new[] { "Popup_Button_Invite_Friends", "Invite Friends", "친구 초대" },
            new[] { "Popup_Title_Segment_Sale_Free", "Free Gift", "무료 선물" },
            new[] { "Popup_Button_Segment_Sale_Free", "Claim", "받기" },
            new[] { "Popup_Title_Segment_Sale_Exclusive_Offer", "Exclusive Offer", "특별 제안" },
            new[] { "Popup_Button_Segment_Sale_Exclusive_Offer", "Buy", "구매하기" },
            new[] { "Popup_Title_Toy_Bundle", "Toy Bundle", "토이 번들" },
            new[] { "Popup_Title_Super_Bundle", "Super Bundle", "슈퍼 번들" },
            new[] { "Popup_Title_Mega_Bundle", "Mega Bundle", "메가 번들" },
            new[] { "Popup_Title_Giant_Bundle", "Giant Bundle", "자이언트 번들" },
            new[] { "Popup_Title_Legendary_Bundle", "Legendary Bundle", "레전더리 번들" },
            new[] { "Popup_Description_RewardAd_Quest_Medal", "Watch an ad for coins: +{0}", "광고 보고 코인 +{0}" },
            new[] { "Popup_Description_RewardAd_Heart", "You got a life!", "하트를 받았어요!" },
            new[] { "Popup_Description_RewardAd_Coin", "You got coins!", "코인을 받았어요!" },
            new[] { "Popup_Description_RewardAd_Item", "You got {0}!", "{0}을(를) 받았어요!" },
            new[] { "Popup_Description_RewardAd_Exhausted", "No more ads for now. Please come back later!", "지금은 광고가 없어요. 나중에 다시 와 주세요!" },
            new[] { "Popup_Description_CM_Reward_Boomerang", "Boomerang", "부메랑" },
            new[] { "Popup_Description_CM_Reward_Rocket", "Rocket", "로켓" },
            new[] { "Popup_Description_CM_Reward_TNT", "TNT", "TNT" },
            new[] { "Popup_Description_Fail_Hard_Level_Balloon_1", "So close! Try once more!", "거의 다 왔어요! 한 번 더!" },
            new[] { "Popup_Description_Fail_Hard_Level_Balloon_2", "Don't give up now!", "포기하지 마세요!" },
            new[] { "Popup_Description_Fail_Hard_Level_Balloon_3", "Just a few more moves!", "몇 번만 더 움직이면 돼요!" },
            new[] { "Popup_Description_Gacha_5Free_Explain", "{0} more draws for a free draw!", "{0}번 더 뽑으면 무료 뽑기!" },
            new[] { "Popup_Description_Gacha_5Free_Now_Availiable", "A free draw is ready!", "무료 뽑기를 할 수 있어요!" },
            new[] { "Popup_Description_Hardware_Share_Message_Successive_Success", "Clear streak: {0}!", "연속 클리어 {0}회!" },
            new[] { "Popup_Description_Hardware_Share_Message_Success_After_Failure", "Cleared after {0} tries!", "{0}번 도전 끝에 클리어!" },
            new[] { "Popup_Description_Hardware_Share_Message_Success_Last_Move", "Cleared on the last move!", "마지막 무브로 클리어!" },
            new[] { "Popup_Description_League_Tier_Beginner", "Beginner", "비기너" },
            new[] { "Popup_Description_League_Tier_Bronze", "Bronze", "브론즈" },
            new[] { "Popup_Description_League_Tier_Silver", "Silver", "실버" },
            new[] { "Popup_Description_League_Tier_Gold", "Gold", "골드" },
            new[] { "Popup_Description_League_Tier_Sapphire", "Sapphire", "사파이어" },
            new[] { "Popup_Description_League_Tier_Up", "You moved up to {0}!", "{0} 리그로 올라갔어요!" },
            new[] { "Popup_Description_League_Tier_Stay", "You stay in {0}.", "{0} 리그에 남았어요." },
            new[] { "Popup_Description_League_Tier_Down", "You moved down to {0}.", "{0} 리그로 내려갔어요." },
            new[] { "Popup_Description_WelcomeBack_Login_D7+_Day", "Day {0}", "{0}일차" },
            new[] { "Outgame_Description_Joyce_DMisson_1", "Daily mission {0} done ", "일일 미션 {0} 완료 " },
            new[] { "Outgame_Description_Joyce_DMisson_2", "Daily mission {0} done ", "일일 미션 {0} 완료 " },
            new[] { "Outgame_Description_Joyce_DMisson_3", "Daily mission {0} done ", "일일 미션 {0} 완료 " },
            new[] { "Tutorial_Level3_1", "Match three blocks of one colour to pop them!", "같은 색 블록 세 개를 맞춰 터뜨려요!" },
            new[] { "Tutorial_Level3_2", "Move this block to make a match!", "이 블록을 움직여 맞춰 보세요!" },
            new[] { "Tutorial_Description_Catch_Bunny_Joyce_Telling_2_level7", "Let's catch Bunny with quests!", "퀘스트로 버니를 잡아요!" },
            new[] { "Tutorial_Description_Catch_Bunny_Bunny_Telling_2_level17", "Catch me if you can!", "나를 잡아 봐요!" },
            new[] { "Tutorial_Description_Catch_Bunny_Bunny_Telling_3_level17", "Finish the quests to catch me!", "퀘스트를 끝내면 나를 잡을 수 있어요!" },
            new[] { "Push_Title_Free_Gacha_Forget", "Free draw", "무료 뽑기" },
            new[] { "Push_Description_Free_Gacha_Forget", "Your free draw is waiting!", "무료 뽑기가 기다리고 있어요!" },
            new[] { "Push_Title_Free_Gacha_Recharge_Complete", "Free draw ready", "무료 뽑기 준비 완료" },
            new[] { "Push_Description_Free_Gacha_Recharge_Complete", "Your free draw is ready again!", "무료 뽑기가 다시 준비됐어요!" },
            new[] { "Push_Description_League_Started", "A new league has started!", "새 리그가 시작됐어요!" },
            new[] { "Push_Description_League_Inducement", "Play now and climb the league!", "지금 플레이하고 리그 순위를 올리세요!" },
            new[] { "Push_Description_League_Ended", "The league has ended! See your reward!", "리그가 끝났어요! 보상을 확인하세요!" },
            new[] { "Push_Description_Local_End_4Hour", "Your friends are waiting for you! {0}", "친구들이 기다려요! {0}" },
            new[] { "Push_Description_Local_Quest_Reward", "Your quest reward is ready! {0}", "퀘스트 보상이 준비됐어요! {0}" },
        };

        public LanguagePacks(string folder)
        {
            JArray en = new JArray();
            JArray ko = new JArray();
            for (int i = 0; i < BuiltIn.Length; i++)
            {
                en.Add(new JArray(i + 1, BuiltIn[i][0], BuiltIn[i][1]));
                ko.Add(new JArray(i + 1, BuiltIn[i][0], BuiltIn[i][2]));
            }
            Set("en", en.ToString(Newtonsoft.Json.Formatting.None));
            Set("ko", ko.ToString(Newtonsoft.Json.Formatting.None));

            // packs kept in the data folder (language/<code>.txt) replace the built-in ones
            string dir = Path.Combine(folder, "language");
            if (Directory.Exists(dir))
            {
                foreach (string file in Directory.GetFiles(dir, "*.txt"))
                {
                    Set(Path.GetFileNameWithoutExtension(file), File.ReadAllText(file));
                }
            }
        }

        /// <summary>Puts a pack in place; its version goes up by one.</summary>
        public void Set(string code, string json)
        {
            JToken.Parse(json);
            packs[code] = json;
            int version;
            versions.TryGetValue(code, out version);
            versions[code] = version + 1;
        }

        public string Get(string code)
        {
            string json;
            return packs.TryGetValue(code, out json) ? json : null;
        }

        /// <summary>The check_language "lang" object: {"lang_en_ver": "1", ...} (versions as strings).</summary>
        public JObject Versions()
        {
            JObject result = new JObject();
            foreach (KeyValuePair<string, int> pair in versions)
            {
                result["lang_" + pair.Key + "_ver"] = pair.Value.ToString();
            }
            return result;
        }
    }
}
