/*
 * Detects when the 9x9 board has no usable move and rearranges blocks so play can continue.
 * isShuffle applies the same selection and rules as InitShuffle but only returns the verdict,
 * while InitShuffle acts on it. Both gather eligible blocks and their cells into parallel lists,
 * then test whether some color has three or more blocks and whether a streak position exists; if
 * not, they add special and shield blocks to the pool and test again. When a shuffle is allowed,
 * OnShuffleAble permutes the collected cells and moves blocks until the board has no ready streak
 * but SwapAbleManager still finds a move. SettingColor then animates the result, sends an app
 * event and raises Shuffle_End, while each failing branch raises Shuffle_Fail on TimelineManager
 * instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static HexaObjectDefine;
using AppEventParam;
using DG.Tweening;
public class ShuffleManager : Singleton<ShuffleManager>
{
	/// <summary>
	/// Banner that SettingColor slides in and out. Start hides it so it is only visible during a
	/// shuffle.
	/// </summary>
	public GameObject ShuffleText;
	/// <summary>
	/// Pool of blocks whose cells are shuffled. BlocksPos and colors are appended in the same
	/// order, so entry i of BlocksPos starts as the cell of block i and becomes its destination
	/// once shuffleListV has permuted the list.
	/// </summary>
	private List<HexaObject> shufflAbleBlocks = new List<HexaObject>();
	/// <summary>
	/// Special blocks and Shield obstacles with no obstacle layer. They join the shuffle pool only
	/// when the ordinary blocks alone fail IsShuffleAble or IsSuffleAblePos.
	/// </summary>
	private List<HexaObject> shufflAbleSpecialBlocks = new List<HexaObject>();
	private List<Vector2> BlocksPos = new List<Vector2>();
	private List<ColorType> colors = new List<ColorType>();
	protected ShuffleManager() { }
	void Start()
	{
		ShuffleText.SetActive(false);
	}
    /// <summary>
    /// Returns whether InitShuffle would go ahead right now. It repeats the same collection and
    /// rule chain but moves nothing and raises no timeline events. It rebuilds the shared lists,
    /// and InitShuffle rebuilds them again, so calling this first leaves nothing behind that
    /// InitShuffle relies on.
    /// </summary>
    public bool isShuffle()
    {
        HintManager.Instance.StopHint();
        bool suffleable = false;
        if(shufflAbleBlocks != null)
        {
            shufflAbleBlocks.Clear();
            colors.Clear();
            BlocksPos.Clear();
            shufflAbleSpecialBlocks.Clear();
        } 
        else
        {
            shufflAbleBlocks = new List<HexaObject>();
            shufflAbleSpecialBlocks = new List<HexaObject>();
        } 


        // Visits every cell of the 9x9 grid. An empty cell gives a null block, which passes none
        // of the three tests. A block that passes both the first and the second test is added to
        // both lists.
        for (int i = 0; i < 9; i++)
		{
			for (int j = 0; j < 9; j++)
			{
				HexaObject block = CreateManager.Instance.SelectBlockData(i, j);
                //일반 블럭일때
				if (block!= null && block.hexaObjectAttribute.isShuffleAble && block.hexaObjectAttribute.isRemoveAble && block.hexaObjectAttribute.obstacleLayerType == ObstacleLayerType.None)
				{
					shufflAbleBlocks.Add(block);
					colors.Add(block.hexaObjectAttribute.colorType);
					BlocksPos.Add(new Vector2(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y));
				}
                if(block != null && block.hexaObjectAttribute.isSpecialBlock  && block.hexaObjectAttribute.isRemoveAble && block.hexaObjectAttribute.obstacleLayerType == ObstacleLayerType.None)
                {
                    shufflAbleSpecialBlocks.Add(block);
                }
                // Shields are pooled whenever no obstacle layer covers them; isShuffleAble and
                // isRemoveAble are not tested for them.
                if(block != null && block.hexaObjectAttribute.obstacleType == ObstacleType.Shield && block.hexaObjectAttribute.obstacleLayerType == ObstacleLayerType.None)
                {
                    shufflAbleSpecialBlocks.Add(block);
                }
            }
		} 
        
        //Shufflef에 들어갈 블럭이 설정된 후에도 shuffle이 불가능하다면
        if (!IsShuffleAble() || !IsSuffleAblePos())
        {
            // With nothing to add from the special list, suffleable stays false.
            if(shufflAbleSpecialBlocks.Count > 0) 
            {
                for (int i = 0; i < shufflAbleSpecialBlocks.Count; i++)
                {
                    shufflAbleBlocks.Add(shufflAbleSpecialBlocks[i]);
                    colors.Add(shufflAbleSpecialBlocks[i].hexaObjectAttribute.colorType);
                    BlocksPos.Add(new Vector2(shufflAbleSpecialBlocks[i].hexaObjectAttribute.x, shufflAbleSpecialBlocks[i].hexaObjectAttribute.y));
                }
                
                // shuffle을 진행 할 수 있는 색블럭이 2개인데 special로 줄 불럭이 없을 때, special 리스트에 있는 블럭이 2개 이상 일 경우.
                // 색블럭의 개수가 3개 미만이라 shuffle을 True로 진행할 수 없을 때 ,
                // 또한 shufflAbleBlocks 리스트에 ufo 있을경우에 부스터 순서 체크
                if (!IsShuffleAble() || !IsSuffleAblePos())
                {
                    
                    // Still failing after the specials were added. The result is true only if
                    // IsSuffleAbleForSpecial passes with two or more pool entries, or with exactly
                    // one entry that is a UFO; any other case leaves false.
                    if(shufflAbleSpecialBlocks.Count > 1 && IsSuffleAbleForSpecial())
                    {
                        suffleable = true;
                    }else if(shufflAbleSpecialBlocks.Count == 1 && IsSuffleAbleForSpecial())
                    {
                        if(shufflAbleSpecialBlocks[0].hexaObjectAttribute.blockType == BlockType.UFO)
                        {
                            suffleable = true;
                        }
                    }
                }
                else
                {
                    if(IsShuffleAble()) suffleable = true;
                    else
                    {
                        suffleable = false;
                    }
                }

                
               

            }  
        }else {
            suffleable = true;
        }

        return suffleable;
    }
    /// <summary>
    /// Starts a shuffle by raising Shuffle_Start, then runs the same eligibility chain as
    /// isShuffle. It calls OnShuffleAble wherever isShuffle would return true and raises
    /// Shuffle_Fail on every other branch.
    /// </summary>
    public void InitShuffle()
    {
        
        HintManager.Instance.StopHint();
        TimelineManager.Instance.SetEventType(TimelineManager.EventType.Shuffle_Start);
        if (shufflAbleBlocks != null)
		{
			shufflAbleBlocks.Clear();
			colors.Clear();
			BlocksPos.Clear();
            shufflAbleSpecialBlocks.Clear();
		}
		else
		{
			shufflAbleBlocks = new List<HexaObject>();
            shufflAbleSpecialBlocks = new List<HexaObject>();
		}

		// Same collection rules as in isShuffle, repeated so that the pool matches the board at
		// the moment of this call.
		for (int i = 0; i < 9; i++)
		{
			for (int j = 0; j < 9; j++)
			{
				HexaObject block = CreateManager.Instance.SelectBlockData(i, j);
				if (block!= null && block.hexaObjectAttribute.isShuffleAble && block.hexaObjectAttribute.isRemoveAble && block.hexaObjectAttribute.obstacleLayerType == ObstacleLayerType.None)
				{
					shufflAbleBlocks.Add(block);
					colors.Add(block.hexaObjectAttribute.colorType);
					BlocksPos.Add(new Vector2(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y));
				}
                if(block != null && block.hexaObjectAttribute.isSpecialBlock  && block.hexaObjectAttribute.isRemoveAble && block.hexaObjectAttribute.obstacleLayerType == ObstacleLayerType.None)
                {
                    shufflAbleSpecialBlocks.Add(block);
                }
                if(block != null && block.hexaObjectAttribute.obstacleType == ObstacleType.Shield && block.hexaObjectAttribute.obstacleLayerType == ObstacleLayerType.None)
                {
                    shufflAbleSpecialBlocks.Add(block);
                }
            }
		}

        if (!IsShuffleAble() || !IsSuffleAblePos())
        {
            
            if(shufflAbleSpecialBlocks.Count > 0) 
            {
                for (int i = 0; i < shufflAbleSpecialBlocks.Count; i++)
                {
                    shufflAbleBlocks.Add(shufflAbleSpecialBlocks[i]);
                    colors.Add(shufflAbleSpecialBlocks[i].hexaObjectAttribute.colorType);
                    BlocksPos.Add(new Vector2(shufflAbleSpecialBlocks[i].hexaObjectAttribute.x, shufflAbleSpecialBlocks[i].hexaObjectAttribute.y));
                }
                
                // shuffle을 진행 할 수 있는 색블럭이 2개인데 special로 줄 불럭이 없을 때, special 리스트에 있는 블럭이 2개 이상 일 경우.
                // 색블럭의 개수가 3개 미만이라 shuffle을 True로 진행할 수 없을 때 ,
                // 또한 shufflAbleBlocks 리스트에 ufo 있을경우에 부스터 순서 체크
                bool shuffleAble = IsShuffleAble();
                // IsShuffleAble is evaluated once here and its value is reused in the else branch
                // below.
                if (!shuffleAble || !IsSuffleAblePos())
                {
                    
                    if(shufflAbleSpecialBlocks.Count > 1 && IsSuffleAbleForSpecial())
                    {
                        OnShuffleAble();
                    }else if(shufflAbleSpecialBlocks.Count == 1 && IsSuffleAbleForSpecial())
                    {
                        if(shufflAbleSpecialBlocks[0].hexaObjectAttribute.blockType == BlockType.UFO)
                        {
                            OnShuffleAble();
                        }else
                        {
                            TimelineManager.Instance.SetEventType(TimelineManager.EventType.Shuffle_Fail);
                        }
                    }else
                    {
                        TimelineManager.Instance.SetEventType(TimelineManager.EventType.Shuffle_Fail);
                    }
                    
                }
                else
                {
                    if(shuffleAble) OnShuffleAble();
                    else
                    {
                         TimelineManager.Instance.SetEventType(TimelineManager.EventType.Shuffle_Fail);
                    }
                }

                
            }else
            {
                // No specials or shields exist to fall back on, so the shuffle fails.
                TimelineManager.Instance.SetEventType(TimelineManager.EventType.Shuffle_Fail);
            }
            
        }else
        {
            OnShuffleAble();
        }
        

    }

    /// <summary>
    /// Tries random arrangements until one is accepted. An arrangement is kept only if
    /// CheckStreakAble finds no streak already formed and SwapAbleManager.CheckRemoveAble finds at
    /// least one move. Each try permutes the block positions left by the previous try, not the
    /// board from before the shuffle.
    /// </summary>
    void OnShuffleAble()
    {
        int attempts = 0;
        // ShuffleRun을 할 수 있는 조건을 적용후 돌림으로서 checkstrakeAble을 false로 돌리기 위해 while문 사용
        while(true)
        {
            ShuffleRun();
            // CheckRemoveAble is also run on the board as it stands after ShuffleRun, so its
            // probes must leave the block data unchanged.
            if(!CheckStreakAble() && SwapAbleManager.Instance.CheckRemoveAble()) 
            {
                // Shuffle할 수 있는 조건을 확인 후 
                StartCoroutine(SettingColor());
                break;
            } 
            attempts ++;
            // The counter passes 300 on the 301st rejected arrangement, so at most 301 ShuffleRun
            // calls happen before Shuffle_Fail.
            if(attempts > 300) 
            {
                TimelineManager.Instance.SetEventType(TimelineManager.EventType.Shuffle_Fail);
                break;
            }
        }
    }
    /// <summary>
    /// Decides the fallback case once specials are in the pool. It first looks for any pooled cell
    /// where ObjectUtils.isStreakForSpecial is true, then cancels that result unless the special
    /// list holds at least two entries with isSpecialBlock set, or is exactly one UFO.
    /// </summary>
    bool IsSuffleAbleForSpecial()
    {
        bool ableChange= false;
        for (int i = 0; i < BlocksPos.Count; i++)
        {
            if(ObjectUtils.Instance.isStreakForSpecial((int)BlocksPos[i].x, (int)BlocksPos[i].y))
            {
                ableChange = true;
                break;
            }
        }

        int specialCount = 0;
        for(int i = 0; i < shufflAbleSpecialBlocks.Count; i++)
        {
            if(shufflAbleSpecialBlocks[i].hexaObjectAttribute.isSpecialBlock)
            {
                specialCount++;
            }
        }

        // Shields are in the special list but are not counted here. For example, one special block
        // plus one shield gives Count 2 but specialCount 1, so the result is false. A lone UFO is
        // the only single-entry case that can pass.
        if(specialCount < 2 && !(shufflAbleSpecialBlocks.Count == 1 && shufflAbleSpecialBlocks[0].hexaObjectAttribute.blockType == BlockType.UFO)) 
        {
            ableChange = false;
        }

        return ableChange;
    }
    /// <summary>
    /// True as soon as ObjectUtils.isStreak is true at any pooled cell, checked against the board
    /// as it is now. An empty pool gives false.
    /// </summary>
    bool IsSuffleAblePos()
    {
        bool changeAble = false;
        for (int i = 0; i < BlocksPos.Count; i++)
        {
            if(ObjectUtils.Instance.isStreak((int)BlocksPos[i].x, (int)BlocksPos[i].y))
            {
                changeAble = true;
                break;
            }
        }
        Debug.Log("shuffke : " + changeAble);
        
        return changeAble;
        
    }

    /// <summary>
    /// Builds analytics parameters describing the board at shuffle time. It sends them as
    /// BLOCK_SHUFFLE_M with zero revenue through FacebookManager.
    /// </summary>
    void SendAppEventBlockShuffle()
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        float revenue = 0;


        AppEventParameters.SetParam(parameters, ParamType.LEVEL_NUMBER);
        AppEventParameters.SetParam(parameters, ParamType.STAGE_NUMBER);
        AppEventParameters.SetParam(parameters, ParamType.PLAYER_UID);
        AppEventParameters.SetParam(parameters, ParamType.LEVEL_PLAY_TYPE);



        int movableTileCount = 0;
        int emptyTileCount = 0;

        // Empty tiles are cells that have a tile but no block. Movable tiles count swappable
        // blocks, whether or not that cell has a tile.
        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                TileObject tile = CreateManager.Instance.SelectTileData(i, j);
                HexaObject block = CreateManager.Instance.SelectBlockData(i, j);
                if (tile != null && block == null)
                {
                    emptyTileCount++;
                }
                if (block != null && block.hexaObjectAttribute.isSwapAble)
                {
                    movableTileCount++;
                }
            }
        }

        parameters["NUMBER_OF_MOVABLE_TILES"] = movableTileCount;
        AppEventParameters.SetParam(parameters, ParamType.NUMBER_OF_MOVES_USED);
        parameters["NUMBER_OF_EMPTY_TILES"] = emptyTileCount;

        // BLOCK_COLORS_NOW counts distinct pool colors and ignores None and All. The dictionary is
        // used only as a set, so a special block that was also appended to shufflAbleBlocks is
        // counted once.
        int blockColorsNow = 0;
        Dictionary<ColorType, bool> blockColorDic = new Dictionary<ColorType, bool>();
        if (shufflAbleBlocks != null)
        {
            for (int i = 0; i < shufflAbleBlocks.Count; i++)
            {
                if (shufflAbleBlocks[i] == null || shufflAbleBlocks[i].hexaObjectAttribute == null)
                {
                    continue;
                }
                if (shufflAbleBlocks[i].hexaObjectAttribute.colorType == ColorType.None || shufflAbleBlocks[i].hexaObjectAttribute.colorType == ColorType.All)
                {
                    continue;
                }
                if (!blockColorDic.ContainsKey(shufflAbleBlocks[i].hexaObjectAttribute.colorType))
                {
                    blockColorDic.Add(shufflAbleBlocks[i].hexaObjectAttribute.colorType, true);
                }
            }
        }
        // Specials add their color as well, except UFOs and Shields.
        if (shufflAbleSpecialBlocks != null)
        {
            for (int i = 0; i < shufflAbleSpecialBlocks.Count; i++)
            {
                if (shufflAbleSpecialBlocks[i] == null || shufflAbleSpecialBlocks[i].hexaObjectAttribute == null)
                {
                    continue;
                }
                if (shufflAbleSpecialBlocks[i].hexaObjectAttribute.blockType == BlockType.UFO)
                {
                    continue;
                }
                if (shufflAbleSpecialBlocks[i].hexaObjectAttribute.obstacleType == ObstacleType.Shield)
                {
                    continue;
                }
                if (!blockColorDic.ContainsKey(shufflAbleSpecialBlocks[i].hexaObjectAttribute.colorType))
                {
                    blockColorDic.Add(shufflAbleSpecialBlocks[i].hexaObjectAttribute.colorType, true);
                }
            }
        }
        parameters["BLOCK_COLORS_NOW"] = blockColorDic.Count;
        // The dictionary is cleared and reused to count the distinct colors in
        // GameGlobalData.randomColorList, again ignoring None and All, for BLOCK_COLORS_DEFAULT.
        blockColorDic.Clear();

        if (GameGlobalData.randomColorList != null)
        {
            for (int i = 0; i < GameGlobalData.randomColorList.Count; i++)
            {
                if (GameGlobalData.randomColorList[i] == ColorType.None || GameGlobalData.randomColorList[i] == ColorType.All)
                {
                    continue;
                }
                if (!blockColorDic.ContainsKey(GameGlobalData.randomColorList[i]))
                {
                    blockColorDic.Add(GameGlobalData.randomColorList[i], true);
                }
            }
        }
        parameters["BLOCK_COLORS_DEFAULT"] = blockColorDic.Count;

        FacebookManager.Instance.SendAppEvent("BLOCK_SHUFFLE_M", revenue, parameters);
    }
    /// <summary>
    /// Runs after the block data has already been rearranged, so it only shows the change. The
    /// banner slides from x -1000 to 0 in 0.3 s, holds until 1 s has passed, then slides out to
    /// 1000 over 0.3 s. The blocks fade out, then each is placed at its new cell and faded back in.
    /// About 2.1 s pass before Shuffle_End is raised.
    /// </summary>
    IEnumerator SettingColor()
    {
        
        // The shuffle is counted and reported when the animation starts, before anything is shown.
        GameGlobalData.NUMBER_OF_SHUFFLES++;
        SendAppEventBlockShuffle();
        ShuffleText.SetActive(true);
        ShuffleText.transform.localPosition = new Vector3(-1000, 0, 0);
        ShuffleText.transform.DOLocalMoveX(0, 0.3f).SetEase(Ease.InCirc);
        AudioManager.PlayEffect(SoundCommon.SHUFFLE_TIME);
        yield return new WaitForSeconds(1f);
        ShuffleText.transform.DOLocalMoveX(1000, 0.3f).SetEase(Ease.OutCirc);
        yield return new WaitForSeconds(0.3f);
        for (int i = 0; i < shufflAbleBlocks.Count; i++)
		{
            shufflAbleBlocks[i].IdleObj.GetComponent<SpriteRenderer>().DOColor(Color.clear, 0.5f).SetEase(Ease.InOutQuad);
        }
        // The blocks are moved 0.3 s into the 0.5 s fade-out, so they jump to their new cells
        // while still partly visible.
        yield return new WaitForSeconds(0.3f);
        for (int i = 0; i < shufflAbleBlocks.Count; i++)
        {
            // Each view is placed at ObjectUtils.GetPos for the block's attribute coordinates,
            // raised by 0.03 on y.
            shufflAbleBlocks[i].gameObject.transform.localPosition = ObjectUtils.Instance.GetPos(shufflAbleBlocks[i].hexaObjectAttribute.x, shufflAbleBlocks[i].hexaObjectAttribute.y) + new Vector2(0, 0.03f);
            shufflAbleBlocks[i].IdleObj.GetComponent<SpriteRenderer>().DOColor(Color.white, 0.5f).SetEase(Ease.InOutQuad);
        }
        ShuffleText.SetActive(false);
        yield return new WaitForSeconds(0.5f);
        TimelineManager.Instance.SetEventType(TimelineManager.EventType.Shuffle_End);
        HintManager.Instance.ResetHintList();
    }

    /// <summary>
    /// Reads GlobalDataManager.BlockDataList directly by XYString key. It returns true at the first
    /// present, removable block where ObjectUtils.isStreak_1 is true, and false after all 81 cells.
    /// </summary>
    private bool CheckStreakAble()
    {
        for (int x = 0; x < 9; ++x)
         {
             for (int y = 0; y < 9; ++y)
             {
                 if (GlobalDataManager.Instance.BlockDataList.ContainsKey(CreateManager.Instance.XYString(x, y)) && GlobalDataManager.Instance.BlockDataList[CreateManager.Instance.XYString(x, y)] != null && GlobalDataManager.Instance.BlockDataList[CreateManager.Instance.XYString(x, y)].hexaObjectAttribute.isRemoveAble && ObjectUtils.Instance.isStreak_1(x, y) == true)
                 {                   
                     return true;
                 }
             }
         }
         return false;
     }

    /// <summary>
    /// Re-permutes BlocksPos in place, then hands each pooled block to
    /// CreateManager.ConvertBlockData. The source is the coordinates the block currently reports
    /// and the target is the i-th shuffled cell.
    /// </summary>
    void ShuffleRun()
    {
        shuffleListV(BlocksPos);
        for (int i = 0; i < shufflAbleBlocks.Count; i++)
        {
            CreateManager.Instance.ConvertBlockData( shufflAbleBlocks[i].hexaObjectAttribute.x, shufflAbleBlocks[i].hexaObjectAttribute.y, (int)BlocksPos[i].x,(int)BlocksPos[i].y);
        }
    }
    /// <summary>
    /// Overwrites only the stored x and y of the block found under the source key. The entry stays
    /// under that key in BlockDataList.
    /// </summary>
    void ChangeGlobalData(int srcX, int srcY,  int targetX,int targetY)
    {
        GlobalDataManager.Instance.BlockDataList[CreateManager.Instance.XYString(srcX, srcY)].hexaObjectAttribute.x = targetX;
        GlobalDataManager.Instance.BlockDataList[CreateManager.Instance.XYString(srcX, srcY)].hexaObjectAttribute.y = targetY;
        
    }
    /// <summary>
    /// Counts pooled blocks per color into seven slots, Red through Pink, and ignores any other
    /// color. The result is true if any slot reaches 3. For example, 2 Red and 3 Blue give Slots[4]
    /// = 3, so the result is true, while 2 of each color gives false. An empty pool gives false.
    /// </summary>
    bool IsShuffleAble()
    {
        bool shuffle = false;
        int[] Slots = new int[7];
        if(shufflAbleBlocks.Count > 0) 
        {
            for (int i = 0; i < shufflAbleBlocks.Count; i++)
            {
                if (shufflAbleBlocks[i].hexaObjectAttribute.colorType == ColorType.Red) Slots[0]++;
                else if (shufflAbleBlocks[i].hexaObjectAttribute.colorType == ColorType.Orange) Slots[1]++;
                else if (shufflAbleBlocks[i].hexaObjectAttribute.colorType == ColorType.Yellow) Slots[2]++;
                else if (shufflAbleBlocks[i].hexaObjectAttribute.colorType == ColorType.Green) Slots[3]++;
                else if (shufflAbleBlocks[i].hexaObjectAttribute.colorType == ColorType.Blue) Slots[4]++;
                else if (shufflAbleBlocks[i].hexaObjectAttribute.colorType == ColorType.Purple) Slots[5]++;
                else if (shufflAbleBlocks[i].hexaObjectAttribute.colorType == ColorType.Pink) Slots[6]++;
            }

            for (int i = 0; i < Slots.Length; i++)
            {
                if (Slots[i] >= 3)
                {
                    shuffle = true;
                }
            }
        }else
        {
            shuffle = false;
        }
      
        Debug.Log("shuffle " + shuffle);
        return shuffle;
    }

    void ShuffleForAbleBlock()
    {
        
    }
    
    /// <summary>
    /// In-place Fisher–Yates shuffle. Random.Range with int arguments excludes its upper bound, so
    /// index i swaps with a random index from i to Count-1, possibly itself. With 3 entries, i=0
    /// picks from 0..2, i=1 from 1..2, and i=2 only 2.
    /// </summary>
    void shuffleListV(List<Vector2> _list)
    {
        
        for (int i = 0; i < _list.Count; i++)
        {
            Vector2 tmp = _list[i];
            int rand = Random.Range(i, _list.Count);
            _list[i] = _list[rand];
            _list[rand] = tmp;
        }

        
    }
}
