using UnityEngine;

/// <summary>
/// Holds the sprites and textures that the game swaps at run time (blocks, goals, rewards, map, portraits).
/// The arrays are filled in the inspector; their sizes are the indices the game reads.
/// </summary>
public class ImageManager : Singleton<ImageManager>
{
    /// <summary>
    /// Protected, so no code outside subclasses can call new on it.
    /// </summary>
    protected ImageManager()
    {
    }

    [Header("Blocks")]
    // index = (int)ColorType: 0 colourless/random, 1..7 red..pink
    public Sprite[] NormalBlock = new Sprite[8];
    // ((int)blockType - 2) * 8 + (int)colorType: 0..7 boomerang, 8..15 horizontal rocket, 16..23 vertical rocket, 24..31 TNT; 32 UFO
    public Sprite[] SpecialBlock = new Sprite[33];
    // (int)colorType - 1
    public Sprite[] rocketUpImage = new Sprite[7];
    public Sprite[] rocketDownImage = new Sprite[7];
    public Sprite[] randomBoxImage = new Sprite[7];
    // obstacle steps, by mode index / layer step
    public Sprite[] ButtonBlock = new Sprite[4];
    public Sprite[] LegoBlock = new Sprite[4];
    public Sprite[] JandiImage = new Sprite[5];
    public Sprite[] SpinBlock = new Sprite[2];
    public Sprite[] BubbleFishImage = new Sprite[2];
    public Sprite[] tickImage = new Sprite[4];
    public Sprite[] packImage = new Sprite[5];
    public Sprite[] bubbleImage = new Sprite[1];
    public Sprite BunnyImage;

    [Header("Tiles")]
    public Sprite[] BackGroundTile = new Sprite[8];
    public Sprite[] WarpHole = new Sprite[6];
    public Sprite[] TileFishImage = new Sprite[3];

    [Header("Goals")]
    // 0 wood block, 1 jack in the box, 2 paper plane (splash tile), 3 teddy bear, 4 shield, 5 bring down, 6 middle layer, 7..13 paper plane red..pink
    public Sprite[] GoalUIImage = new Sprite[14];

    [Header("Quest")]
    public Sprite[] questIconImage = new Sprite[36];
    public Sprite[] questRewardImage = new Sprite[9];

    [Header("Rewards / Items")]
    // reward type - 1 (ids 1..13; id 15 uses index 11)
    public Sprite[] TreasureRewardIconImage = new Sprite[13];
    // Goods.Type: 0 heart, 1 coin, 2 medal, 3 move 3, 4 UFO, 5 turtle, 6 punch gun, 7 sand shovel, 8 cross dart, 9 net gun, 10 scissors
    public Sprite[] earnItemImage = new Sprite[11];
    // item id - 1
    public Sprite[] PackageItemImage = new Sprite[15];
    // item id
    public Sprite[] BoosterItemImage = new Sprite[16];
    // AdRewardPopup.RewardType
    public Sprite[] adRewardImage = new Sprite[5];
    public Sprite rewardBox;
    // coin package id - 12
    public Sprite[] CoinPackageImage = new Sprite[5];
    public Sprite[] CoinTagImage = new Sprite[2];
    // GachaPopup.BallImageType
    public Sprite[] GachaBallUpImage = new Sprite[3];
    public Sprite[] GachaBallDownImage = new Sprite[3];
    // WelcomeBackOver7DaysInformPopup.eBoxType
    public Sprite[] WelcomebackRewardBox = new Sprite[2];

    [Header("Lobby")]
    // two backgrounds per stage preset (5 presets)
    public Sprite[] LobbYBackGroundImage = new Sprite[10];
    public Sprite[] TreasureLevelBallImage = new Sprite[2];
    public Sprite[] userFrameImage = new Sprite[3];

    [Header("Portraits")]
    public Sprite defaultPortrait;
    public Texture2D textureDefaultPic;
    // 0 player, 1..9 NPC friends
    public Texture2D[] DummyImage = new Texture2D[10];

