using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

// The GamePlay part of the start's scene list and prefab table.
public static partial class Scenes
{
    static void AddGamePlay()
    {
        // The in-game managers live in the scene (gone with it). A root is made before the roots whose Awake
        // reaches it, as Unity has every scene object before any Awake runs.
        Scene("GamePlay", "TimelineManager", "UIManager", "SlideManager", "GoalManager", "ScoreManager", "MoveManager",
            "HintManager", "ShuffleManager", "SwapAbleManager", "MatchManager", "DestroyManager", "DropManager",
            "InputManager", "TutorialManager", "ClearManager", "ItemUsePopup", "GamePlay", "GameManager", "CreateManager");
        SceneSetup("GamePlay", WireGamePlay);
        // blocks the managers hold while playing: empty in the scene
        Empty("GameManager.pogoObject");
        Empty("DropManager.blockdata");
        // the finale cannon's controller: moving in ends shooting-ready, moving out ends idle
        Animator.TriggerStates["MoveIn"] = "IDLE_SHOOT";
        Animator.TriggerStates["MoveOut"] = "IDLE";
        // The five UIManager item arrays share one length, 4, so one index reaches each of them.
        Length("UIManager.ItemButton", 4);
        Length("UIManager.ItemObject", 4);
        Length("UIManager.UnlockObject", 4);
        Length("UIManager.UnlockImageObject", 4);
        Length("UIManager.unlockText", 4);
        Length("ScoreManager.leagueMedalFx", 3);
        Length("TutorialManager.charImage", 6);
        Length("GameManager.SubBlocks", 5);
        Length("GameManager.SubTiles", 5);
        // the item shop opened from the board's item buttons: an image per item, the three bundles' start points
        Length("ItemShopPopup.InGameTutoObjects", 5);
        Length("ItemShopPopup.ItemImage", 8);
        Length("ItemShopPopup.fromPositions", 3);
        // Three entries, as fromPositions has: one per bundle.
        Length("GameVariables.ItemShop", 3);
        // the names of the items it sells: the three boosters, as the lobby's shop has them, and the five in-game tools
        PrefabSetup("ItemShopPopup", go =>
        {
            ItemShopPopup shop = go.GetComponent<ItemShopPopup>();
            SetBoosterNameKeys(shop, "Move", "UFO", "TURTLE");
            SetLobbyKey(shop, "strID_PUNCH_Name", "Popup_Title_Item_PunchGun");
            SetLobbyKey(shop, "strID_SHOVEL_Name", "Popup_Title_Item_SandShovel");
            SetLobbyKey(shop, "strID_DART_Name", "Popup_Title_Item_Dart");
            SetLobbyKey(shop, "strID_NETGUN_Name", "Popup_Title_Item_NetGun");
            SetLobbyKey(shop, "strID_SCISSORS_Name", "Popup_Title_Item_Scissors");
        });

        // Blocks: the HexaObject with its attribute, move controller and selector on one object, its sprites on
        // children, a collider for InputManager's raycasts.
        string[] block = { "HexaObjectAttribute", "HexaObjectMoveController", "HexaObject", "IdleObj:SpriteRenderer", "BlockFXObject:Animator", "BoxCollider2D" };
        // obstacle carries neither selector. Both fields take the '!' mark that Normal_Block and
        // Special_Block give to the one they lack.
        string[] obstacle = With(block, "!normalBlockSelector", "!specialBlockSelector");
        Prefab("Normal_Block", With(block, "NormalBlockSelector", "!specialBlockSelector"));
        Prefab("Special_Block", With(block, "SpecialBlockSelector", "!normalBlockSelector"));
        Prefab("LegoBlcok", With(obstacle, "Lego_Block"));
        Prefab("JackBlock", With(obstacle, "PierotBlock"));
        Prefab("PackBlock", With(obstacle, "PackBlock"));
        Prefab("Cushion", With(obstacle, "Cushion_Block"));
        Prefab("ButtonBlcok", With(obstacle, "ButtonBlock"));
        Prefab("JandiBlock", With(obstacle, "Jandi_Block"));
        Prefab("Bringdown", obstacle);
        Prefab("BackgroundTile", "TileObjectAttribute", "TileObject", "IdleObj:SpriteRenderer", "MiddleObj:SpriteRenderer");

        // Effects: the special blocks' creation and firing animations, the animated obstacle and item effects,
        // the collect flight (a "Block" sprite), the score number.
        foreach (string fx in new[] { "FX_Block2x2", "FX_BlockRocket", "FX_BlockRocketCombi", "FX_BlockTNT", "FX_BlockWild" })
            Prefab(fx, "SpecialAniControl", "Animator");
        foreach (string fx in new[] { "FX_Button", "FX_Dart", "FX_JackInTheBox", "FX_NetGun", "FX_PunchGun", "FX_SandTile",
            "FX_Slime", "FX_WoodBlock" })
            Prefab(fx, "Animator");
        foreach (string fx in new[] { "FX_BlockCollect", "FX_Bringdown", "FX_ToyShove" })
            Prefab(fx, "Animator", "Block:SpriteRenderer");
        Prefab("FX_Rope", "Animator", "Block:SpriteRenderer", "Rope:SpriteRenderer");
        Prefab("FX_PaperPlane", "PaperPlane:SpriteRenderer");
        Prefab("FX_Score", "Icon_Score:Image");
        Prefab("TileObject", "Sand:Animator");
        Prefab("Num_Score_Easy", "EasyFontTextMesh");
        Prefab("Icon_Finger", "SpriteRenderer");
        Prefab("FX_DummyBlock", "SpriteRenderer");
        Prefab("FX_BlockSpecialGlow", "Animator");
        Prefab("FX_OneTryInGame", "FxOneTryBooster");

        // Popups of the level's end: the score frames' texts are their third (and sixth) children.
        Prefab("LevelClearPopup", "LevelClearPopup", "PopupTween", "frameInlcudeLeague/0:", "frameInlcudeLeague/1:",
            "frameInlcudeLeague/2:Text", "frameInlcudeLeague/3:", "frameInlcudeLeague/4:", "frameInlcudeLeague/5:Text",
            "frameNoLeague/0:", "frameNoLeague/1:", "frameNoLeague/2:Text",
            "friendRankView/PrefabItemsFriendRanking:ListItemsFriendRank");
        Prefab("LevelFailPopup", "LevelFailPopup", "PopupTween", "friendRankView/PrefabItemsFriendRanking:ListItemsFriendRank");
        // the level's title on the end popups
        PrefabSetup("LevelClearPopup", go => SetLobbyKey(go.GetComponent<LevelClearPopup>(), "strID_Level", "Popup_Title_Level"));
        PrefabSetup("LevelFailPopup", go => SetLobbyKey(go.GetComponent<LevelFailPopup>(), "strID_Level", "Popup_Title_Level"));
    }

