/*
 * Moves a falling block toward its next grid cell, frame by frame, until nothing below it is free.
 * Update calls RunDrop, which steps the transform toward TargetPos while the state is Moving. On
 * arrival, IsFinishMoving inspects the cells below and, if one is free, FindRoute picks the next
 * cell and records it through CreateManager. SetTargetSlot and AddMovePosition start a fall from
 * outside. Neighbouring blocks read currentStateType, and the block counts as moving until
 * RunDrop's settle branch sets it to None and reports the cell to MatchManager.
 */
using DG.Tweening;
using UnityEngine;
using UniRx;
using System;

public class HexaObjectMoveController : MonoBehaviour {
  public enum State {
    None,
    WaitForMove, // move command event receive, yet move
    Moving,
    MovingEnd,
    /// <summary>
    /// Sit is the same value as None, so any check against None also matches a block at rest.
    /// </summary>
    Sit = None, // at rest, same as None
  }

  HexaObjectAttribute hexaObjectAttribute;

  public bool canMove = true;
  public bool move;
  public float velocity;

  Vector3 startPosition;
  Vector3 moveVector;
  Vector3 zVector;
  Vector3 lastPosition;

  public Transform TargetSlot;
  Vector2 TargetPos;
  DataPos targetDataPos;
  
  bool isDiagonol = false;
  bool isFirst = false;
  bool isWarp = false;

  public State currentStateType = State.None;

  public void SetStateType(State state) {
    currentStateType = state;
  }

  void Awake()
  {
    hexaObjectAttribute = GetComponent<HexaObjectAttribute>();
    SetStateType(State.None);
  }

  // 이동 정보 초기화
  public void InitMoving() {
    SetStateType(State.None);
  }