    /// <summary>
    /// Goal icon of a collect target (level info, start popup and the in-game goal panel).
    /// </summary>
    public Sprite GetImageName(HexaObjectDefine.BlockType blockType, HexaObjectDefine.ColorType colorType, HexaObjectDefine.ObstacleType obstacleType)
    {
        // An obstacle goal wins over the block type. The colour only matters here for splash
        // tiles.
        if (obstacleType != HexaObjectDefine.ObstacleType.None)
        {
            return GetObstacleGoalImage(obstacleType, colorType);
        }

        int color = (int)colorType;
        // A colour outside the enum falls back to 0, so the row offset below never reaches into
        // the next special-block row.
        if (color < 0 || color >= (int)HexaObjectDefine.ColorType.COLOR_MAX)
        {
            color = 0;
        }

        switch (blockType)
        {
            case HexaObjectDefine.BlockType.Boomerang:
            case HexaObjectDefine.BlockType.HorizontalRocket:
            case HexaObjectDefine.BlockType.VerticalRocket:
            case HexaObjectDefine.BlockType.TNT:
                // Each of these four types owns a row of 8 sprites, so they must be consecutive
                // enum values starting at 2. Example: value 4 with colour 3 gives (4 - 2) * 8 + 3
                // = 19.
                return GetSprite(SpecialBlock, ((int)blockType - 2) * 8 + color);

            case HexaObjectDefine.BlockType.RandomRocket:
                // RandomRocket has no row of its own and uses the horizontal rocket of the same
                // colour.
                return GetSprite(SpecialBlock, ((int)HexaObjectDefine.BlockType.HorizontalRocket - 2) * 8 + color);

            case HexaObjectDefine.BlockType.UFO:
                // UFO is a single colourless sprite after the four rows of 8.
                return GetSprite(SpecialBlock, 32);

            default:
                return GetSprite(NormalBlock, color);
        }
    }

    /// <summary>
    /// Icon of a reward / item id (gacha rewards, reward lists): the same ids as the treasure rewards.
    /// </summary>
    public Sprite GetIconImage(int id)
    {
        // Id 15 reuses slot 11, the icon of id 12. Id 0 and ids 14 and above fall outside the 13
        // slots and give null.
        if (id == 15)
        {
            return GetSprite(TreasureRewardIconImage, 11);
        }

        return GetSprite(TreasureRewardIconImage, id - 1);
    }

    Sprite GetObstacleGoalImage(HexaObjectDefine.ObstacleType obstacleType, HexaObjectDefine.ColorType colorType)
    {
        switch (obstacleType)
        {
            case HexaObjectDefine.ObstacleType.WoodBlock:
                return GetSprite(GoalUIImage, 0);
            case HexaObjectDefine.ObstacleType.JackInTheBox:
                return GetSprite(GoalUIImage, 1);
            case HexaObjectDefine.ObstacleType.SplashTile:
                // Only a real colour picks a coloured plane: colour 1 gives 6 + 1 = 7. Random and
                // out-of-range colours get the generic icon at 2.
                if (colorType > HexaObjectDefine.ColorType.Random && colorType < HexaObjectDefine.ColorType.COLOR_MAX)
                {
                    return GetSprite(GoalUIImage, 6 + (int)colorType);
                }
                return GetSprite(GoalUIImage, 2);
            case HexaObjectDefine.ObstacleType.TeddyBear:
                return GetSprite(GoalUIImage, 3);
            case HexaObjectDefine.ObstacleType.Shield:
                return GetSprite(GoalUIImage, 4);
            case HexaObjectDefine.ObstacleType.BringDown_1:
                return GetSprite(GoalUIImage, 5);
            case HexaObjectDefine.ObstacleType.MiddleLayerObstacle:
                return GetSprite(GoalUIImage, 6);
            case HexaObjectDefine.ObstacleType.Bunny:
                // Bunny has its own sprite field, not a GoalUIImage slot.
                return BunnyImage;
            case HexaObjectDefine.ObstacleType.ButtonBlock:
                return GetSprite(ButtonBlock, 0);
            default:
                // Unlisted obstacles have no goal icon, so callers get null.
                return null;
        }
    }

    static Sprite GetSprite(Sprite[] sprites, int index)
    {
        // Shared bounds guard: a null array, an inspector array set shorter than expected, or a
        // bad index gives null instead of throwing.
        if (sprites == null || index < 0 || index >= sprites.Length)
        {
            return null;
        }

        return sprites[index];
    }
}
