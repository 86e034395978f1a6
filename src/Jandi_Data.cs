/*
 * Tracks a layered obstacle that loses one level per hit and may carry a bunny. jandiIndex is the
 * current level: SetImage sets it with its sprite, and SetState lowers it on each hit, swaps the
 * sprite, plays a crush effect and removes the block once the level drops below zero. At level 0 a
 * bunny becomes movable, and the two bunny animations add or remove it by switching obstacleType
 * and GameManager.BunnyObjects membership. isFlag blocks further hits for 0.5 seconds after each
 * change, and AddTo disposes the timers when the GameObject is destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
using UniRx;

public class Jandi_Block : MonoBehaviour {
  public SpriteRenderer spriteRenderer;
  public int jandiIndex;
  public bool isFlag;
  public bool isBunny = false;
    public bool isAbleMoveBunny = false;
    public bool isOutBunnyAnimation = false;
  public bool isInBunnyAnimation = false;
  public GameObject BunnyIdleObject;
  public bool isAbleToReady;

  /// <summary>
  /// Sets the starting level, whose value also indexes ImageManager.JandiImage, so it must lie
  /// within that array. At level 0 with a bunny present, the bunny idle visual replaces the normal
  /// one and the bunny can move at once.
  /// </summary>
  public void SetImage(int index) {
    isFlag = true;
    jandiIndex = index;
    spriteRenderer.sprite = ImageManager.Instance.JandiImage[jandiIndex];
    this.BunnyIdleObject.SetActive(false);

    if (jandiIndex == 0) {
      if (isBunny) {
        isAbleMoveBunny = true;
        isAbleToReady = false;
        this.BunnyIdleObject.SetActive(true);
        if (GetComponent<HexaObject>().IdleObj != null) {
          GetComponent<HexaObject>().IdleObj.SetActive(false);
        }
      }
    }
    else {
      isAbleMoveBunny = false;
    }
    
    // Hits are ignored until this timer clears isFlag half a second after setup.
    Observable.Timer(TimeSpan.FromSeconds(0.5f)).Subscribe(_ => {
      isFlag = false;
    }).AddTo(gameObject);
  }

  /// <summary>
  /// Applies one hit. Example: level 2 becomes 1, shows JandiImage[1] and spawns FX_BHCrush_Lv3.
  /// Level 0 becomes -1 and removes the block, scoring 100, or 200 with a bunny, which is also
  /// collected toward goals.
  /// </summary>
  public void SetState() {
    if (isFlag == false) {
      // 연속 방지 flag
      GetComponent<HexaObject>().InitBlock();
      isFlag = true;

      // A level already below zero leaves isFlag set with no timer to clear it, so later hits do
      // nothing until SetImage runs again.
      if (jandiIndex < 0) {
        return;
      }

      jandiIndex --;

      AudioManager.PlayEffect(SoundCommon.LEGO_BLOCK);

      if (GetComponent<HexaObject>().IdleObj != null) {
        GetComponent<HexaObject>().IdleObj.SetActive(false);
      }

      if (jandiIndex < 0) {
        if (isBunny) {
          GoalManager.Instance.CollectCheck(GetComponent<HexaObject>().hexaObjectAttribute.blockType, GetComponent<HexaObject>().hexaObjectAttribute.colorType, GetComponent<HexaObject>().hexaObjectAttribute.obstacleType, GetComponent<HexaObject>());
          GameGlobalData.quest_bunny_remove ++;
          
          this.isAbleMoveBunny = false;
          
          if (GameManager.Instance.BunnyObjects.Contains(GetComponent<HexaObject>())) {
            GameManager.Instance.BunnyObjects.Remove(GetComponent<HexaObject>());            
          }
          
          AudioManager.PlayEffect(SoundCommon.BLOCK_COLLECT);

          Transform fx_bno_collect = PoolManager.Pools["PoolManager_GameEffect"].Spawn("FX_BHCollect_Lv1");
          fx_bno_collect.localPosition = ObjectUtils.Instance.GetPosCollectFX(GetComponent<HexaObject>().hexaObjectAttribute.x, GetComponent<HexaObject>().hexaObjectAttribute.y);
          fx_bno_collect.localPosition = new Vector3(fx_bno_collect.localPosition.x, fx_bno_collect.localPosition.y, fx_bno_collect.localPosition.z - 40f);
          
          Observable.Timer(TimeSpan.FromSeconds(0.833f)).Subscribe(_ => {
            if (PoolManager.Pools["PoolManager_GameEffect"].IsSpawned(fx_bno_collect)) {
              PoolManager.Pools["PoolManager_GameEffect"].Despawn(fx_bno_collect);
            }
          }).AddTo(gameObject);
        }

        GetComponent<HexaObject>().InitBlock();
        GameGlobalData.quest_jandi_remove ++;
        DestroyManager.Instance.ShowDestroyEffectAndDespawnBlock(GetComponent<HexaObject>(), false);
      }
      else {
        if (jandiIndex == 0) {
          if (isBunny) {
            isAbleToReady = false;
            this.isAbleMoveBunny = true;
            AudioManager.PlayEffect(SoundCommon.JANDI_BUNNY_IN);
            this.BunnyIdleObject.SetActive(true);
          }
        }
        else {
          this.isAbleMoveBunny = false;
        }
        spriteRenderer.sprite = ImageManager.Instance.JandiImage[jandiIndex];
      }

      Transform fx_bno = null;

      // The effect follows the new level: 3 gives Lv5, 2 gives Lv4, 1 gives Lv3, 0 gives Lv2
      // (Lv2_1 with a bunny), and below 0 gives Lv1. A level above 3 keeps the default Lv5.
      string fx = "FX_BHCrush_Lv5";

      bool _flag = true;

      if (jandiIndex == 3) {
        fx = "FX_BHCrush_Lv5";
      }
      else if (jandiIndex == 2) {
        fx = "FX_BHCrush_Lv4";
      }
      else if (jandiIndex == 1) {
        fx = "FX_BHCrush_Lv3";
      }
      else if (jandiIndex == 0) {
        if (isBunny) {
          fx = "FX_BHCrush_Lv2_1";
        }
        else {
          fx = "FX_BHCrush_Lv2";
        }
      }
      else if (jandiIndex < 0) {
        // A collected bunny scores 200 and skips the crush effect and pop sound below.
        if (isBunny) {
          _flag = false;
          ScoreManager.Instance.AddScore(200, GetComponent<HexaObject>());
        }
        else {
          ScoreManager.Instance.AddScore(100, GetComponent<HexaObject>());
        }

        fx = "FX_BHCrush_Lv1";
      }

      if (_flag) {
        AudioManager.PlayEffect(SoundCommon.JANDI_BUNNY_POP);
        fx_bno = PoolManager.Pools["PoolManager_GameEffect"].Spawn(fx);
        fx_bno.localPosition = ObjectUtils.Instance.GetPosFX(
          GetComponent<HexaObject>().hexaObjectAttribute.x,
          GetComponent<HexaObject>().hexaObjectAttribute.y
        );
      }

      // After half a second the block accepts hits again and isDeleting is cleared.
      Observable.Timer(TimeSpan.FromSeconds(0.5)).Subscribe(_ => {
        isFlag = false;
        this.GetComponent<HexaObject>().isDeleting = false;
      }).AddTo(gameObject);

      // After one second the crush effect is despawned and the normal idle visual returns at the
      // level current then, except at level 0 with a bunny, where the bunny visual stays, and
      // below 0, where it stays hidden.
      Observable.Timer(TimeSpan.FromSeconds(1)).Subscribe(_ => {
        if (PoolManager.Pools["PoolManager_GameEffect"].IsSpawned(fx_bno)) {
          PoolManager.Pools["PoolManager_GameEffect"].Despawn(fx_bno);
        }
        
        if (jandiIndex == 0) {
          if (this.isBunny) {
            
          }
          else {
            if (GetComponent<HexaObject>().IdleObj != null) {
              GetComponent<HexaObject>().IdleObj.SetActive(true);
            }
          }
        }
        else if (jandiIndex > 0) {
          if (GetComponent<HexaObject>().IdleObj != null) {
            GetComponent<HexaObject>().IdleObj.SetActive(true);
          }
        }
      }).AddTo(gameObject);
    }
  }

  /// <summary>
  /// Removes the bunny at once from the attributes and flags, hides both idle visuals and plays the
  /// out effect as a child of this block. One second later the effect is despawned, the block
  /// leaves GameManager.BunnyObjects only if that effect was still spawned, and the normal idle
  /// visual returns.
  /// </summary>
  public void ShowBunnyOutAnimation() {
    GetComponent<HexaObject>().hexaObjectAttribute.obstacleType = HexaObjectDefine.ObstacleType.None;

    this.isAbleMoveBunny = false;
    this.isBunny = false;
    
    this.BunnyIdleObject.SetActive(false);
    if (GetComponent<HexaObject>().IdleObj != null) {
      GetComponent<HexaObject>().IdleObj.SetActive(false);
    }
    
    Transform _enterEffectObject = null;
    string _idleEffectString = "FX_BHOut_Lv1";

    _enterEffectObject = PoolManager.Pools["PoolManager_GameEffect"].Spawn(_idleEffectString);
    _enterEffectObject.SetParent(this.gameObject.transform);
    _enterEffectObject.localPosition = new Vector3(0, 0, 0);
    
    Observable.Timer(TimeSpan.FromSeconds(1)).Subscribe(_ => {
      if (PoolManager.Pools["PoolManager_GameEffect"].IsSpawned(_enterEffectObject)) {
        PoolManager.Pools["PoolManager_GameEffect"].Despawn(_enterEffectObject);
        GameManager.Instance.BunnyObjects.Remove(GetComponent<HexaObject>());
      }

      if (GetComponent<HexaObject>().IdleObj != null) {
        GetComponent<HexaObject>().IdleObj.SetActive(true);
      }
    }).AddTo(gameObject);
  }

  /// <summary>
  /// Marks a bunny at once through obstacleType and flags, then plays a staged entry. After one
  /// second it spawns an effect chosen by level (4 gives Lv5 down to 0 gives Lv1, other levels keep
  /// Lv5) and plays the out sound at level 0 or the rustle sound otherwise. After two seconds the
  /// block joins GameManager.BunnyObjects, shows the bunny visual at level 0 or the normal one
  /// otherwise, and isCheckingTurn is cleared.
  /// </summary>
  public void ShowBunnyInAnimation() {
    GetComponent<HexaObject>().hexaObjectAttribute.obstacleType = HexaObjectDefine.ObstacleType.Bunny;

    if (jandiIndex == 0) {
      this.isAbleMoveBunny = true;
      // A bunny arriving on level 0 here is marked ready, whereas SetImage and SetState set
      // isAbleToReady to false when they reach level 0.
      isAbleToReady = true;
    }
    else {
      this.isAbleMoveBunny = false;
    }
    
    this.isBunny = true;
    
    Transform _enterEffectObject = null;
    string _effectString = "FX_BHIn_Lv5";

    if (jandiIndex == 4) {
      _effectString = "FX_BHIn_Lv5";
    }
    else if (jandiIndex == 3) {
      _effectString = "FX_BHIn_Lv4";
    }
    else if (jandiIndex == 2) {
      _effectString = "FX_BHIn_Lv3";
    }
    else if (jandiIndex == 1) {
      _effectString = "FX_BHIn_Lv2";
    }
    else if (jandiIndex == 0) {
      _effectString = "FX_BHIn_Lv1";
    }
    
    AudioManager.PlayEffect(SoundCommon.JANDI_BUNNY_IN);
    
    Observable.Timer(TimeSpan.FromSeconds(1)).Subscribe(_ => {
      _enterEffectObject = PoolManager.Pools["PoolManager_GameEffect"].Spawn(_effectString);
      _enterEffectObject.SetParent(this.gameObject.transform);
      _enterEffectObject.localPosition = new Vector3(0, 0, 0);
      if (jandiIndex == 0) {
        AudioManager.PlayEffect(SoundCommon.JANDI_BUNNY_OUT);
      }
      else {
        AudioManager.PlayEffect(SoundCommon.JANDI_BUNNY_RUSTLE);
      }
      
      if (GetComponent<HexaObject>().IdleObj != null) {
        GetComponent<HexaObject>().IdleObj.SetActive(false);
      }
    }).AddTo(gameObject);

    Observable.Timer(TimeSpan.FromSeconds(2)).Subscribe(_ => {
      if (PoolManager.Pools["PoolManager_GameEffect"].IsSpawned(_enterEffectObject)) {
        PoolManager.Pools["PoolManager_GameEffect"].Despawn(_enterEffectObject);
      }

      GameManager.Instance.BunnyObjects.Add(GetComponent<HexaObject>());
      
      if (jandiIndex == 0) {
        this.BunnyIdleObject.SetActive(true);
      }
      else {
        if (GetComponent<HexaObject>().IdleObj != null) {
          GetComponent<HexaObject>().IdleObj.SetActive(true);
        }
      }

      GameGlobalData.isCheckingTurn = false;
    }).AddTo(gameObject);
  }

  public void ShowBunnyIdle() {
  }
}
