/*
 * Watches the timeline's event type and, after a period with no user action, spawns pooled glow
 * effects over the goal tiles on the board. Initialize must be called to subscribe to the
 * timeline, and Start caches the effect pool used for despawning. A small state machine drives the
 * flow: READY starts a timer on ReadyInput, and TICKING ends in SHOW_HINT, or in
 * WAIT_FOR_SHOW_HINT when input is not ready at that moment. ResetHint and StopHint both go
 * through OnUserAction, which cancels the timer, cancels a pending hint, or clears the shown
 * effects.
 */
using PathologicalGames;
using UnityEngine;
using System.Collections;
using UniRx;
using System.Collections.Generic;

/// <summary>
/// Shows glowing effects on matching objects with the goals after timelimit without any input
/// </summary>
public class GoalHintManager : MonoBehaviour {
    /// <summary>
    /// Pool item name spawned once per hint target.
    /// </summary>
    private readonly string FX_NAME = "FX_CollectObjectHint";
    /// <summary>
    /// Starts as READY, the enum's first member, so the first ReadyInput can start the timer.
    /// </summary>
    private State state;
    /// <summary>
    /// Kept so StopTimer can cancel the pending OnTickingFinished callback.
    /// </summary>
    private Coroutine coroutineHintWaitTimer;
    /// <summary>
    /// Tracks every spawned effect so DespanwFX can return all of them to the pool.
    /// </summary>
    private List<GameObject> listSpawnedFX = new List<GameObject>();
    /// <summary>
    /// Cached in Start and used only for despawning; if it is null, despawns are skipped but the
    /// list is still cleared.
    /// </summary>
    private SpawnPool pool;
    public enum State {
        READY,
        TICKING,
        SHOW_HINT,
        WAIT_FOR_SHOW_HINT,
    }

    void Start() {
        pool = PoolManager.Pools["PoolManager_GameEffect"];
    }
    #region EventMethod
    /// <summary>
    /// Invoked by the Initialize subscription whenever the event type changes; event types other
    /// than ReadyInput are ignored.
    /// </summary>
    public void OnTileLineChange(TimelineManager.EventType eventType) {
        if (eventType == TimelineManager.EventType.ReadyInput) {
            OnReadyInput();
        }
    }
    
    /// <summary>
    /// In TICKING or SHOW_HINT a repeated ReadyInput does nothing, so a running timer is not
    /// restarted and effects are not spawned twice.
    /// </summary>
    private void OnReadyInput() {
        if (state == State.READY) {
            Debug.Log("[GHint] ReadyInput - tickingReady");
            StartTimer();
        } else if (state == State.WAIT_FOR_SHOW_HINT) {
            Debug.Log("[GHint] ReadyInput - showhint: ");
            ShowHint();
        }
    }

    /// <summary>
    /// In READY this does nothing; every other state leads back to READY or to a fresh timer.
    /// </summary>
    private void OnUserAction() {
        if (state == State.TICKING) {
            Debug.Log("[GHint] end ");
            StopTimer();
        } else if (state == State.WAIT_FOR_SHOW_HINT) {
            Debug.Log("[GHint] end - cancel hint");
            state = State.READY;
        } else if (state == State.SHOW_HINT) {
            // Removes the effects, and may restart the timer at once if input is still ready.
            OnShowHintFinished();
        }
    }


    #endregion

    #region Method
    private void StartTimer() {
        // Conditions are checked only when the timer starts; on failure the state stays READY
        // until the next ReadyInput.
        if (HintConditionCheck() == false) {
            Debug.Log("[GHint] HintConditionCheck - failed");
            state = State.READY;
            return;
        }
        Debug.Log("[GHint] StartTimer");
        state = State.TICKING;
        // After GOALHINT_WAIT_TIME seconds of WaitForSeconds, OnTickingFinished runs, unless
        // StopTimer cancels the coroutine first.
        coroutineHintWaitTimer = StartCoroutine(Timer(GameGlobalData.GOALHINT_WAIT_TIME, OnTickingFinished));
    }

