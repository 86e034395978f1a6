using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The lobby stage map: scrolls to the player's stage, puts the player's picture on the level being played,
/// and after a cleared level moves the picture to the next level ball and opens that level.
/// </summary>
public class StageManager : Singleton<StageManager>
{
    public ScrollRect stageScroll;
    public StageRectOcclusion stageRectOcclusion;

    // LevelBallType.LOCK, NORMAL, cleared with 0..4 stars, HARD
    public Sprite[] levelballSpriteList = new Sprite[8];

    // anchored positions of the level balls of a stage (read once from the stage prefab)
    public List<Vector2> levelballPositionList = new List<Vector2>();

    public Transform myPicture;

    // the map takes no input (picture moving / start-up popups not ordered yet)
    public bool isPicMove = false;
    // the picture moves to the next level: league popups wait for it
    public bool moveNextLevelFlag = false;
    // league popup to show once the next level opens (-1 none, 0 background, 1 info, 2 ranking)
    public int leaguePopupNum = -1;

    private const int LEVELS_PER_STAGE = 15;
    private static readonly Vector3 PICTURE_OFFSET = new Vector3(0f, 60f, 0f);

    protected StageManager()
    {
    }

    private void Start()
    {
        // Without user info nothing is placed and the scroll lock is left as it is.
        if (Singleton<NetworkManager>.Instance.userInfo == null)
        {
            return;
        }

        // The picture moves on only after a clear that is not the last stage's clear, and while
        // game_level is within GameMaxLevel.
        bool isMoveNext = GameGlobalData.isClearLevel && !GameGlobalData.isLastStageLevelClear
            && Singleton<NetworkManager>.Instance.userInfo.game_level <= GameGlobalData.GameMaxLevel;

        // until the lobby has ordered its start-up popups the map takes no input
        if (!GameGlobalData.isCheckedGameStartUpPopup || isMoveNext)
        {
            isPicMove = true;
            // isPicMove and the scroll lock stay on until MoveNextLevel ends with the start-up
            // popups checked.
            SetScrollEnabled(false);
        }

        int level = GetPictureLevel();
        // With isOnHome true, the stage passed in is replaced by the picture's stage anyway.
        JumpToStage(LevelToStage(level), true);

        if (isMoveNext)
        {
            // Set before the walk starts, so league popups already wait for it.
            moveNextLevelFlag = true;
            StartCoroutine(MoveNextLevel());
        }
    }

    /// <summary>
    /// Shows a stage; isOnHome: the player's own stage (the mini map's home button).
    /// </summary>
    public void JumpToStage(int stage, bool isOnHome)
    {
        if (isOnHome)
        {
            stage = LevelToStage(GetPictureLevel());
        }

        if (stageRectOcclusion != null)
        {
            stageRectOcclusion.JumpToStage(stage);
        }
    }

    /// <summary>
    /// Puts the player's picture on the level ball of the level being played, when that ball is on this stage.
    /// Called by a Stage panel after it was (re)built.
    /// </summary>
    public void LoadUserPictures(int stageNumber)
    {
        int level = GetPictureLevel();
        // Only the panel of the picture's stage places it. Every other panel returns here.
        if (LevelToStage(level) != stageNumber)
        {
            return;
        }

        Stage stage = stageRectOcclusion != null ? stageRectOcclusion.FindStage(stageNumber) : null;
        Transform levelBall = FindLevelball(stage, level);
        if (levelBall == null)
        {
            return;
        }

        // The previous picture may sit on another panel. It is despawned so only one picture
        // exists.
        if (myPicture != null && PoolManager.Pools["PoolManager_Stage"].IsSpawned(myPicture))
        {
            PoolManager.Pools["PoolManager_Stage"].Despawn(myPicture, PoolManager.Pools["PoolManager_Stage"].transform);
        }

        myPicture = SpawnUserPicture(Singleton<NetworkManager>.Instance.userInfo.fb_uid);
        myPicture.SetParent(levelBall.parent, false);
        myPicture.localPosition = levelBall.localPosition + PICTURE_OFFSET;
        // As the last sibling, the picture draws above the level balls.
        myPicture.SetAsLastSibling();

        // stage is not null here, because FindLevelball returned a ball from it.
        stage.myPicture = myPicture;
    }

