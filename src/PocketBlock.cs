/*
 * Drives a numbered ball block on the hexagonal board. The block switches between a locked,
 * colorless state and an active, colored state, and plays a collection animation when removed.
 * SetActive and SetColor both branch on isActive. The inactive branch stores the attribute color
 * in nowColor and clears it, and SetActive's active branch later writes nowColor back, so the
 * inactive call must come first for the stored color to survive. In both methods the cell's
 * obstacle layer sets the swap, drop and remove flags. DeleteEffectPocketBall scores the block
 * once and flies a pooled copy of its sprite to a shared destination, timing the flight with
 * CalculateDistanceDestination.
 */
using System;
using UnityEngine;
using UniRx;
using DG.Tweening;
using PathologicalGames;

public class Pocket_Block : MonoBehaviour
{
    /// <summary>
    /// Copied from the attribute's modeIndex. The value 1 is treated apart throughout: it shows the
    /// idle effect at once and skips both the changed-position report and the appear effect.
    /// </summary>
    public int pocketballIndex;
    /// <summary>
    /// Selects which branch SetActive and SetColor take; it is read here but not assigned in this
    /// class.
    /// </summary>
    public bool isActive;
    public GameObject IdleEffect;

    /// <summary>
    /// The four text meshes are always tinted together, one color per call.
    /// </summary>
    public TextMesh indexText;
    public TextMesh indexText1;
    public TextMesh indexText2;
    public TextMesh indexText3;

    private SpriteRenderer spriteRenderer;
    private SpriteRenderer dropRenderer;

    private HexaObjectAttribute hexaObjectAttribute;

    /// <summary>
    /// Holds the block's color while the attribute color is cleared to None in the inactive state;
    /// SetActive's active branch copies it back into the attribute.
    /// </summary>
    public HexaObjectDefine.ColorType nowColor;
    private SpriteRenderer ReadyRenderer;

    public AnimationCurve anim1;
    public AnimationCurve anim2;

    /// <summary>
    /// Set on the first DeleteEffectPocketBall call and never cleared here, so the score, quest
    /// count and animation happen at most once per component instance.
    /// </summary>
    private bool isDelete;
    public bool isEndEffect;

    /// <summary>
    /// Caches the attribute and the drop renderer from the sibling HexaObject; the methods below
    /// rely on these being set, so Awake must have run before they are called.
    /// </summary>
    void Awake()
    {
        spriteRenderer = GetComponent<HexaObject>().IdleObj.GetComponent<SpriteRenderer>();

        hexaObjectAttribute = GetComponent<HexaObjectAttribute>();
        dropRenderer = GetComponent<HexaObject>().objImg.GetComponent<SpriteRenderer>();
    }

