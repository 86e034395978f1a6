using System.Collections.Generic;
using System.Linq;

// The Social part of the start's prefab table: Facebook, rankings, invites, messages and lives, share.
// A prefab's children are listed before its popup class, so that the popup's references find them made.
public static partial class Scenes
{
    static void AddSocial()
    {
        // the lobby fetches the received messages while it is open
        scenes["Lobby"] = scenes["Lobby"].Concat(new[] { "MessageFetcher" }).ToArray();

        // rankings: three tabs (crystal, gold, level), each with the user's own row and a row to copy
        var ranking = new List<string>();
        foreach (string tab in new[] { "viewCrystalTab", "viewGoldTab", "viewLevelTab" })
        {
            ranking.Add("uiRanking/" + tab + "/MyBottomRankingInfo:ItemsAllRanking");
            ranking.Add("uiRanking/" + tab + "/PrefabItemsFriendRanking:ItemsAllRanking");
            ranking.Add("~uiRanking/" + tab + "/PrefabItemsFriendRanking");
        }
        ranking.AddRange(ShareButton("shareButtonScript"));
        Prefab("RankingPopup", With(ranking.ToArray(), "RankingPopup", "PopupTween"));

        // friend lists and messages: a row to copy for each one
        string[] inviteRow = { "PrefabItemsInviteFriends:InviteListItem", "~PrefabItemsInviteFriends" };
        Prefab("InvitePopup", With(inviteRow, "InvitePopup", "PopupTween"));
        Prefab("InGameInvitePopup", With(inviteRow, "InGameInvitePopup", "PopupTween"));
        Prefab("AskLifePopup", With(inviteRow, "AskLifePopup", "PopupTween"));
        Prefab("InGameAskLifePopup", With(inviteRow, "InGameAskLifePopup", "PopupTween"));
        Prefab("SendLifePopup", "PrefabItemsSendLife:SendLifeItem", "~PrefabItemsSendLife", "SendLifePopup", "PopupTween");
        Prefab("MessagePopup", With(ShareButton("shareButtonScript"), "PrefabItemsMessages:MessageItem", "~PrefabItemsMessages", "MessagePopup", "PopupTween"));
        Prefab("InGameMessagePopup", "PrefabItemsMessages:MessageItem", "~PrefabItemsMessages", "InGameMessagePopup", "PopupTween");
        // a message row says what the friend asked for or sent
        foreach (string box in new[] { "MessagePopup", "InGameMessagePopup" })
            PrefabSetup(box, go =>
            {
                MessageItem row = go.GetComponentInChildren<MessageItem>(true);
                SetLobbyKey(row, "strID_LifeRequest", "Popup_Description_Message_Box_Life_Reques_Api_Script");
                SetLobbyKey(row, "strID_LifeReceive", "Popup_Description_Message_Box_Life_Send_Api_Script");
            });

        // the level info popup's friend list (its prefab is in the Lobby part): the row it copies is not shown itself;
        // the button under the list signs in to Facebook or opens the invites
        prefabs["LevelInfoPopup"] = With(prefabs["LevelInfoPopup"], "~friendRankView/PrefabItemsFriendRanking", "friendRankView/FBButton:ListFBButton");

        // share buttons
        Prefab("InviteFriendsPopup", With(ShareButton("shareButtonScript"), "InviteFriendsPopup", "PopupTween"));
        Prefab("ShareIntroPopup", With(ShareButton("shareButtonScript"), "ShareIntroPopup", "PopupTween"));
    }

    // UIShareButton finds its icons and text by name and listens to its own Button.
    static string[] ShareButton(string path)
    {
        return new[] { path + "/Icon_share_IOS:", path + "/Icon_share_AOS:", path + "/Icon_coin:", path + "/Text_share:Text", path + ":Button", path + ":UIShareButton" };
    }
}
