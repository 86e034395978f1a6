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
            new[] { "Popup_Title_Level_Info", "Level Info", "레벨 정보" },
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