    public void SetActive()
    {
        // An attribute color equal to the enum default means no color is assigned. The block then
        // only shows its number in black, and every flag, tint and effect step below is skipped.
        if (hexaObjectAttribute.colorType == default(HexaObjectDefine.ColorType))
        {
            {
                IdleEffect.SetActive(false);
                pocketballIndex = hexaObjectAttribute.modeIndex;
                indexText.text = hexaObjectAttribute.modeIndex.ToString();
                indexText1.text = hexaObjectAttribute.modeIndex.ToString();
                indexText2.text = hexaObjectAttribute.modeIndex.ToString();
                indexText3.text = hexaObjectAttribute.modeIndex.ToString();

                indexText.color = new Color(0,0,0);
                indexText1.color = new Color(0,0,0);
                indexText2.color = new Color(0,0,0);
                indexText3.color = new Color(0,0,0);
            }
            

            return;
        }

        if (isActive)
        {
            // Index 1 shows the idle effect right away; other indices get it only after the 0.5
            // second appear effect below.
            if (pocketballIndex == 1)
                IdleEffect.SetActive(true);

            var isClay = false;

            // Restores the stored color and picks the interaction flags from the cell's obstacle
            // layer. Clay keeps the block removable but unable to swap or drop, pack layers lock
            // it completely, and any other layer allows swap, drop and removal.
            switch (hexaObjectAttribute.obstacleLayerType)
            {
                case HexaObjectDefine.ObstacleLayerType.Clay_1:
                case HexaObjectDefine.ObstacleLayerType.Clay_2:
                    hexaObjectAttribute.isSwapAble = false;
                    hexaObjectAttribute.isDropAble = false;
                    hexaObjectAttribute.isRemoveAble = true;
                    hexaObjectAttribute.colorType = nowColor;

                    // Reports the cell to MatchManager so the newly colored block is included in
                    // the next match check; index 1 is not reported.
                    if (pocketballIndex != 1)
                        MatchManager.Instance.AddChangedPosition(GetComponent<HexaObject>().hexaObjectAttribute.x, GetComponent<HexaObject>().hexaObjectAttribute.y);

                    break;
                case HexaObjectDefine.ObstacleLayerType.Pack_1:
                case HexaObjectDefine.ObstacleLayerType.Pack_2:
                case HexaObjectDefine.ObstacleLayerType.Pack_3:
                case HexaObjectDefine.ObstacleLayerType.Pack_4:
                case HexaObjectDefine.ObstacleLayerType.Pack_5:

                    hexaObjectAttribute.isSwapAble = false;
                    hexaObjectAttribute.isDropAble = false;
                    hexaObjectAttribute.isRemoveAble = false;
                    hexaObjectAttribute.colorType = nowColor;

                    // Marks the pack case so the appear effect at the end is skipped; the idle
                    // effect stays hidden.
                    isClay = true;
                    IdleEffect.SetActive(false);
                    break;
                default:
                    hexaObjectAttribute.isSwapAble = true;
                    hexaObjectAttribute.isDropAble = true;
                    hexaObjectAttribute.isRemoveAble = true;
                    hexaObjectAttribute.colorType = nowColor;

                    if (pocketballIndex != 1)
                        MatchManager.Instance.AddChangedPosition(GetComponent<HexaObject>().hexaObjectAttribute.x, GetComponent<HexaObject>().hexaObjectAttribute.y);

                    break;
            }

            // Default effect name. A nowColor outside the seven listed colors keeps it and leaves
            // the text tint unchanged.
            string effectName = "FX_PocketballAR";

            if (nowColor == HexaObjectDefine.ColorType.Red)
            {
                indexText.color = new Color(169/ 255.0f, 21/ 255.0f, 21/ 255.0f);
                indexText1.color = new Color(169/ 255.0f, 21/ 255.0f, 21/ 255.0f);
                indexText2.color = new Color(169/ 255.0f, 21/ 255.0f, 21/ 255.0f);
                indexText3.color = new Color(169/ 255.0f, 21/ 255.0f, 21/ 255.0f);

                effectName = "FX_PocketballAR";
            }
            else if (nowColor == HexaObjectDefine.ColorType.Orange)
            {
                indexText.color = new Color(223/ 255.0f, 73/ 255.0f, 14/ 255.0f);
                indexText1.color = new Color(223/ 255.0f, 73/ 255.0f, 14/ 255.0f);
                indexText2.color = new Color(223/ 255.0f, 73/ 255.0f, 14/ 255.0f);
                indexText3.color = new Color(223/ 255.0f, 73/ 255.0f, 14/ 255.0f);

                effectName = "FX_PocketballAO";
            }
            else if (nowColor == HexaObjectDefine.ColorType.Yellow)
            {
                indexText.color = new Color(212/ 255.0f, 138/ 255.0f, 1/ 255.0f);
                indexText1.color = new Color(212/ 255.0f, 138/ 255.0f, 1/ 255.0f);
                indexText2.color = new Color(212/ 255.0f, 138/ 255.0f, 1/ 255.0f);
                indexText3.color = new Color(212/ 255.0f, 138/ 255.0f, 1/ 255.0f);

                effectName = "FX_PocketballAY";
            }
            else if (nowColor == HexaObjectDefine.ColorType.Green)
            {
                indexText.color = new Color(101/ 255.0f, 148/ 255.0f, 2/ 255.0f);
                indexText1.color = new Color(101/ 255.0f, 148/ 255.0f, 2/ 255.0f);
                indexText2.color = new Color(101/ 255.0f, 148/ 255.0f, 2/ 255.0f);
                indexText3.color = new Color(101/ 255.0f, 148/ 255.0f, 2/ 255.0f);

                effectName = "FX_PocketballAG";
            }
            else if (nowColor == HexaObjectDefine.ColorType.Blue)
            {
                indexText.color = new Color(30 / 255.0f, 117 / 255.0f, 211 / 255.0f);
                indexText1.color = new Color(30 / 255.0f, 117 / 255.0f, 211 / 255.0f);
                indexText2.color = new Color(30 / 255.0f, 117 / 255.0f, 211 / 255.0f);
                indexText3.color = new Color(30 / 255.0f, 117 / 255.0f, 211 / 255.0f);

                effectName = "FX_PocketballAB";
            }
            else if (nowColor == HexaObjectDefine.ColorType.Purple)
            {
                indexText.color = new Color(147 / 255.0f, 41 / 255.0f, 191 / 255.0f);
                indexText1.color = new Color(147 / 255.0f, 41 / 255.0f, 191 / 255.0f);
                indexText2.color = new Color(147 / 255.0f, 41 / 255.0f, 191 / 255.0f);
                indexText3.color = new Color(147 / 255.0f, 41 / 255.0f, 191 / 255.0f);

                effectName = "FX_PocketballAV";
            }
            else if (nowColor == HexaObjectDefine.ColorType.Pink)
            {
                indexText.color = new Color(200 / 255.0f, 85 / 255.0f, 147 / 255.0f);
                indexText1.color = new Color(200 / 255.0f, 85 / 255.0f, 147 / 255.0f);
                indexText2.color = new Color(200 / 255.0f, 85 / 255.0f, 147 / 255.0f);
                indexText3.color = new Color(200 / 255.0f, 85 / 255.0f, 147 / 255.0f);

                effectName = "FX_PocketballAP";
            }

            // The appear effect plays only for indices other than 1 outside pack layers. The
            // pooled effect is parented to this block at its local origin while the idle sprite is
            // hidden.
            if (pocketballIndex != 1 && isClay == false)
            {
                var spawnObj = PoolManager.Pools["PoolManager_CollectEffect"].Spawn(effectName);
                spawnObj.SetParent(transform);
                spawnObj.localPosition = new Vector3(0, 0, 0);

                GetComponent<HexaObject>().IdleObj.SetActive(false);
                // After 0.5 seconds the effect goes back to the pool if it is still spawned, the
                // idle sprite and idle effect reappear, and the block is reinitialised. AddTo
                // disposes the timer if this GameObject is destroyed first.
                Observable.Timer(System.TimeSpan.FromSeconds(0.5)).Subscribe((_) =>
                {
                    IdleEffect.SetActive(true);
                    if (PoolManager.Pools["PoolManager_CollectEffect"].IsSpawned(spawnObj))
                        PoolManager.Pools["PoolManager_CollectEffect"].Despawn(spawnObj);
                    GetComponent<HexaObject>().IdleObj.SetActive(true);
                    GetComponent<HexaObject>().InitBlock();
                }).AddTo(this.gameObject);
            }

        }
        else
        {
            // Inactive state: keeps the current color in nowColor and shows the mode index. It
            // then clears the attribute color to None and blocks swap, drop and removal, so the
            // block stays inert until it is activated.
            nowColor = this.hexaObjectAttribute.colorType;
            this.IdleEffect.SetActive(false);
            this.pocketballIndex = this.hexaObjectAttribute.modeIndex;
            this.indexText.text = this.hexaObjectAttribute.modeIndex.ToString();
            indexText1.text = this.hexaObjectAttribute.modeIndex.ToString();
            indexText2.text = this.hexaObjectAttribute.modeIndex.ToString();
            this.hexaObjectAttribute.colorType = HexaObjectDefine.ColorType.None;
            this.hexaObjectAttribute.isSwapAble = false;
            this.hexaObjectAttribute.isDropAble = false;
            this.hexaObjectAttribute.isRemoveAble = false;
        }
    }