    /// <summary>
    /// After a cleared level: the picture walks from the cleared level to the next one, the map is redrawn with the
    /// new progress and the next level opens.
    /// </summary>
    IEnumerator MoveNextLevel()
    {
        // game_level is still the cleared level at this point. For example, 15 gives next level 16
        // on stage 2.
        int nextLevel = Singleton<NetworkManager>.Instance.userInfo.game_level + 1;
        int nextStage = LevelToStage(nextLevel);

        yield return new WaitForSeconds(0.5f);

        // Waiting out the scroll lets Update hand a panel to the next stage before FindStage looks
        // it up.
        if (stageRectOcclusion != null && stageRectOcclusion.CurrentStage != nextStage)
        {
            stageRectOcclusion.LerpToStage(nextStage);
            yield return new WaitForSeconds(stageRectOcclusion.lerpTime);
        }

        Stage stage = stageRectOcclusion != null ? stageRectOcclusion.FindStage(nextStage) : null;
        Transform nextBall = FindLevelball(stage, nextLevel);

        if (myPicture != null && nextBall != null)
        {
            AudioManager.PlayEffect(SoundCommon.Icon_Move);

            // On a panel of another stage, the picture keeps its world position, so the tween
            // starts where it was last seen.
            if (myPicture.parent != nextBall.parent)
            {
                Vector3 worldPos = myPicture.position;
                myPicture.SetParent(nextBall.parent, true);
                myPicture.position = worldPos;
            }

            myPicture.DOLocalMove(nextBall.localPosition + PICTURE_OFFSET, 1f).SetEase(Ease.InOutQuad);
            yield return new WaitForSeconds(1f);
        }

        // the cleared level is no longer the current one: redraw the balls with the new progress
        GameGlobalData.isClearLevel = false;
        // Raised before RefreshAll so the panels draw the new progress. GetPictureLevel now
        // returns the next level too.
        Singleton<NetworkManager>.Instance.userInfo.game_level = nextLevel;
        if (stageRectOcclusion != null)
        {
            stageRectOcclusion.RefreshAll();
        }

        // While the start-up popups are unchecked, the map stays locked after the walk.
        if (GameGlobalData.isCheckedGameStartUpPopup)
        {
            isPicMove = false;
            SetScrollEnabled(true);
        }

        Singleton<Lobby>.Instance.GameStart(nextLevel, true, true);
    }

    Transform SpawnUserPicture(string fb_uid)
    {
        Transform picture = PoolManager.Pools["PoolManager_Stage"].Spawn("FX_PictureB");
        UserPicture userPicture = picture.GetComponent<UserPicture>();

        if (userPicture != null)
        {
            userPicture.TreasureIcon.SetActive(false);
            userPicture.SetActiveHitImagePivot(false);
            userPicture.SetActiveHitFXPivot(false);

            // An empty uid leaves whatever uidString the pooled picture already had.
            if (!string.IsNullOrEmpty(fb_uid))
            {
                userPicture.uidString = fb_uid;
            }
            userPicture.SetUserImage();
        }

        return picture;
    }

    static Transform FindLevelball(Stage stage, int level)
    {
        if (stage == null || stage.levelBallList == null)
        {
            return null;
        }

        // Level 16 gives index 0, the first ball of stage 2, and level 15 gives 14. For level 0
        // the index is -1, so null is returned.
        int index = (level - 1) % LEVELS_PER_STAGE;
        if (index < 0 || index >= stage.levelBallList.Count)
        {
            return null;
        }

        return stage.levelBallList[index];
    }

    // The level the picture stands on: the cleared level until the picture has moved on.
    static int GetPictureLevel()
    {
        int level = Singleton<NetworkManager>.Instance.userInfo.game_level;
        // A GameMaxLevel of 0 or less means no cap. The result is never below 1.
        if (GameGlobalData.GameMaxLevel > 0)
        {
            level = Mathf.Min(level, GameGlobalData.GameMaxLevel);
        }

        return Mathf.Max(1, level);
    }

    static int LevelToStage(int level)
    {
        // Levels 1 to 15 give stage 1 and 16 gives stage 2. Level 0 also gives 1, because integer
        // division truncates toward zero.
        return (level - 1) / LEVELS_PER_STAGE + 1;
    }

    void SetScrollEnabled(bool isEnabled)
    {
        if (stageScroll != null)
        {
            stageScroll.enabled = isEnabled;
        }
    }
}