    /// <summary>
    /// check timeline curretn input is ready
    /// </summary>
    private void OnTickingFinished() {
        if (Singleton<TimelineManager>.Instance.currentEventTypeRxProp.Value == TimelineManager.EventType.ReadyInput) {
            Debug.Log("[GHint] OnHintTime - ShowHint");
            ShowHint();
        } else {
            Debug.Log("[GHint] OnHintTime - wait");
            // The hint is deferred: the next ReadyInput reaches the WAIT_FOR_SHOW_HINT branch of
            // OnReadyInput and shows it.
            state = State.WAIT_FOR_SHOW_HINT;
        }
    }

    private IEnumerator Timer (float time, System.Action OnTimeUp) {
        yield return new WaitForSeconds(time);
        OnTimeUp();
    }

    private void StopTimer() {
        Debug.Log("[GHint] StopTimer");
        // Null when no timer has been started yet.
        if (coroutineHintWaitTimer != null) {
            StopCoroutine(coroutineHintWaitTimer);
        }
        state = State.READY;
    }

    private void SpawnHintFX(Transform target) {
        Transform fx = PoolManager.Pools["PoolManager_GameEffect"].Spawn(FX_NAME);
        // Shifts the effect 100 units along negative z: a target at (3, 5, 0) gets an effect at
        // (3, 5, -100).
        fx.transform.position = target.position + Vector3.forward * -100;
        fx.transform.localRotation = Quaternion.Euler(-90f,0,0);
        fx.name = "FX-" + target.name;
        listSpawnedFX.Add(fx.gameObject);
    }

    private void DespanwFX() {
        for (int i = 0; i < listSpawnedFX.Count; i++) {
            // Skips entries whose objects were already destroyed.
            if (listSpawnedFX[i] != null && pool != null) {
                pool.Despawn(listSpawnedFX[i].transform);
            }
        }
        listSpawnedFX.Clear();
    }

    /// <summary>
    /// 과자찾기활성화조건
    /// </summary>
    public bool IsGoalHintTargetMode() {
        if (GameGlobalData.GAME_MODE == GameGlobalData.GAME_TILE)   return true;
        if (GameGlobalData.GAME_MODE == GameGlobalData.GAME_COLLECT)    return true;
        return false;
    }


    /// <summary>
    /// A move count equal to GOALHINT_MOVE_COUNT still passes; only a larger count blocks the hint.
    /// Modes other than tile and collect always fail.
    /// </summary>
    private bool HintConditionCheck() {
        // 조건2. move count
        if (Singleton<MoveManager>.Instance.moveCount > GameGlobalData.GOALHINT_MOVE_COUNT) {
            Debug.LogFormat("[GHint] Condition move {0} vs {1}", Singleton<MoveManager>.Instance.moveCount, GameGlobalData.GOALHINT_MOVE_COUNT);
            return false;
        }
        if (GameGlobalData.GAME_MODE == GameGlobalData.GAME_TILE) {
            return HintConditionForTileMode();
        } else if (GameGlobalData.GAME_MODE == GameGlobalData.GAME_COLLECT) {
            return HintConditinoForPathFindMode();
        }
        return false;
    }

    private bool HintConditionForTileMode() {
        // 조건3. 남은 타일 숫자
        int tileCount = 0;
        int countIndex = 0;
        // When both paper counts are positive, colCount[0] and colCount[1] are tile goals and the
        // other goals start at index 2. Otherwise only colCount[0] counts and the others start at
        // 1.
        if (Singleton<GoalManager>.Instance.whitePaperCount > 0 && Singleton<GoalManager>.Instance.colorPaperCount > 0) {
            tileCount = Singleton<GoalManager>.Instance.colCount[0] + Singleton<GoalManager>.Instance.colCount[1];
            countIndex = 2;
        } else {
            tileCount = Singleton<GoalManager>.Instance.colCount[0];
            countIndex = 1;
        }
        // Passes when the remaining tiles are at most GOALHINT_TILE_COUNT.
        if (tileCount > GameGlobalData.GOALHINT_TILE_COUNT) {
            Debug.LogFormat("[GHint] TileCount reamin {0} vs {1}", tileCount, GameGlobalData.GOALHINT_TILE_COUNT);
            return false;
        }
        // 조건3. 지우면 안되는 것들 사라짐
        List<CollectObject> targetList = new List<CollectObject>();
        // GoalManager fills the list, and its length decides how many colCount slots after
        // countIndex are summed.
        Singleton<GoalManager>.Instance.TryToGetCollectList(ref targetList);
        int otherCount = 0;
        for (int i = 0; i < targetList.Count ; i++) {
            // For example, countIndex 2 with two collect objects sums colCount[2] + colCount[3],
            // so colCount must be at least that long.
            otherCount += Singleton<GoalManager>.Instance.colCount[(countIndex + i)];
        }
        if (otherCount > GameGlobalData.GOALHINT_OTHERS_COUNT) {
            Debug.LogFormat("[GHint] OtherCount reamin {0} vs {1}", otherCount, GameGlobalData.GOALHINT_OTHERS_COUNT);
            return false;
        }
        return true;
    }