    /// <summary>
    /// Handles removal of the ball: scores 500 and bumps the quest counter. If a destination
    /// exists, it also checks goals and runs a two-stage pooled animation toward that destination.
    /// </summary>
    public void DeleteEffectPocketBall()
    {
        if (isDelete == true)
            return;

        isDelete = true;

        ScoreManager.Instance.AddScore(500, GetComponent<HexaObject>(),true);

        GameGlobalData.quest_pocketball_remove++;

        // Without a destination transform, the score and quest count still apply, but the goal
        // check and all animation are skipped.
        if(GameGlobalData.PocketBallDestinationPosition == null)
            return;

        GoalManager.Instance.CollectCheck(GetComponent<HexaObject>().hexaObjectAttribute.blockType, GetComponent<HexaObject>().hexaObjectAttribute.colorType, GetComponent<HexaObject>().hexaObjectAttribute.obstacleType, GetComponent<HexaObject>());

        Transform PocketBallAni1 = null, PocketBallAni2 = null, spawn1 = null;

        // First stage: a pooled effect shows this block's sprite at its board position and is
        // replaced after 0.333 seconds.
        PocketBallAni1 = PoolManager.Pools["PoolManager_CollectEffect"].Spawn("FX_PocketballB01");
        PocketBallAni1.Find("Pocketball").GetComponent<SpriteRenderer>().sprite = GetComponent<HexaObject>().objImg.sprite;
        PocketBallAni1.localPosition = ObjectUtils.Instance.GetPosFX(GetComponent<HexaObject>().hexaObjectAttribute.x, GetComponent<HexaObject>().hexaObjectAttribute.y);

        Observable.Timer(System.TimeSpan.FromSeconds(0.333f)).Subscribe(delegate (long _){
            if (PoolManager.Pools["PoolManager_CollectEffect"].IsSpawned(PocketBallAni1))
                PoolManager.Pools["PoolManager_CollectEffect"].Despawn(PocketBallAni1);

            PocketBallAni2 = PoolManager.Pools["PoolManager_CollectEffect"].Spawn("FX_PocketballB02");
            PocketBallAni2.Find("Pocketball").GetComponent<SpriteRenderer>().sprite = GetComponent<HexaObject>().objImg.sprite;
            PocketBallAni2.localPosition = ObjectUtils.Instance.GetPosCollectFX(GetComponent<HexaObject>().hexaObjectAttribute.x, GetComponent<HexaObject>().hexaObjectAttribute.y);

            // Flight time grows with distance at 8 units per second. For example, a destination 4
            // units away gives 4 / 8 = 0.5 seconds for both the move and the scale tween.
            float moveTime = (float)CalculateDistanceDestination() / 8;
            PocketBallAni2.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            PocketBallAni2.DOScale(new Vector3(0.6f, 0.6f, 0.6f), moveTime).SetEase(anim2);
            // X eases in along a sine curve while Y moves linearly, so the flight path bends
            // instead of running straight.
            PocketBallAni2.DOMoveX(GameGlobalData.PocketBallDestinationPosition.position.x, moveTime).SetEase(Ease.InSine);
            PocketBallAni2.DOMoveY(GameGlobalData.PocketBallDestinationPosition.position.y, moveTime).SetEase(Ease.Linear).OnComplete(() => {
                if (PoolManager.Pools["PoolManager_CollectEffect"].IsSpawned(PocketBallAni2))
                    PoolManager.Pools["PoolManager_CollectEffect"].Despawn(PocketBallAni2);

                // The destination is checked again because it may have been cleared during the
                // flight.
                if(GameGlobalData.PocketBallDestinationPosition != null)
                {
                    spawn1 = PoolManager.Pools["PoolManager_CollectEffect"].Spawn("FX_JackInTheBoxCollet");
                    spawn1.position = new Vector3(GameGlobalData.PocketBallDestinationPosition.position.x, GameGlobalData.PocketBallDestinationPosition.position.y, GameGlobalData.PocketBallDestinationPosition.position.z);
                }

                GoalManager.Instance.ChangeGoalTextForPockeBall();
                GamePlay.Instance.ShakeTopUI();
            });
            
        }).AddTo(this.gameObject);

        // Returns the arrival effect to the pool 3 seconds after this method was called, counted
        // from the start rather than from arrival.
        Observable.Timer(System.TimeSpan.FromSeconds(3)).Subscribe((_) =>
        {
            if (PoolManager.Pools["PoolManager_CollectEffect"].IsSpawned(spawn1))
                PoolManager.Pools["PoolManager_CollectEffect"].Despawn(spawn1);
        }).AddTo(this.gameObject);
    }