    /// <summary>
    /// Builds a new array and leaves list as it was, so block and obstacle can be extended again
    /// for each prefab: 6 entries plus 2 give 8.
    /// </summary>
    static string[] With(string[] list, params string[] more)
    {
        var all = new List<string>(list);
        all.AddRange(more);
        return all.ToArray();
    }

    // What the scene holds wired in the editor: the board's parents are GameManager's block and tile objects.
    static void WireGamePlay()
    {
        GameManager gameManager = Object.FindObjectOfType<GameManager>();
        CreateManager createManager = Object.FindObjectOfType<CreateManager>();
        // GameManager and CreateManager must both be in the scene, or FindObjectOfType returns
        // null and this line throws.
        createManager.Blocks = gameManager.BlocksObject.transform;
        createManager.backgroundTiles = gameManager.TilesObject.transform;
        // the animated and drawn parts the managers get components of
        UIManager ui = Object.FindObjectOfType<UIManager>();
        // Add reuses a component already there, so a second setup does not stack a second
        // Animator.
        Add<Animator>(ui.object1);
        // the tutorial window and the item popup are kept with their Switch off until shown, as a popup's prefab is
        Object.FindObjectOfType<TutorialManager>().Switch.SetActive(false);
        Object.FindObjectOfType<ItemUsePopup>().Switch.SetActive(false);
        // the prefabs the game's helper object hands to the pools
        GameUtils utils = GameUtils.Instance;
        utils.PREFAB_DUMMY_BLOCK = PrefabOf(utils.PREFAB_DUMMY_BLOCK, "FX_DummyBlock");
        utils.PREFAB_BLOCK_SPECIAL_GLOW = PrefabOf(utils.PREFAB_BLOCK_SPECIAL_GLOW, "FX_BlockSpecialGlow");
        utils.PREFAB_ONE_TRY_IN_GAME = PrefabOf(utils.PREFAB_ONE_TRY_IN_GAME, "FX_OneTryInGame");
        // the tutorial's character names
        TutorialManager tutorial = Object.FindObjectOfType<TutorialManager>();
        SetLobbyKey(tutorial, "strID_Bunny", "Common_Character_Name_Bunny");
        SetLobbyKey(tutorial, "strID_Teddy", "Common_Character_Name_Teddy");
    }

