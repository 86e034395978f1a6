using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// The Lobby part of the start's scene list and prefab table.
public static partial class Scenes
{
    static void AddLobby()
    {
        // the stage map is in the scene beside the lobby's UI (MiniMap is the lobby's "map")
        Scene("Lobby", "StageManager", "Lobby");
        SceneSetup("Lobby", WireLobby);
        // the league grade icons of the lobby's league button
        Length("Lobby.leagueIconGradeObj", 4);
        // each stage panel has ten landmark pivots (two per stage preset)
        Length("Stage.listPivots", 10);

        // the stage map's pool objects
        Prefab("Levelball", "LevelBall");
        Prefab("FX_PictureB", "UserPicture");
        Prefab("FriendPicture", "FriendsPicture");
        Prefab("FX_ComingSoon", "Animator");

        // the level info popup: up to four goals; each booster's remaining count is a badge image with its number;
        // the friends' ranking rows
        Length("UILevelInfo.listGoals", 4);
        Prefab("LevelInfoPopup", "uiLevelInfo/uiBoosterMove3/goRemainCount:Image", "uiLevelInfo/uiBoosterUFO/goRemainCount:Image",
            "uiLevelInfo/uiBoosterTurtle/goRemainCount:Image", "friendRankView/PrefabItemsFriendRanking:ListItemsFriendRank",
            "LevelInfoPopup", "PopupTween");
        // each level kind (normal, hard, crown) has its own frame with its title
        PrefabSetup("LevelInfoPopup", go =>
        {
            ToyParty.UI.UILevelInfo info = go.GetComponent<LevelInfoPopup>().uiLevelInfo;
            foreach (string kind in new[] { "Normal", "Hard", "Crown" })
            {
                var title = (Component)LobbyField(info, kind == "Normal" ? "txtTitle" : kind == "Hard" ? "txtTitleHardLevel" : "txtTitleChampLevel");
                title.transform.SetParent(((GameObject)LobbyField(info, "go" + kind + "LevelPivot")).transform, false);
            }
        });

        // options: the share button, the language list (a toggle, a lock and a check mark per language)
        Prefab("OptionPopup", With(ShareButton("shareButtonScript"), "OptionPopup", "PopupTween"));
        foreach (string list in new[] { "langToggles", "langCodes", "listLocks", "listCheck" })
            Length("OptionPopup." + list, 2);
        PrefabSetup("OptionPopup", go =>
        {
            OptionPopup options = go.GetComponent<OptionPopup>();
            options.langCodes = new List<LocaleManager.LOCALE_CODE> { LocaleManager.LOCALE_CODE.en, LocaleManager.LOCALE_CODE.ko };
            SetLobbyKey(options, "strID_FBLogin", "Popup_Button_FBLogin");
            SetLobbyKey(options, "strID_FBLogout", "Popup_Button_FBLogout");
        });

        // the in-game options: the level's title; the five balls of a treasure map's progress
        foreach (string list in new[] { "ClearBallObject", "NoneClearBallObject", "ClearCheckObject" })
            Length("InGameOptionPopup." + list, 5);
        PrefabSetup("InGameOptionPopup", go => SetLobbyKey(go.GetComponent<InGameOptionPopup>(), "strID_Level", "Popup_Title_Level"));

        // the item shop: the pictures of the three start boosters, where the bought items fly from (one per bundle)
        Length("LobbyItemShopPopup.ItemImage", 3);
        Length("LobbyItemShopPopup.fromPositions", 3);
        PrefabSetup("LobbyItemShopPopup", go => SetBoosterNameKeys(go.GetComponent<LobbyItemShopPopup>(), "Move", "UFO", "TURTLE"));
        foreach (string popup in new[] { "LobbyItemRecommedPopup", "InGameItemRecommedPopup" })
        {
            Length(popup + ".itemImage", 3);
            Length(popup + ".fromPositions", 3);
            PrefabSetup(popup, go => SetBoosterNameKeys(go.GetComponent(GameAssembly.GetType(popup)), "Move", "UFO", "TURTLE"));
        }
        // the in-game tools a level unlocks: punch gun, sand shovel, cross dart, net gun, scissors
        Length("ItemUnLockPopup.itemImage", 5);
        PrefabSetup("ItemUnLockPopup", go =>
        {
            foreach (string tool in new[] { "PunchGun", "SandShovel", "Dart", "NetGun", "Scissors" })
            {
                SetLobbyKey(go.GetComponent<ItemUnLockPopup>(), "strID_" + tool + "Name", "Popup_Title_Item_" + tool);
                SetLobbyKey(go.GetComponent<ItemUnLockPopup>(), "strID_" + tool + "Desc", "Popup_Description_Item_" + tool);
            }
        });
    }

    // The stage map as the scene holds it: three stage panels on the scroll view's content, each with its fifteen
    // level ball places (the stage reads their places once and puts pooled balls there).
    static void WireLobby()
    {
        StageManager stageManager = Object.FindObjectOfType<StageManager>();
        StageRectOcclusion occlusion = stageManager.stageRectOcclusion;
        if (occlusion.content != null && occlusion.content != stageManager.stageScroll.content)
            Object.DestroyImmediate(occlusion.content.gameObject);
        occlusion.content = stageManager.stageScroll.content;
        for (int n = 0; n < 3; n++)
        {
            var stage = new GameObject("Stage" + (n + 1)).AddComponent<Stage>();
            stage.transform.SetParent(occlusion.content, false);
            occlusion.stages.Add(stage);
            LeaveEmpty(stage.gameObject, "myPicture");
            Transform balls = Child(stage.transform, "LevelBalls");
            for (int i = 0; i < 15; i++)
                Child(balls, "place" + (i + 1));
        }
        // set while the map runs, empty in the scene
        LeaveEmpty(stageManager.gameObject, "myPicture");
        // the mini map's slot rows
        MiniMap map = Object.FindObjectOfType<MiniMap>();
        map.height = 150f;
        // the life counter's text when the lives are full
        SetLobbyKey(Singleton<LifeManager>.Instance, "strID_Full", "Lobby_Text_Life_Full");
        // how many hearts, coins and items fly to their counters, and how fast (the game's variables asset)
        GameVariables variables = Singleton<LocalDataManager>.Instance.var;
        if (variables.EarnAroundRadius == 0f)
        {
            variables.EarnAroundRadius = 30f;
            variables.EarnAroundTime = 0.3f;
            variables.EarnMoveToTime = 0.5f;
            variables.EarnHeartScaleLobby = variables.ItemShopScaleLobby = 1f;
            variables.ItemShopMoveSpeed = 0.5f;
            variables.EarnHeartShop = new CountValuePair { count = 5, time = 0.5f };
            for (int i = 0; i < variables.ItemShop.Length; i++)
                variables.ItemShop[i] = new CountValuePair { count = i == 0 ? 1 : 5 * i, time = 0.5f };
        }
    }

    static object LobbyField(object owner, string field)
    {
        return owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner);
    }

    // A serialized string the editor set (a locale key), when the object has none.
    static void SetLobbyKey(object owner, string field, string value)
    {
        FieldInfo info = owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (string.IsNullOrEmpty(info.GetValue(owner) as string))
            info.SetValue(owner, value);
    }

    // The locale keys of the three start boosters' names (strID_Move_Name, strID_UFO_Name, strID_TURTLE_Name).
    static void SetBoosterNameKeys(object popup, params string[] names)
    {
        foreach (string name in names)
            SetLobbyKey(popup, "strID_" + name + "_Name", "Popup_Title_Item_" + name);
    }
}