    /// <summary>
    /// Planar distance from this block to the destination, ignoring z; an offset of (3, 4) gives
    /// sqrt(9 + 16) = 5. The destination must be non-null, which the caller checks first.
    /// </summary>
    private double CalculateDistanceDestination()
    {
        double returnResult;

        Vector3 fromOriginToObject = this.transform.position - (GameGlobalData.PocketBallDestinationPosition.position);

        returnResult = System.Math.Sqrt(System.Math.Pow(fromOriginToObject.x, 2) + (System.Math.Pow(fromOriginToObject.y, 2)));

        return returnResult;
    }

    /// <summary>
    /// Writes the given color straight to the attribute. When active, it resets flags and tint like
    /// SetActive, but it spawns no effect, makes no MatchManager report and leaves nowColor alone;
    /// it also shows the idle effect for every index.
    /// </summary>
    public void SetColor(HexaObjectDefine.ColorType color)
    {
        hexaObjectAttribute.colorType = color;

        if (isActive)
        {
            IdleEffect.SetActive(true);

            switch (hexaObjectAttribute.obstacleLayerType)
            {
                case HexaObjectDefine.ObstacleLayerType.Clay_1:
                case HexaObjectDefine.ObstacleLayerType.Clay_2:
                    hexaObjectAttribute.isSwapAble = false;
                    hexaObjectAttribute.isDropAble = false;
                    hexaObjectAttribute.isRemoveAble = true;
                    break;
                case HexaObjectDefine.ObstacleLayerType.Pack_1:
                case HexaObjectDefine.ObstacleLayerType.Pack_2:
                case HexaObjectDefine.ObstacleLayerType.Pack_3:
                case HexaObjectDefine.ObstacleLayerType.Pack_4:
                case HexaObjectDefine.ObstacleLayerType.Pack_5:

                    hexaObjectAttribute.isSwapAble = false;
                    hexaObjectAttribute.isDropAble = false;
                    hexaObjectAttribute.isRemoveAble = false;
                    IdleEffect.SetActive(false);
                    break;
                default:
                    hexaObjectAttribute.isSwapAble = true;
                    hexaObjectAttribute.isDropAble = true;
                    hexaObjectAttribute.isRemoveAble = true;
                    break;
            }

            if (color == HexaObjectDefine.ColorType.Red)
            {
                indexText.color = new Color(169 / 255.0f, 21 / 255.0f, 21 / 255.0f);
                indexText1.color = new Color(169 / 255.0f, 21 / 255.0f, 21 / 255.0f);
                indexText2.color = new Color(169 / 255.0f, 21 / 255.0f, 21 / 255.0f);
                indexText3.color = new Color(169 / 255.0f, 21 / 255.0f, 21 / 255.0f);
            }
            else if (color == HexaObjectDefine.ColorType.Orange)
            {
                indexText.color = new Color(223 / 255.0f, 73 / 255.0f, 14 / 255.0f);
                indexText1.color = new Color(223 / 255.0f, 73 / 255.0f, 14 / 255.0f);
                indexText2.color = new Color(223 / 255.0f, 73 / 255.0f, 14 / 255.0f);
                indexText3.color = new Color(223 / 255.0f, 73 / 255.0f, 14 / 255.0f);
            }
            else if (color == HexaObjectDefine.ColorType.Yellow)
            {
                indexText.color = new Color(212 / 255.0f, 138 / 255.0f, 1 / 255.0f);
                indexText1.color = new Color(212 / 255.0f, 138 / 255.0f, 1 / 255.0f);
                indexText2.color = new Color(212 / 255.0f, 138 / 255.0f, 1 / 255.0f);
                indexText3.color = new Color(212 / 255.0f, 138 / 255.0f, 1 / 255.0f);
            }
            else if (color == HexaObjectDefine.ColorType.Green)
            {
                indexText.color = new Color(101 / 255.0f, 148 / 255.0f, 2 / 255.0f);
                indexText1.color = new Color(101 / 255.0f, 148 / 255.0f, 2 / 255.0f);
                indexText2.color = new Color(101 / 255.0f, 148 / 255.0f, 2 / 255.0f);
                indexText3.color = new Color(101 / 255.0f, 148 / 255.0f, 2 / 255.0f);
            }
            else if (color == HexaObjectDefine.ColorType.Blue)
            {
                indexText.color = new Color(30 / 255.0f, 117 / 255.0f, 211 / 255.0f);
                indexText1.color = new Color(30 / 255.0f, 117 / 255.0f, 211 / 255.0f);
                indexText2.color = new Color(30 / 255.0f, 117 / 255.0f, 211 / 255.0f);
                indexText3.color = new Color(30 / 255.0f, 117 / 255.0f, 211 / 255.0f);
            }
            else if (color == HexaObjectDefine.ColorType.Purple)
            {
                indexText.color = new Color(147 / 255.0f, 41 / 255.0f, 191 / 255.0f);
                indexText1.color = new Color(147 / 255.0f, 41 / 255.0f, 191 / 255.0f);
                indexText2.color = new Color(147 / 255.0f, 41 / 255.0f, 191 / 255.0f);
                indexText3.color = new Color(147 / 255.0f, 41 / 255.0f, 191 / 255.0f);
            }
            else if (color == HexaObjectDefine.ColorType.Pink)
            {
                indexText.color = new Color(200 / 255.0f, 85 / 255.0f, 147 / 255.0f);
                indexText1.color = new Color(200 / 255.0f, 85 / 255.0f, 147 / 255.0f);
                indexText2.color = new Color(200 / 255.0f, 85 / 255.0f, 147 / 255.0f);
                indexText3.color = new Color(200 / 255.0f, 85 / 255.0f, 147 / 255.0f);
            }
        }
        else
        {
            // Same inactive handling as in SetActive, so the color just assigned ends up in
            // nowColor and the attribute color is cleared to None again.
            nowColor = this.hexaObjectAttribute.colorType;
            this.IdleEffect.SetActive(false);
            this.pocketballIndex = this.hexaObjectAttribute.modeIndex;
            this.indexText.text = this.hexaObjectAttribute.modeIndex.ToString();
            indexText1.text = this.hexaObjectAttribute.modeIndex.ToString();
            indexText2.text = this.hexaObjectAttribute.modeIndex.ToString();
            this.hexaObjectAttribute.colorType = HexaObjectDefine.ColorType.None;
            this.hexaObjectAttribute.isSwapAble = false;
            this.hexaObjectAttribute.isDropAble = false;
            this.hexaObjectAttribute.isRemoveAble = false;
        }
    }
}