    private bool HintConditinoForPathFindMode() {
        int count = GetTileCountOnThePath();
        Debug.Log("[GHint] Tile in path : " + count);
        // Passes when the count is at most GOALHINT_TILE_COUNT.
        if (count > GameGlobalData.GOALHINT_TILE_COUNT) {
            return false;
        }
        return true;
    }

    #region interface for outer class
    public void Initialize() {
        Debug.Log("[GHint] Initialize : " + GameGlobalData.GAME_MODE.ToString());
        // Observes the reactive property's value and calls OnTileLineChange on changes. AddTo
        // disposes the subscription with this gameObject.
        Singleton<TimelineManager>.Instance.currentEventTypeRxProp.ObserveEveryValueChanged(x => x.Value)
            .Subscribe(OnTileLineChange)
            .AddTo(gameObject);
    }

    #endregion

    #region isearch tiles
    /// <summary>
    /// 힌트 나타낼 타일을 서치한다.
    /// </summary>
    private TileObject[] FindAllTiles() {
        // Any mode other than tile mode uses the path-find search.
        if (GameGlobalData.GAME_MODE == GameGlobalData.GAME_TILE) {
            return FindTileForTileMode();
        }
        return FindTileForPathFindMode();
    }

    private TileObject[] FindTileForTileMode() {
        List<TileObject> tileList = new List<TileObject>();
        // Scans a fixed 9 by 5 grid, 45 cells, passing column j first and row i second to
        // SelectTileData.
        for (int i = 0; i < 9; i++) {
            for (int j = 0; j < 5; j++) {
                TileObject tileData = Singleton<CreateManager>.Instance.SelectTileData(j, i);
                if (tileData != null) {
                    // Only the four sand tile levels are hint targets.
                    if (tileData.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv1
                        || tileData.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv2
                        || tileData.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv3
                        || tileData.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv4) {
                        tileList.Add(tileData);
                    }
                }
            }
        }
        return tileList.ToArray();
    }

    private int GetTileCountOnThePath() {
        int count = 0;
        // Walks the same 9 by 5 grid as the tile-mode search.
        for (int i = 0; i < 9; i++) {
            for (int j = 0; j < 5; j++) {
                TileObject tileData = Singleton<CreateManager>.Instance.SelectTileData(j, i);
                if (tileData != null) {

                }
            }
        }
        return count;
    }

    private TileObject[] FindTileForPathFindMode() {
        List<TileObject> tileList = new List<TileObject>();
        for (int i = 0; i < 9; i++) {
            for (int j = 0; j < 5; j++) {
                TileObject tileData = Singleton<CreateManager>.Instance.SelectTileData(j, i);
                if (tileData != null) {
                    
                }
            }
        }
        return tileList.ToArray();
    }

    #endregion

    private void ShowHint() {
        // The state is set before spawning, and the effects remain until OnUserAction calls
        // OnShowHintFinished.
        state = State.SHOW_HINT;
        Debug.Log("[GHint] SHOW HINT");
        TileObject[] targetData = FindAllTiles();
        // 타일위에 이팩트 모조리 출력
        for (int i = 0; i < targetData.Length; i++) {
            SpawnHintFX(targetData[i].transform);
        }
    }

    private void OnShowHintFinished() {
        DespanwFX();
        Debug.Log("[GHint] HINT FINISHED");
        // Restarting here lets hints repeat in cycles while the player stays idle with input
        // ready.
        if (Singleton<TimelineManager>.Instance.currentEventTypeRxProp.Value == TimelineManager.EventType.ReadyInput) {
            StartTimer();
        } else {
            state = State.READY;
        }
    }

    #endregion

    /// <summary>
    /// Behaves exactly like StopHint.
    /// </summary>
    public void ResetHint() {
        OnUserAction();
    }

    public void StopHint() {
        OnUserAction();
    }
}