    // A prefab reference of a scene object: the table's prefab in place of the blank placeholder child.
    static Transform PrefabOf(Transform current, string prefabName)
    {
        // A reference already named as the prefab is kept, so WireGamePlay can run again without
        // reloading. Otherwise the placeholder child is destroyed at once and the loaded prefab's
        // transform takes its place. Resources.Load gives null for a name not under Resources, and
        // .transform then throws.
        if (current != null && current.name == prefabName)
            return current;
        if (current != null)
            Object.DestroyImmediate(current.gameObject);
        return Resources.Load<GameObject>(prefabName).transform;
    }

    static T Add<T>(GameObject go) where T : Component
    {
        T component = go.GetComponent<T>();
        return component != null ? component : go.AddComponent<T>();
    }

    // ---- show: the board of the level being played ----

    static readonly string Colours = "0ROYGBPK";

    static string Cell(HexaObject block)
    {
        HexaObjectAttribute a = block.hexaObjectAttribute;
        // Colours is indexed by colorType: 0 prints '0', 1 prints R, up to 7 for K. A value
        // outside 0 to 7 prints '-'.
        string colour = (int)a.colorType >= 0 && (int)a.colorType < Colours.Length ? Colours[(int)a.colorType].ToString() : "-";
        string s;
        // Only the obstacles listed here replace the block code. Any other obstacle type falls
        // through to the block type and its colour.
        switch (a.obstacleType)
        {
            case HexaObjectDefine.ObstacleType.WoodBlock: s = "Wd"; break;
            case HexaObjectDefine.ObstacleType.JackInTheBox: s = "Jk"; break;
            case HexaObjectDefine.ObstacleType.TeddyBear: s = "Td"; break;
            case HexaObjectDefine.ObstacleType.Shield: s = "Sh"; break;
            case HexaObjectDefine.ObstacleType.ButtonBlock: s = "Bt"; break;
            case HexaObjectDefine.ObstacleType.BringDown_1: s = "Bd"; break;
            case HexaObjectDefine.ObstacleType.Bunny: s = "Bn"; break;
            default:
                switch (a.blockType)
                {
                    case HexaObjectDefine.BlockType.Normal: s = colour; break;
                    case HexaObjectDefine.BlockType.Boomerang: s = "b" + colour; break;
                    case HexaObjectDefine.BlockType.HorizontalRocket: s = "h" + colour; break;
                    case HexaObjectDefine.BlockType.VerticalRocket: s = "v" + colour; break;
                    case HexaObjectDefine.BlockType.TNT: s = "t" + colour; break;
                    case HexaObjectDefine.BlockType.UFO: s = "u"; break;
                    case HexaObjectDefine.BlockType.Fake: s = "f"; break;
                    default: s = "?"; break;
                }
                break;
        }
        string layer = a.obstacleLayerType.ToString();
        // Substring(5) drops the layer name's first five characters: the four letters and the one
        // after them. A layer named like Clay_2 gives c2, and a name of four characters or fewer
        // throws.
        if (layer.StartsWith("Clay")) s += "c" + layer.Substring(5);
        else if (layer.StartsWith("Pack")) s += "p" + layer.Substring(5);
        else if (layer.StartsWith("Jandi")) s += "g" + (block.GetComponent<Jandi_Block>().jandiIndex + 1);
        return s;
    }

