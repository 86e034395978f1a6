/*
 * Keeps the player's move counter and its two on-screen displays, and tweens hex blocks to the
 * grid cells that CreateManager assigns after a swap, revert or drop. SwapBlock records both
 * cells, has CreateManager exchange the block data, picks a swap kind, then tweens each block and
 * reports an end event to TimelineManager when the tween finishes. RevertSwapBlock undoes the last
 * exchange from the recorded cells and clears them. MoveCount spends one move and switches to the
 * pulsing five-left display at five, while AddMoveShow gives moves back one by one with pooled
 * effects. State shared across calls: moveCount, tr1, swipeDirection and the two lastConvert
 * positions.
 */
using DG.Tweening;
using PathologicalGames;
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class MoveManager : Singleton<MoveManager>
{
	/// <summary>
	/// Chooses which TimelineManager end event a finished block tween raises: Swap, Revert,
	/// RainBowSwap and SpecialSwap each map to one event, while SapSwap, Move and Drop raise none
	/// in the methods below.
	/// </summary>
	public enum BlockMovePositionType
	{
		Swap = 0,
		Revert = 1,
		Move = 2,
		Drop = 3,
		RainBowSwap = 4,
		SpecialSwap = 5,
		SapSwap = 6
	}

	[HideInInspector]
	public DOTweenAnimation anim_BlockMove;

	/// <summary>
	/// SwapBlock resets this to Move at the start of every swap.
	/// </summary>
	public MoveManager.BlockMovePositionType blockMovePositionType = MoveManager.BlockMovePositionType.Move;

	/// <summary>
	/// Written by SwapBlock from GetSwipeDirection and read by CheckNoSwap to pick the nudge
	/// direction.
	/// </summary>
	public ObjectUtils.PositionType swipeDirection;

	public GameObject MoveObj;

	/// <summary>
	/// Shown in place of MoveObj once five or fewer moves remain.
	/// </summary>
	public GameObject MoveObj_5LEft;

	public Text MoveCountText;

	public Text MoveCountText_5Left;

	public int moveCount;

	/// <summary>
	/// A dst x of -1 means there is no swap to revert, because RevertSwapBlock tests
	/// lastConvertDstPos.x &gt; -1 before undoing anything.
	/// </summary>
	public DataPos lastConvertSrcPos = new DataPos();

	public DataPos lastConvertDstPos = new DataPos();

	/// <summary>
	/// Looping pulse on the five-left display. It is created once by TweenManager.MoveTextLoop and
	/// restarted afterwards instead of being rebuilt, and it is paused when moves run out.
	/// </summary>
	public Sequence tr1;

	public Sequence tr2;

	protected MoveManager()
	{
	}

	/// <summary>
	/// Shows the full counter and hides the five-left variant, so moveCount must already hold the
	/// level's starting value.
	/// </summary>
	public void InitMoveCount()
	{
		this.MoveCountText.text = this.moveCount.ToString();
		this.MoveObj.SetActive(true);
		this.MoveObj_5LEft.SetActive(false);
	}

	/// <summary>
	/// Shows moveCount - cnt + 1 without changing moveCount. For example, with moveCount 4 the text
	/// reads 4 for cnt 1 and 1 for cnt 4.
	/// </summary>
	public void ShowFinaleMoveCount(int cnt)
	{
		this.MoveCountText.text = (this.moveCount - cnt + 1).ToString();
		this.MoveCountText_5Left.text = (this.moveCount - cnt + 1).ToString();
	}

	/// <summary>
	/// Spends one move, counts it in the global total and refreshes both texts.
	/// </summary>
	public void MoveCount()
	{
		this.moveCount--;
		GameGlobalData.NUMBER_OF_MOVES_USED++;
		// Clamps at zero. Pausing tr1 mid-pulse could leave the display scaled up, so its scale is
		// reset to 1.
		if (this.moveCount <= 0)
		{
			this.moveCount = 0;
			if (this.tr1 != null)
			{
				this.tr1.Pause();
				this.MoveObj_5LEft.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
			}
		}
		// An exact test, so the switch to the five-left display happens only when the count steps
		// down onto 5, and only during play.
		if (this.moveCount == 5 && GameGlobalData.INGAME_STATE == GameGlobalData.GAME_PLAY)
		{
			this.MoveObj.SetActive(false);
			this.MoveObj_5LEft.SetActive(true);
			if (this.tr1 != null)
			{
				this.tr1.Restart(true, -1f);
			}
			else
			{
				this.tr1 = Singleton<TweenManager>.Instance.MoveTextLoop(this.MoveObj_5LEft.transform, 0.2f);
			}
		}
		if (GameGlobalData.INGAME_STATE == GameGlobalData.GAME_PLAY)
		{
			// Bounce feedback: scale to 1.15 over 0.2 s, then back to 1 over another 0.2 s.
			this.MoveObj.GetComponent<RectTransform>().DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).OnComplete(delegate
			{
				this.MoveObj.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f);
			});
		}
		this.MoveCountText.text = this.moveCount.ToString();
		this.MoveCountText_5Left.text = this.moveCount.ToString();
	}

	public void Add5MoveCount()
	{
		// The event id depends on isChallenge: false sends GOLD_TROPHY_CHALLENGE and true sends
		// CRYSTAL_TROPHY_CHALLENGE.
		string boosterId = (!GameGlobalData.isChallenge) ? "GOLD_TROPHY_CHALLENGE" : "CRYSTAL_TROPHY_CHALLENGE";
		Singleton<FacebookManager>.Instance.SendAppEventItemSpend(GameGlobalData.NowPlayLevel, boosterId, 1);
		if (GameGlobalData.isTreauseLevel)
		{
			AudioManager.PlayBGM(SoundCommon.INGAME_BGM_TREASURE, true);
		}
		else if (Singleton<GamePlay>.Instance.ingameBGMIdx == 0)
		{
			AudioManager.PlayBGM(SoundCommon.INGAME_BGM, true);
		}
		else
		{
			AudioManager.PlayBGM(SoundCommon.INGAME_BGM_2, true);
		}
		// StartCoroutine runs AddMoveShow up to its first wait at once, so the first extra move is
		// already counted when play resumes on the next line.
		base.StartCoroutine(this.AddMoveShow(5));
		GameGlobalData.INGAME_STATE = GameGlobalData.GAME_PLAY;
		// If the board has a possible removal, input opens again; otherwise the board is
		// reshuffled.
		if (Singleton<SwapAbleManager>.Instance.CheckRemoveAble())
		{
			Singleton<TimelineManager>.Instance.SetEventType(TimelineManager.EventType.ReadyInput);
		}
		else
		{
			Singleton<ShuffleManager>.Instance.InitShuffle();
		}
	}

	/// <summary>
	/// Unlike Add5MoveCount, this changes neither the music nor the game state, and it opens input
	/// right away while the counter is still animating.
	/// </summary>
	public void AddMoveCount(int count)
	{
		base.StartCoroutine(this.AddMoveShow(count));
		Singleton<TimelineManager>.Instance.SetEventType(TimelineManager.EventType.ReadyInput);
	}

	public void Add3MoveCount()
	{
		base.StartCoroutine(this.AddMoveShow(3));
		Singleton<TimelineManager>.Instance.SetEventType(TimelineManager.EventType.ReadyInput);
	}

	/// <summary>
	/// Adds count moves, one every 0.35 s, spawning a plus effect at the counter each time. It then
	/// switches to the five-left display if the total is 5 or less, waits 0.7 s and despawns the
	/// effects. For example, count 5 takes 1.75 s plus 0.7 s, which is 2.45 s before cleanup.
	/// </summary>
	private IEnumerator AddMoveShow(int count)
	{
		List<Transform> tmap = new List<Transform>();
		for (int i = 0; i < count; i++)
		{
			this.moveCount++;
			Transform spawn = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_ItemPlusMove");
			// Keeps the counter's x and y but sets a fixed z of -1001.
			spawn.position = new Vector3(this.MoveCountText.transform.position.x, this.MoveCountText.transform.position.y, -1001f);
			tmap.Add(spawn);
			this.MoveCountText.text = this.moveCount.ToString();
			this.MoveCountText_5Left.text = this.moveCount.ToString();
			yield return new WaitForSeconds(0.35f);
		}
		if (this.moveCount <= 5)
		{
			this.MoveObj.SetActive(false);
			this.MoveObj_5LEft.SetActive(true);
			if (this.tr1 != null)
			{
				this.tr1.Restart(true, -1f);
			}
			else
			{
				this.tr1 = Singleton<TweenManager>.Instance.MoveTextLoop(this.MoveObj_5LEft.transform, 0.2f);
			}
		}
		yield return new WaitForSeconds(0.7f);
		for (int c = 0; c < tmap.Count; c++)
		{
			// The IsSpawned check skips instances that were already returned to the pool, so
			// Despawn never runs twice on the same one.
			if (PoolManager.Pools["PoolManager_GameUI"].IsSpawned(tmap[c]))
			{
				PoolManager.Pools["PoolManager_GameUI"].Despawn(tmap[c]);
			}
		}
		yield break;
	}

	/// <summary>
	/// Exchanges the two blocks and animates both with SapSwap, which raises no timeline event. The
	/// lastConvert positions are left unchanged.
	/// </summary>
	public void SwapBlockForSap(HexaObject srcHexaObject, HexaObject dstHexaObject)
	{
		// The coordinates on the next lines are read after ConvertBlockData has run, so
		// BlockMovePosition sees the grid after the exchange.
		Singleton<CreateManager>.Instance.ConvertBlockData(srcHexaObject.hexaObjectAttribute.x, srcHexaObject.hexaObjectAttribute.y, dstHexaObject.hexaObjectAttribute.x, dstHexaObject.hexaObjectAttribute.y);
		this.BlockMovePosition(srcHexaObject.hexaObjectAttribute.x, srcHexaObject.hexaObjectAttribute.y, MoveManager.BlockMovePositionType.SapSwap, true);
		this.BlockMovePosition(dstHexaObject.hexaObjectAttribute.x, dstHexaObject.hexaObjectAttribute.y, MoveManager.BlockMovePositionType.SapSwap, true);
	}

	/// <summary>
	/// Nudges the block 0.1 toward swipeDirection for 0.05 s through MoveBlockFence. It reads the
	/// field, not posType. Top gives (0, 0.1), RightDown gives (0.1, -0.1), and any direction not
	/// listed, such as Left or Right, gives a zero offset.
	/// </summary>
	private void CheckNoSwap(HexaObject block, ObjectUtils.PositionType posType)
	{
		float num = 0f;
		float num2 = 0f;
		float strength = 0.1f;
		float duration = 0.05f;
		if (this.swipeDirection == ObjectUtils.PositionType.Top)
		{
			num = 0f;
			num2 = strength;
		}
		else if (this.swipeDirection == ObjectUtils.PositionType.LeftTop)
		{
			num = -strength;
			num2 = strength;
		}
		else if (this.swipeDirection == ObjectUtils.PositionType.LeftDown)
		{
			num = -strength;
			num2 = -strength;
		}
		else if (this.swipeDirection == ObjectUtils.PositionType.Down)
		{
			num = 0f;
			num2 = -strength;
		}
		else if (this.swipeDirection == ObjectUtils.PositionType.RightDown)
		{
			num = strength;
			num2 = -strength;
		}
		else if (this.swipeDirection == ObjectUtils.PositionType.RightTop)
		{
			num = strength;
			num2 = strength;
		}
		Singleton<TweenManager>.Instance.MoveBlockFence(block.transform, num, num2, duration);
	}

	/// <summary>
	/// Records both cells for a possible revert, exchanges the data, then picks the animation. A
	/// UFO on a normal obstacle layer paired with a normal block uses RainBowSwap. Two special
	/// blocks on normal layers use SpecialSwap. Anything else uses Swap. In the RainBowSwap and
	/// Swap cases both tweens raise the same end event, so TimelineManager receives it twice.
	/// </summary>
	public void SwapBlock(HexaObject srcHexaObject, HexaObject dstHexaObject)
	{
		this.blockMovePositionType = MoveManager.BlockMovePositionType.Move;
		this.swipeDirection = this.GetSwipeDirection(srcHexaObject.hexaObjectAttribute.x, srcHexaObject.hexaObjectAttribute.y, dstHexaObject.hexaObjectAttribute.x, dstHexaObject.hexaObjectAttribute.y);
		this.lastConvertSrcPos.x = srcHexaObject.hexaObjectAttribute.x;
		this.lastConvertSrcPos.y = srcHexaObject.hexaObjectAttribute.y;
		this.lastConvertDstPos.x = dstHexaObject.hexaObjectAttribute.x;
		this.lastConvertDstPos.y = dstHexaObject.hexaObjectAttribute.y;
		Singleton<CreateManager>.Instance.ConvertBlockData(srcHexaObject.hexaObjectAttribute.x, srcHexaObject.hexaObjectAttribute.y, dstHexaObject.hexaObjectAttribute.x, dstHexaObject.hexaObjectAttribute.y);
		if ((srcHexaObject.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.UFO && srcHexaObject.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Normal && dstHexaObject.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.Normal) || (dstHexaObject.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.UFO && dstHexaObject.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Normal && srcHexaObject.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.Normal))
		{
			this.BlockMovePosition(srcHexaObject.hexaObjectAttribute.x, srcHexaObject.hexaObjectAttribute.y, MoveManager.BlockMovePositionType.RainBowSwap, true);
			this.BlockReturnPosition(dstHexaObject.hexaObjectAttribute.x, dstHexaObject.hexaObjectAttribute.y, MoveManager.BlockMovePositionType.RainBowSwap);
		}
		else if (srcHexaObject.hexaObjectAttribute.isSpecialBlock && srcHexaObject.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Normal && dstHexaObject.hexaObjectAttribute.isSpecialBlock && dstHexaObject.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Normal)
		{
			this.BlockMovePosition(srcHexaObject.hexaObjectAttribute.x, srcHexaObject.hexaObjectAttribute.y, MoveManager.BlockMovePositionType.SpecialSwap, true);
			// Because false is passed, this block is not tweened. Only its z is offset, and
			// Special_SwapEnd is raised after swapSpeed seconds by a timer.
			this.BlockMovePosition(dstHexaObject.hexaObjectAttribute.x, dstHexaObject.hexaObjectAttribute.y, MoveManager.BlockMovePositionType.SpecialSwap, false);
		}
		else
		{
			this.BlockMovePosition(srcHexaObject.hexaObjectAttribute.x, srcHexaObject.hexaObjectAttribute.y, MoveManager.BlockMovePositionType.Swap, true);
			this.BlockReturnPosition(dstHexaObject.hexaObjectAttribute.x, dstHexaObject.hexaObjectAttribute.y, MoveManager.BlockMovePositionType.Swap);
		}
	}

	/// <summary>
	/// With recorded cells, it restores the data, moves both blocks back (each tween raises
	/// MatchMiss_End) and clears the record. With nothing recorded, it raises MatchMiss_End
	/// directly so the timeline still moves on.
	/// </summary>
	public void RevertSwapBlock()
	{
		if (this.lastConvertDstPos.x > -1)
		{
			Singleton<CreateManager>.Instance.RevertBlockData();
			this.BlockMovePosition(this.lastConvertSrcPos.x, this.lastConvertSrcPos.y, MoveManager.BlockMovePositionType.Revert, true);
			this.BlockMovePosition(this.lastConvertDstPos.x, this.lastConvertDstPos.y, MoveManager.BlockMovePositionType.Revert, true);
			this.RevertSwapBlock_Reset();
		}
		else
		{
			Singleton<TimelineManager>.Instance.SetEventType(TimelineManager.EventType.MatchMiss_End);
		}
	}

	/// <summary>
	/// Sets every coordinate to -1, the sentinel that RevertSwapBlock checks.
	/// </summary>
	public void RevertSwapBlock_Reset()
	{
		this.lastConvertSrcPos.x = -1;
		this.lastConvertSrcPos.y = -1;
		this.lastConvertDstPos.x = -1;
		this.lastConvertDstPos.y = -1;
	}

	/// <summary>
	/// Looks up the block at the cell and does nothing, not even raise an event, if the cell is
	/// empty. Reverts are not reported to MatchManager as changed positions.
	/// </summary>
	public void BlockMovePosition(int posX, int posY, MoveManager.BlockMovePositionType type, bool showAnimation = true)
	{
		HexaObject src = Singleton<CreateManager>.Instance.SelectBlockData(posX, posY);
		if (src != null)
		{
			if (type != MoveManager.BlockMovePositionType.Revert)
			{
				Singleton<MatchManager>.Instance.AddChangedPosition(src.hexaObjectAttribute.x, src.hexaObjectAttribute.y);
			}
			if (showAnimation)
			{
				// The scale goes up over half of swapSpeed and back down over the other half,
				// while the move takes the full swapSpeed. For example, swapSpeed 0.3 gives 0.15 s
				// up and 0.15 s down.
				src.transform.DOScale(Vector3.one * 1.15f, Singleton<PublishSetting>.Instance.swapSpeed * 0.5f).SetEase(Ease.InCirc).OnComplete(delegate
				{
					src.transform.DOScale(Vector3.one, Singleton<PublishSetting>.Instance.swapSpeed * 0.5f).SetEase(Ease.OutCirc);
				});
				// The target comes from the block's own attribute coordinates, so the block goes
				// wherever the data layer placed it.
				src.transform.DOLocalMove(Singleton<ObjectUtils>.Instance.GetPos(src.hexaObjectAttribute.x, src.hexaObjectAttribute.y), Singleton<PublishSetting>.Instance.swapSpeed, false).SetEase(Ease.InOutCirc).OnComplete(delegate
				{
					if (type == MoveManager.BlockMovePositionType.Swap)
					{
						Singleton<TimelineManager>.Instance.SetEventType(TimelineManager.EventType.Swap_End);
					}
					else if (type == MoveManager.BlockMovePositionType.Revert)
					{
						Singleton<TimelineManager>.Instance.SetEventType(TimelineManager.EventType.MatchMiss_End);
					}
					else if (type == MoveManager.BlockMovePositionType.RainBowSwap)
					{
						Singleton<TimelineManager>.Instance.SetEventType(TimelineManager.EventType.RainBow_SwapEnd);
					}
					else if (type == MoveManager.BlockMovePositionType.SpecialSwap)
					{
						Singleton<TimelineManager>.Instance.SetEventType(TimelineManager.EventType.Special_SwapEnd);
					}
					else if (type == MoveManager.BlockMovePositionType.SapSwap)
					{
					}
				});
			}
			else
			{
				// Each call adds another 0.1 to the current z.
				src.transform.localPosition = new Vector3(src.transform.localPosition.x, src.transform.localPosition.y, src.transform.localPosition.z + 0.1f);
				// AddTo ties the timer to this GameObject, so destroying the object disposes the
				// pending callback.
				Observable.Timer(TimeSpan.FromSeconds((double)Singleton<PublishSetting>.Instance.swapSpeed)).Subscribe(delegate (long _)
				{
					if (type == MoveManager.BlockMovePositionType.Swap)
					{
						Singleton<TimelineManager>.Instance.SetEventType(TimelineManager.EventType.Swap_End);
					}
					else if (type == MoveManager.BlockMovePositionType.Revert)
					{
						Singleton<TimelineManager>.Instance.SetEventType(TimelineManager.EventType.MatchMiss_End);
					}
					else if (type == MoveManager.BlockMovePositionType.RainBowSwap)
					{
						Singleton<TimelineManager>.Instance.SetEventType(TimelineManager.EventType.RainBow_SwapEnd);
					}
					else if (type == MoveManager.BlockMovePositionType.SpecialSwap)
					{
						Singleton<TimelineManager>.Instance.SetEventType(TimelineManager.EventType.Special_SwapEnd);
					}
					else if (type == MoveManager.BlockMovePositionType.SapSwap)
					{
					}
				}).AddTo(base.gameObject);
			}
		}
	}

	/// <summary>
	/// Same lookup and event mapping as BlockMovePosition, but with no scaling. The target is
	/// offset 0.1 in z from the cell position.
	/// </summary>
	public void BlockReturnPosition(int posX, int posY, MoveManager.BlockMovePositionType type)
	{
		HexaObject src = Singleton<CreateManager>.Instance.SelectBlockData(posX, posY);
		if (src != null)
		{
			if (type != MoveManager.BlockMovePositionType.Revert)
			{
				Singleton<MatchManager>.Instance.AddChangedPosition(src.hexaObjectAttribute.x, src.hexaObjectAttribute.y);
			}
			Vector3 b = Singleton<ObjectUtils>.Instance.GetPos(src.hexaObjectAttribute.x, src.hexaObjectAttribute.y);
			b.z += 0.1f;
			src.transform.DOLocalMove(b, Singleton<PublishSetting>.Instance.swapSpeed, false).SetEase(Ease.InOutCirc).OnComplete(delegate
			{
				if (type == MoveManager.BlockMovePositionType.Swap)
				{
					Singleton<TimelineManager>.Instance.SetEventType(TimelineManager.EventType.Swap_End);
				}
				else if (type == MoveManager.BlockMovePositionType.Revert)
				{
					Singleton<TimelineManager>.Instance.SetEventType(TimelineManager.EventType.MatchMiss_End);
				}
				else if (type == MoveManager.BlockMovePositionType.RainBowSwap)
				{
					Singleton<TimelineManager>.Instance.SetEventType(TimelineManager.EventType.RainBow_SwapEnd);
				}
				else if (type == MoveManager.BlockMovePositionType.SpecialSwap)
				{
					Singleton<TimelineManager>.Instance.SetEventType(TimelineManager.EventType.Special_SwapEnd);
				}
				else if (type == MoveManager.BlockMovePositionType.SapSwap)
				{
				}
			});
		}
	}

	/// <summary>
	/// Used for drops: it takes dropSpeed and the caller's ease, always reports the changed
	/// position, ignores type and runs onComplete when the move finishes.
	/// </summary>
	public void BlockMovePostion(int posX, int posY, MoveManager.BlockMovePositionType type, Ease easeType, Action onComplete)
	{
		HexaObject hexaObject = Singleton<CreateManager>.Instance.SelectBlockData(posX, posY);
		if (hexaObject != null)
		{
			Singleton<MatchManager>.Instance.AddChangedPosition(hexaObject.hexaObjectAttribute.x, hexaObject.hexaObjectAttribute.y);
			// Holding the target in a Vector2 drops its z, so the block is moved to a local z of
			// 0.
			Vector2 pos = Singleton<ObjectUtils>.Instance.GetPos(hexaObject.hexaObjectAttribute.x, hexaObject.hexaObjectAttribute.y);
			hexaObject.transform.DOLocalMove(pos, Singleton<PublishSetting>.Instance.dropSpeed, false).SetEase(easeType).OnComplete(delegate
			{
				if (onComplete != null)
				{
					onComplete();
				}
			});
		}
	}

	/// <summary>
	/// Maps the dst - src offset to a direction: (0,-1) is Top, (0,1) is Down, (-1,0) is Right and
	/// (1,0) is Left. Any other offset stays Top. For example, src (3,4) to dst (3,3) gives Top. It
	/// never returns the diagonal types that CheckNoSwap handles.
	/// </summary>
	private ObjectUtils.PositionType GetSwipeDirection(int srcPosX, int srcPosY, int dstPosX, int dstPosY)
	{
		int num = dstPosX - srcPosX;
		int num2 = dstPosY - srcPosY;
		ObjectUtils.PositionType result = ObjectUtils.PositionType.Top;
		if (num == 0 && num2 == -1)
		{
			result = ObjectUtils.PositionType.Top;
		}
		else if (num == 0 && num2 == 1)
		{
			result = ObjectUtils.PositionType.Down;
		}
		else if (num == -1 && num2 == 0)
		{
			result = ObjectUtils.PositionType.Right;
		}
		else if (num == 1 && num2 == 0)
		{
			result = ObjectUtils.PositionType.Left;
		}
		// Logging happens only when PublishSetting enables it.
		if (Singleton<PublishSetting>.Instance.IsLog)
		{
			global::Debug.Log("srcPosX=" + srcPosX);
			global::Debug.Log("srcPosY=" + srcPosY);
			global::Debug.Log("dstPosX=" + dstPosX);
			global::Debug.Log("dstPosY=" + dstPosY);
			global::Debug.Log("dir=" + result);
		}
		return result;
	}
}