  /// <summary>
  /// Picks the next cell: straight down when that cell exists and holds no block, otherwise a lower
  /// diagonal that is empty and passes CheckLeftMove, with a coin flip deciding which diagonal is
  /// tried first. On success the state becomes Moving, TargetPos is set and the grid data is moved;
  /// when no cell qualifies, nothing changes.
  /// </summary>
  public void FindRoute() {
    // 바로 밑
    DataPos _pos = ObjectUtils.Instance.GetPositionType(hexaObjectAttribute.x, hexaObjectAttribute.y, ObjectUtils.PositionType.Down);
    if (_pos != null) {
      HexaObject _go = CreateManager.Instance.SelectBlockData(_pos.x, _pos.y);
      if (_go == null) {
        // Leaving a cell that passes CheckAddMakinBlockPosition stores the current speed on that
        // tile's createBlockVelocity, which RunDrop reads as the start speed after SetTargetSlot.
        if (CreateManager.Instance.CheckAddMakinBlockPosition(hexaObjectAttribute.x, hexaObjectAttribute.y)) {
          TileObject _tmpTile = CreateManager.Instance.SelectTileData(hexaObjectAttribute.x, hexaObjectAttribute.y);
          _tmpTile.tileObjectAttribute.createBlockVelocity = velocity;
        }

        AudioManager.PlayEffect(SoundCommon.BLOCK_DROP);

        SetStateType(State.Moving);
        TargetPos = ObjectUtils.Instance.GetPos(_pos.x, _pos.y);
        ChangeGlobalData(_pos);
        isDiagonol = false;
        return;
      }
    }

    // ramdom
    int rand = UnityEngine.Random.Range(0, 2);
    if (rand == 0) {
      // 왼쪽 대각선 아래
      _pos = ObjectUtils.Instance.GetPositionType(hexaObjectAttribute.x, hexaObjectAttribute.y, ObjectUtils.PositionType.LeftDown);
      TileObject _tmpTile = null;
      if (_pos != null) {
        HexaObject _go = CreateManager.Instance.SelectBlockData(_pos.x, _pos.y);
        _tmpTile = CreateManager.Instance.SelectTileData(_pos.x, _pos.y);
        if (_go == null) {
          if (!CheckLeftMove(_pos)) {
            if (CreateManager.Instance.CheckAddMakinBlockPosition(hexaObjectAttribute.x, hexaObjectAttribute.y)) {
              TileObject _myTile = CreateManager.Instance.SelectTileData(hexaObjectAttribute.x, hexaObjectAttribute.y);
              _myTile.tileObjectAttribute.createBlockVelocity = velocity;
            }

            AudioManager.PlayEffect(SoundCommon.BLOCK_DROP);

            SetStateType(State.Moving);
            TargetPos = ObjectUtils.Instance.GetPos(_pos.x, _pos.y);
            ChangeGlobalData(_pos);
            isDiagonol = true;
            return;
          }
        }
      }
      // 오른쪽 대각선 아래
      _pos = ObjectUtils.Instance.GetPositionType(hexaObjectAttribute.x, hexaObjectAttribute.y, ObjectUtils.PositionType.RightDown);
      if (_pos != null) {
        HexaObject _go = CreateManager.Instance.SelectBlockData(_pos.x, _pos.y);
        
        _tmpTile = CreateManager.Instance.SelectTileData(_pos.x, _pos.y);
        
        if (_go == null) {
          if (!CheckLeftMove(_pos)) {
            if (CreateManager.Instance.CheckAddMakinBlockPosition(hexaObjectAttribute.x, hexaObjectAttribute.y)) {
              TileObject _myTile = CreateManager.Instance.SelectTileData(hexaObjectAttribute.x, hexaObjectAttribute.y);
              _myTile.tileObjectAttribute.createBlockVelocity = velocity;
            }
            
            AudioManager.PlayEffect(SoundCommon.BLOCK_DROP);

            SetStateType(State.Moving);
            TargetPos = ObjectUtils.Instance.GetPos(_pos.x, _pos.y);
            ChangeGlobalData(_pos);
            isDiagonol = true;
            return;
          }
        }
      }
    }
    else {
      _pos = null;
      // 오른쪽 대각선 아래
      _pos = ObjectUtils.Instance.GetPositionType(hexaObjectAttribute.x, hexaObjectAttribute.y, ObjectUtils.PositionType.RightDown);
      if (_pos != null) {
        HexaObject _go = CreateManager.Instance.SelectBlockData(_pos.x, _pos.y);
        
        TileObject _tmpTile = CreateManager.Instance.SelectTileData(_pos.x, _pos.y);
        
        if (_go == null) {
          if (!CheckLeftMove(_pos)) {
            if (CreateManager.Instance.CheckAddMakinBlockPosition(hexaObjectAttribute.x, hexaObjectAttribute.y)) {
              TileObject _myTile = CreateManager.Instance.SelectTileData(hexaObjectAttribute.x, hexaObjectAttribute.y);
              _myTile.tileObjectAttribute.createBlockVelocity = velocity;
            }
            
            AudioManager.PlayEffect(SoundCommon.BLOCK_DROP);

            SetStateType(State.Moving);
            TargetPos = ObjectUtils.Instance.GetPos(_pos.x, _pos.y);
            ChangeGlobalData(_pos);
            isDiagonol = true;
            return;
          }
        }
      }

      // 왼쪽 대각선 아래
      _pos = ObjectUtils.Instance.GetPositionType(hexaObjectAttribute.x, hexaObjectAttribute.y, ObjectUtils.PositionType.LeftDown);
      if (_pos != null) {
        HexaObject _go = CreateManager.Instance.SelectBlockData(_pos.x, _pos.y);

        TileObject _tmpTile = CreateManager.Instance.SelectTileData(_pos.x, _pos.y);
        
        if (_go == null) {
          if (!CheckLeftMove(_pos)) {
            if (CreateManager.Instance.CheckAddMakinBlockPosition(hexaObjectAttribute.x, hexaObjectAttribute.y)) {
              TileObject _myTile = CreateManager.Instance.SelectTileData(hexaObjectAttribute.x, hexaObjectAttribute.y);
              _myTile.tileObjectAttribute.createBlockVelocity = velocity;
            }
            
            AudioManager.PlayEffect(SoundCommon.BLOCK_DROP);

            SetStateType(State.Moving);
            TargetPos = ObjectUtils.Instance.GetPos(_pos.x, _pos.y);
            ChangeGlobalData(_pos);
            isDiagonol = true;
            return;
          }
        }
      }
    }
  }
  
  /// <summary>
  /// Returns true when the given cell, or any cell reached by walking upward from it, holds a
  /// drop-able block whose state is not None. The walk passes empty cells and stops at the first
  /// non-drop-able block or where no upper cell exists. Example: with the target empty, the cell
  /// above it empty and the next one holding a block in state Moving, the result is true and the
  /// diagonal move is refused.
  /// </summary>
  bool CheckLeftMove(DataPos pos) {
    bool flag = false;
    
    if (pos != null) {
      HexaObject _go = CreateManager.Instance.SelectBlockData(pos.x, pos.y);
      if (_go != null) {
        if (_go.hexaObjectAttribute.isDropAble && _go.hexaObjectMoveController.currentStateType != State.None) {
          flag = true;
        }
      }
    }
    
    while (pos != null) {
      pos = ObjectUtils.Instance.GetPositionType(pos.x, pos.y, ObjectUtils.PositionType.Top);
      if (pos != null) {
        HexaObject _go = CreateManager.Instance.SelectBlockData(pos.x, pos.y);
        if (_go != null) {
          if (_go.hexaObjectAttribute.isDropAble && _go.hexaObjectMoveController.currentStateType != State.None) {
            flag = true;
          }
        }

        if (_go != null) {
          if (!_go.hexaObjectAttribute.isDropAble) {
            break;
          }
        }
      }
    }
    
    return flag;
  }
  
