using System;
using UnityEngine;

// The Events part of the start's prefab table: treasure map, league, contests, AWS challenge, quests.
public static partial class Scenes
{
    static void AddEvents()
    {
        // The treasure map's manager is in the lobby scene: five level balls (flag, picture, number) and the reward
        // boxes of one to five rewards.
        sceneSetups.TryGetValue("Lobby", out Action lobbySetup);
        SceneSetup("Lobby", () =>
        {
            lobbySetup?.Invoke();
            new GameObject("TreasureboxManager").AddComponent<TreasureboxManager>();
        });
        foreach (string field in new[] { "LevelTransforms", "TLevelImage", "LevelText", "FlagObject", "GoldRewardObject" })
            Length("TreasureboxManager." + field, 5);
        Length("TreasureboxManager.SilverRewardObject", 3);
        Length("TreasureboxManager.CompleteObject", 2);
        for (int n = 1; n <= 5; n++)
        {
            Length("TreasureboxManager.GoldRewardImage" + n, n);
            Length("TreasureboxManager.GoldRewardText" + n, n);
            if (n <= 3)
            {
                Length("TreasureboxManager.SilverRewardImage" + n, n);
                Length("TreasureboxManager.SilverRewardText" + n, n);
            }
        }
        // the five progress balls of the treasure level popups
        foreach (string field in new[] { "ClearBallObject", "NoneClearBallObject", "ClearCheckObject", "TreasureIconObj" })
            foreach (string popup in new[] { "TreasureBoxLevelInfoPopup", "LevelTreasureClearPopup", "LevelTreasureFailPopup", "TreasureContinuePopup" })
                Length(popup + "." + field, 5);
        // the reward popups: the reward info's five reward places, the treasure reward's one to five rewards
        foreach (string field in new[] { "Objx", "ObjImg", "ObjText" })
            Length("TreasureRewardInfoPopup." + field, 5);
        Length("TreasureRewardInfoPopup.ItemImages", 2);
        Length("TreasureRewardPopup.IconAniObject", 5);
        for (int n = 1; n <= 5; n++)
        {
            Length("TreasureRewardPopup.IconImages" + n, n);
            Length("TreasureRewardPopup.IconText" + n, n);
        }

        // League: the ranking popup's rows are copies of its user item, the tier names carry an outline; the
        // inform popup's pages are MainBG's children (the first page has four parts).
        Prefab("LeagueRankingPopup", "userItem:UserItem", "highLightObj:UserItem",
            "bronzeText:Text", "bronzeText:BetterOutline", "silverText:Text", "silverText:BetterOutline",
            "goldText:Text", "goldText:BetterOutline", "SaphireText:Text", "SaphireText:BetterOutline",
            "LeagueRankingPopup", "PopupTween");
        Prefab("LeagueInformPopup", "MainBG/0/0:", "MainBG/0/1:", "MainBG/0/2:", "MainBG/0/3:", "MainBG/1:", "MainBG/2:",
            "LeagueInformPopup", "PopupTween");
        Length("LeagueInformPopup.LeagueInfoButton", 2);

        // Quests: three quest rows (slider, texts, buttons, reward animations); the medal flight carries its icon.
        foreach (string field in new[] { "QuestObj", "CompleteQuestObj", "QuestSlider", "NewObj", "CompletGuageObj", "QuestInfoImage",
            "RewardInfoImage", "RewardInfoText", "RewardInfoBuffText", "GuageInfoText", "QuestDescriptionText", "RemainTimeText",
            "QuestButtonText", "ClaimButtonText", "GoButtonObj", "ClaimButtonObj", "QuestRewardAni", "MedalAni_A", "aniSpr",
            "RewardvedioObj", "RewardvedioTimeText", "CancelObject", "CancelRewardObject", "BonusTagObject", "effectStartPos" })
            Length("QuestPopup." + field, 3);
        Length("QuestPopup.coinImage", 2);
        Length("QuestPopup.tutoImages", 2);
        Prefab("QuestPopup", "MedalAni_B[0]/Icon_Medal:Image", "MedalAni_B[1]/Icon_Medal:Image", "MedalAni_B[2]/Icon_Medal:Image",
            "QuestPopup", "PopupTween");
        Length("QuestPopup.MedalAni_B", 3);
        // the popup that asks before a quit loses the play's quest progress: up to three quest slots on three rows
        foreach (string field in new[] { "heightByRow", "aryHorizontalLayout", "aryQuestSlot", "aryImgQuestIcon", "aryTxtQuestNum", "aryBoosterStep" })
            Length("QuestContinuePopup." + field, 3);
        // the level clear popup lists the quests that play moved, one copy of its quest slot each
        prefabs["LevelClearPopup"] = With(prefabs["LevelClearPopup"], "QuestSlotItem:ClearQuestSlot");
    }
}