    static string GamePlayBoard()
    {
        GameManager gameManager = Object.FindObjectOfType<GameManager>();
        CreateManager createManager = Object.FindObjectOfType<CreateManager>();
        // Null means there is no board to show: a manager is missing from the scene, or
        // TileDataList is null.
        if (gameManager == null || createManager == null || GlobalDataManager.Instance.TileDataList == null)
            return null;
        var sb = new StringBuilder();
        var inv = CultureInfo.InvariantCulture;
        GoalManager goals = Object.FindObjectOfType<GoalManager>();
        sb.Append("board: level " + GameGlobalData.NowPlayLevel + ", moves " + MoveManager.Instance.moveCount
            + ", score " + ScoreManager.Instance.currentScore + ", event " + TimelineManager.Instance.currentEventTypeRxProp.Value
            + ", state " + GameGlobalData.INGAME_STATE + "\ngoals:");
        if (goals != null && goals.collectList != null)
        {
            // Bounded by both collectList and colCount, so lists of different lengths print only
            // the pairs they share.
            for (int i = 0; i < goals.collectList.Count && i < goals.colCount.Length; i++)
            {
                ObjectType t = goals.collectList[i].collectObjectType;
                string what = t.obstacleType != HexaObjectDefine.ObstacleType.None ? t.obstacleType.ToString() : t.colorType + " " + t.blockType;
                sb.Append(" " + what + " " + goals.colCount[i] + " left of " + goals.collectList[i].collectCount + ";");
            }
        }
        sb.AppendLine();
        // the move the hint shows once the player has waited
        HintList hint = HintManager.Instance.nowHintList;
        if (hint != null && hint.moveBlock != null && hint.targetBlock != null)
        {
            HexaObjectAttribute from = hint.moveBlock.hexaObjectAttribute, to = hint.targetBlock.hexaObjectAttribute;
            sb.AppendLine("hint: (" + from.x + "," + from.y + ") <-> (" + to.x + "," + to.y + ")");
        }

        // The board is scanned as 9 by 9. The minimums start past the last index and the maximums
        // below the first, so if maxX is still -1 after the scan, no cell has a tile and only the
        // header lines are returned.
        int minX = 9, maxX = -1, minY = 9, maxY = -1;
        for (int x = 0; x < 9; x++)
            for (int y = 0; y < 9; y++)
                if (createManager.SelectTileData(x, y) != null)
                {
                    minX = Mathf.Min(minX, x); maxX = Mathf.Max(maxX, x);
                    minY = Mathf.Min(minY, y); maxY = Mathf.Max(maxY, y);
                }
        if (maxX < 0)
            return sb.ToString();
        // world point of a cell (tap / drag take world units): the block's place under the board's parent
        Transform parent = createManager.Blocks;
        sb.Append("x:       ");
        for (int x = minX; x <= maxX; x++)
            sb.Append(x.ToString().PadRight(6));
        sb.Append("\nworld x:  ");
        for (int x = minX; x <= maxX; x++)
            sb.Append(parent.TransformPoint(ObjectUtils.Instance.GetPos(x, 0)).x.ToString("0.00", inv).PadRight(6));
        sb.AppendLine();
        for (int y = minY; y <= maxY; y++)
        {
            float worldY = parent.TransformPoint(ObjectUtils.Instance.GetPos(0, y)).y;
            sb.Append("y " + y + " " + worldY.ToString("0.00", inv).PadLeft(6) + "  ");
            for (int x = minX; x <= maxX; x++)
            {
                // Two spaces mark a place with no tile, and a dot marks a tile with no block.
                // Every code is padded to six columns; the longest, such as hRc2, takes four.
                string cell = "  ";
                if (createManager.SelectTileData(x, y) != null)
                {
                    HexaObject block = createManager.SelectBlockData(x, y);
                    cell = block != null ? Cell(block) : ".";
                }
                sb.Append(cell.PadRight(6));
            }
            sb.AppendLine();
        }
        // The legend names the codes Cell writes, so a code added in Cell belongs here too.
        sb.AppendLine("cells: R O Y G B P K colours; h v rocket, t TNT, b boomerang (+colour), u UFO; Wd wood, Jk jack, Td teddy, Sh shield, Bt button, Bd bring-down, Bn bunny; c p g: clay, pack, grass layer (+step); . empty");
        return sb.ToString();
    }
}