  /// <summary>
  /// Returns false when the cell below is empty, or when a lower diagonal cell is empty and its
  /// column is not marked in DropManager.isStopToLint. A BringDown_1 obstacle on a Bringdown_Tile
  /// overrides this: it is collected and removed at once, and true is returned.
  /// </summary>
  bool IsFinishMoving() {
    bool isFinish = true;
    DataPos _pos;
    HexaObject _go;
    // 바로 밑
    _pos = ObjectUtils.Instance.GetPositionType(hexaObjectAttribute.x, hexaObjectAttribute.y, ObjectUtils.PositionType.Down);
    if (_pos != null) {
      _go = CreateManager.Instance.SelectBlockData(_pos.x, _pos.y);
      if (_go == null) {
        isFinish = false;
      }
    }
    // 왼쪽 대각선 아래
    _pos = ObjectUtils.Instance.GetPositionType(hexaObjectAttribute.x, hexaObjectAttribute.y, ObjectUtils.PositionType.LeftDown);
    if (_pos != null) {
      if (DropManager.Instance.isStopToLint[_pos.x] == false) {
        _go = CreateManager.Instance.SelectBlockData(_pos.x, _pos.y);
        if (_go == null) {
          isFinish = false;
        }
      }
    }
    // 오른쪽 대각선 아래
    _pos = ObjectUtils.Instance.GetPositionType(hexaObjectAttribute.x, hexaObjectAttribute.y, ObjectUtils.PositionType.RightDown);
    if (_pos != null) {
      if (DropManager.Instance.isStopToLint[_pos.x] == false) {
        HexaObject go = CreateManager.Instance.SelectBlockData(_pos.x, _pos.y);
        if (go == null) {
          isFinish = false;
        }
      }
    }

    if (CheckBringDown()) {
      currentStateType = State.WaitForMove;
      // Marking this column makes the IsFinishMoving of neighbouring blocks ignore diagonal cells
      // in it until the timer clears the mark 0.6 seconds later.
      DropManager.Instance.isStopToLint[hexaObjectAttribute.x] = true;
      GoalManager.Instance.CollectCheck(hexaObjectAttribute.blockType, hexaObjectAttribute.colorType, hexaObjectAttribute.obstacleType, GetComponent<HexaObject>());
      isFinish = true;
      DestroyManager.Instance.DeleteImmediatelyOnly(GetComponent<HexaObject>());
      Observable.Timer(TimeSpan.FromSeconds(0.6f)).Subscribe(_ => {
        DropManager.Instance.isStopToLint[hexaObjectAttribute.x] = false;
      });
    }
    
    return isFinish;
  }

  void Update()
  {
    RunDrop();
  }

  // 블럭이 이동할 TargetPos를 세팅한다.
  public void SetTargetSlot(DataPos pos) {
    // Unlike FindRoute, this moves neither the grid data nor the transform; isFirst lets the first
    // moving frame take its start speed from the tile's createBlockVelocity.
    currentStateType = State.Moving;
    TargetPos = ObjectUtils.Instance.GetPos(pos.x, pos.y);
    isFirst = true;
  }

  public void RunDrop() {
    // Unity's overloaded equality makes a destroyed component equal null, so calls on a destroyed
    // block return here.
    if (this == null) {
      return;
    }
    
    moveVector.x = 0;
    moveVector.y = 0;

    if (currentStateType == State.Moving &&
      (transform.localPosition.x != TargetPos.x || transform.localPosition.y != TargetPos.y)) {
      if (!move) {
        if (Vector2.Distance(transform.localPosition, TargetPos) > 0.001f) {
          move = true;
          velocity = GameGlobalData.dropFirstVelocity;
          if (isFirst) {
            if (CreateManager.Instance.CheckAddMakinBlockPosition(hexaObjectAttribute.x, hexaObjectAttribute.y)) {
              TileObject _tmpTile = CreateManager.Instance.SelectTileData(hexaObjectAttribute.x, hexaObjectAttribute.y);
              if (_tmpTile != null) {
                velocity = _tmpTile.tileObjectAttribute.createBlockVelocity;
              }
            }

            isFirst = false;
          }
        }
      }

      velocity += GameGlobalData.dropAccelate * Time.deltaTime;
      // This assignment replaces both the start speed and the acceleration above, so the speed
      // used is 8 units per second, or dropMaxVelocity if that is lower.
      velocity = 8;

      if (velocity > GameGlobalData.dropMaxVelocity) {
        velocity = GameGlobalData.dropMaxVelocity;
      }

      lastPosition = transform.localPosition;

      // An axis within one frame's travel of its target snaps onto it, so a step never passes the
      // target on that axis; at speed 8 and 60 frames per second the threshold is about 0.133
      // units.
      if (Mathf.Abs(transform.localPosition.x - TargetPos.x) < velocity * Time.deltaTime) {
        zVector = transform.localPosition;
        zVector.x = TargetPos.x;
        transform.localPosition = zVector;
      }

      if (Mathf.Abs(transform.localPosition.y - TargetPos.y) < velocity * Time.deltaTime) {
        zVector = transform.localPosition;
        zVector.y = TargetPos.y;
        transform.localPosition = zVector;
      }

      if (transform.localPosition.x == TargetPos.x &&
        transform.localPosition.y == TargetPos.y) {
        // A block that entered through a warp switches off the WarpHole_1 effect on its cell's
        // tile once it lands.
        if (isWarp) {
          TileObject _tile = CreateManager.Instance.SelectTileData(hexaObjectAttribute.x, hexaObjectAttribute.y);
          if (_tile != null) {
            _tile.TopLayerObj.GetComponentInChildren<WarpHole_1>().SetActive(false);
            isWarp = false;
          }
        }

        // When a cell below is free, FindRoute sets a new TargetPos in the same frame and the fall
        // continues; otherwise the block already sits on TargetPos and the next frame takes the
        // settle branch.
        if (!IsFinishMoving()) {
          FindRoute();
        }
      }

      // 위치 비교
      if (transform.localPosition.x < TargetPos.x) {
        moveVector.x = 0.04f;
      }
      if (transform.localPosition.x > TargetPos.x) {
        moveVector.x = -0.04f;
      }
      if (transform.localPosition.y < TargetPos.y) {
        if (isDiagonol) {
          moveVector.y = 0.04f;
        }
        else {
          moveVector.y = 0.1f;
        }
      }
      if (transform.localPosition.y > TargetPos.y) {
        if (isDiagonol) {
          moveVector.y = -0.04f;
        }
        else {
          moveVector.y = -0.1f;
        }
      }

      moveVector = moveVector.normalized * velocity;
      transform.localPosition += (moveVector * Time.deltaTime);
    }
    else {
      // Runs once per fall because move is cleared here: the cell goes to
      // MatchManager.AddChangedPosition, the state returns to None, and SetDrop stays true for
      // 0.167 seconds.
      if (move) {
        move = false;
        velocity = 0;

        MatchManager.Instance.AddChangedPosition(hexaObjectAttribute.x, hexaObjectAttribute.y);
        SetStateType(State.None);
        GetComponent<HexaObject>().SetDrop(true);
        Observable.Timer(TimeSpan.FromSeconds(0.167f)).Subscribe(_ => {
          GetComponent<HexaObject>().SetDrop(false);
        });

      }
    }
  }

  /// <summary>
  /// Returns true only for a BringDown_1 obstacle whose cell has a tile of type Bringdown_Tile; no
  /// tile gives false.
  /// </summary>
  private bool CheckBringDown() {
    if (hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.BringDown_1) {
      TileObject _tile = CreateManager.Instance.SelectTileData(hexaObjectAttribute.x, hexaObjectAttribute.y);
      if (_tile != null) {
        if (_tile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Bringdown_Tile) {
          return true;
        }
      }
    }

    return false;
  }

  /// <summary>
  /// Starts a fall for a block entering at pos: it records pos in the grid data, places the
  /// transform at the cell two rows off (pos.y - 2) shifted -0.4 in local y, and targets pos. The
  /// idle visual's tweens are killed and it grows from 0.1 to full scale in 0.32 seconds; _isWarp
  /// makes RunDrop switch off the warp hole on arrival.
  /// </summary>
  public void AddMovePosition(DataPos pos, bool _isWarp = false) {
    isWarp = _isWarp;

    currentStateType = State.Moving;
    ChangeGlobalData(pos);
    transform.localPosition = ObjectUtils.Instance.GetPos(pos.x, pos.y - 2) + new Vector2(0, -0.4f);
    TargetPos = ObjectUtils.Instance.GetPos(pos.x, pos.y);
    
    GetComponent<HexaObject>().IdleObj.transform.DOKill();
    GetComponent<HexaObject>().IdleObj.transform.localScale = new Vector3(0.1f, 0.1f, 1f);
    GetComponent<HexaObject>().IdleObj.transform.DOScale(new Vector3(1f, 1f, 1f), 0.32f);
  }
  
  void ChangeGlobalData(DataPos pos) {
    CreateManager.Instance.ConvertBlockData(hexaObjectAttribute.x, hexaObjectAttribute.y, pos.x, pos.y);
  }
}
