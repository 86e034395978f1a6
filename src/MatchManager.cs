/*
 * Runs the match phase of a board of coloured and special blocks in response to TimelineManager
 * events. Awake subscribes to the timeline's event property and routes swap ends, drop ends and
 * special or rainbow swaps to the matching checks. Those checks read the positions queued by
 * AddChangedPosition, run the pattern checkers into the shared matchList and hand the results to
 * DestroyManager. The shared allMatched flag is set by the checkers, then read and cleared by each
 * driver; a swap with no match is reverted through MatchMiss.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using static HexaObjectDefine;
using DG.Tweening;
using System.Runtime.InteropServices;
using System;
using PathologicalGames;
using GarteVio;
using UniRx;
using System.Linq;

public partial class MatchManager : Singleton<MatchManager> {
	#region simple for confirm ani 
	/// <summary>
	/// Board positions queued for the next check. AddChangedPosition fills it and
	/// ResetChangedPosition empties it once a check has consumed it; CheckSpecial reads its first
	/// two entries as the swapped pair.
	/// </summary>
	private List<DataPos> changedPositionList = new List<DataPos>();
	private List<Data_SpecialMatch> specialMatchList = new List<Data_SpecialMatch>();
	/// <summary>
	/// Shared buffer of blocks to destroy. Each driver clears it first, and the checkers receive it
	/// by reference and append to it without duplicates.
	/// </summary>
	private List<HexaObject> matchList = new List<HexaObject>();	
	public List<int> effectSpecialList;

	/// <summary>
	/// Length of the rainbow effect: ShowRainbowEffect sets it to 0.03 s per collected block plus
	/// 1.2 s, CheckRainBowMatch zeroes it, and CheckSpecial copies it after UFO combinations.
	/// </summary>
	private float rainBowDelay = 0f;
	#endregion /simple for confirm ani

	/// <summary>
	/// When this is true after a drop, CheckMatchForDelay runs MatchTntAfterDrop instead of the
	/// normal drop check.
	/// </summary>
	public bool isTntNow = false;
	private HexaObject TntXTntBlock = null;
	/// <summary>
	/// Set by any checker that finds a match. Drivers test it to choose between destroying the
	/// matches and a miss, then reset it.
	/// </summary>
	public bool allMatched = false;

	private bool isDoppleRocket = false;
	private float delay;
	private Transform createFXTntXTnt;
	protected MatchManager() {}		// guarantee this will be always a singleton only - can't use the constructor!
	
	/// <summary>
	/// Subscribes once to changes of the timeline event and dispatches on the new value.
	/// ObserveEveryValueChanged polls each frame but emits only on change, so the handler runs once
	/// per change. The coroutines are started by name, so CheckMatchSwapForDelay and
	/// CheckMatchForDelay must keep those names.
	/// </summary>
	void Awake () {
		effectSpecialList = new List<int>();
		Singleton<TimelineManager>.Instance.currentEventTypeRxProp.ObserveEveryValueChanged(x => x.Value)
		.Subscribe(x => {		
			switch(x){
				case TimelineManager.EventType.Swap_End:
					StartCoroutine("CheckMatchSwapForDelay");
				break;
				case TimelineManager.EventType.Drop_End:
				case TimelineManager.EventType.Sap_End:
					// A drop or sap end resets the hint miss counter before the board is
					// rechecked.
					GameGlobalData.missMatchHintCount = 0;
					StartCoroutine("CheckMatchForDelay");	
				break;
				// After the miss animation, the miss is counted and input is unlocked.
				case TimelineManager.EventType.MatchMiss_End:
					CountingMissMatch();
					Singleton<TimelineManager>.Instance.SetEventType(TimelineManager.EventType.ReadyInput);
				break;
				case TimelineManager.EventType.RainBow_SwapEnd:
					GameGlobalData.missMatchHintCount = 0;
					CheckRainBowMatch();
				break;	
				case TimelineManager.EventType.Special_SwapEnd:
					GameGlobalData.missMatchHintCount = 0;
					CheckSpecial();
				break;
				case TimelineManager.EventType.MakingSpecialBlock_End:
					Singleton<TimelineManager>.Instance.SetEventType(TimelineManager.EventType.Destroy_End);
				break;	
				case TimelineManager.EventType.CheckMatch_End:
					Singleton<GameManager>.Instance.initGames();
				break;		
			}
			
		});
	}

	/// <summary>
	/// Counts a failed swap. Both totals rise every time, and one per-direction counter rises when
	/// the swipe was one of the six listed directions; for example, a RightDown swipe increments
	/// missCount3.
	/// </summary>
	private void CountingMissMatch(){
		GameGlobalData.missMatchHintCount++;
		GameGlobalData.missCount++;
		if(Singleton<MoveManager>.Instance.swipeDirection == ObjectUtils.PositionType.Top){
			GameGlobalData.missCount1++;
		}else if(Singleton<MoveManager>.Instance.swipeDirection == ObjectUtils.PositionType.RightTop){
			GameGlobalData.missCount2++;
		}else if(Singleton<MoveManager>.Instance.swipeDirection == ObjectUtils.PositionType.RightDown){
			GameGlobalData.missCount3++;
		}else if(Singleton<MoveManager>.Instance.swipeDirection == ObjectUtils.PositionType.Down){
			GameGlobalData.missCount4++;
		}else if(Singleton<MoveManager>.Instance.swipeDirection == ObjectUtils.PositionType.LeftDown){
			GameGlobalData.missCount5++;
		}else if(Singleton<MoveManager>.Instance.swipeDirection == ObjectUtils.PositionType.LeftTop){
			GameGlobalData.missCount6++;
		}
	}


	/// <summary>
	/// Defers the swap check by 0.01 s of scaled time.
	/// </summary>
	IEnumerator CheckMatchSwapForDelay(){
		yield return new WaitForSeconds(0.01f);
		CheckMatchBySwap();
	}

	/// <summary>
	/// After 0.1 s, the board is checked only when no special animation is running and no TNT is
	/// pending. With isTntNow set, the delete list and queued positions are reset first, so
	/// MatchTntAfterDrop starts from an empty state. With only a special animation running, the
	/// coroutine ends without checking.
	/// </summary>
	public IEnumerator CheckMatchForDelay(){
		yield return new WaitForSeconds(0.1f);
		if(Singleton<DestroyManager>.Instance.CheckSpecialAni() || Singleton<MatchManager>.Instance.isTntNow){
			if(Singleton<MatchManager>.Instance.isTntNow){
				Singleton<DestroyManager>.Instance.ResetDeleteList();
				ResetChangedPosition();
				Singleton<MatchManager>.Instance.MatchTntAfterDrop();
			}
		}else{
			CheckMatchByDrop();
		}
	}

	/// <summary>
	/// Resolves a swap of two special blocks. Entries 0 and 1 of changedPositionList are read
	/// directly, so fewer than two queued positions throw ArgumentOutOfRangeException. The
	/// combination tests are independent ifs, so makingSpecialDelay ends with the value from the
	/// last test that matched.
	/// </summary>
	private void CheckSpecial()
	{
		float makingSpecialDelay = 0;
		matchList.Clear();
		List<HexaObject> blocklist = new List<HexaObject>();
		Debug.Log("changedPositionList.Count : " + changedPositionList.Count);
		for (int i = 0; i < 2; i++) {
			blocklist.Add(Singleton<CreateManager>.Instance.SelectBlockData(changedPositionList[i].x, changedPositionList[i].y));
		}

		bool isSplash = CheckSplashTile(blocklist);

		bool FlyXRainBowSpecial = false;
		bool FlyXRainBow = false;		
		// While the combination handlers run, the second block carries the first position's
		// coordinates. They are set back to the second position only when a match was made.
		blocklist[1].hexaObjectAttribute.x = changedPositionList[0].x;
		blocklist[1].hexaObjectAttribute.y = changedPositionList[0].y;

		if ((blocklist[0].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.UFO && blocklist[1].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.UFO))
		{
			makingSpecialDelay = CheckRainBowXRainBow(blocklist[0], blocklist[1], isSplash);
			FlyXRainBow = true;
			GameGlobalData.quest_ufo_ufo_create++;
		}

		if ((blocklist[0].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.UFO && blocklist[1].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.Boomerang) ||
			(blocklist[1].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.UFO && blocklist[0].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.Boomerang))
		{
			// UFO pairings run as coroutines. rainBowDelay is read right after StartCoroutine
			// returns, which happens when the coroutine first yields, so it holds whatever value
			// exists at that moment.
			StartCoroutine(CheckRainBowXSpecial(blocklist[0], blocklist[1], isSplash));
			makingSpecialDelay = rainBowDelay;
			FlyXRainBowSpecial = true;
			GameGlobalData.quest_boomerang_ufo_create++;
		}

		if ((blocklist[0].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.UFO && blocklist[1].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.TNT) ||
			(blocklist[1].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.UFO && blocklist[0].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.TNT))
		{
			StartCoroutine(CheckRainBowXSpecial(blocklist[0], blocklist[1], isSplash));
			makingSpecialDelay = rainBowDelay;
			FlyXRainBowSpecial = true;
			GameGlobalData.quest_tnt_ufo_create++;
		}
		if ((blocklist[0].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.UFO && blocklist[1].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.HorizontalRocket) ||
			(blocklist[1].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.UFO && blocklist[0].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.HorizontalRocket) ||
			(blocklist[0].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.UFO && blocklist[1].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.VerticalRocket) ||
			(blocklist[1].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.UFO && blocklist[0].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.VerticalRocket))
		{
			StartCoroutine(CheckRainBowXSpecial(blocklist[0], blocklist[1], isSplash));
			makingSpecialDelay = rainBowDelay;
			FlyXRainBowSpecial = true;
			GameGlobalData.quest_rocket_ufo_create++;
		}


		if (blocklist[0].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.Boomerang && blocklist[1].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.Boomerang)
		{
			makingSpecialDelay = GetFlyXFlyBlock(blocklist[0], blocklist[1], isSplash);
			GameGlobalData.quest_boomerang_boomerang_create++;
		}
        if (blocklist[0].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.Boomerang && blocklist[1].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.HorizontalRocket ||
       		blocklist[0].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.Boomerang && blocklist[1].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.VerticalRocket)
        {
            // The argument order is fixed whatever the swap order: rocket first, boomerang second.
            // The bool is true when the boomerang was the second swapped block.
            makingSpecialDelay = GetFlyXStripeBlock(blocklist[1], blocklist[0], false, isSplash);
			GameGlobalData.quest_rocket_boomerang_create++;
        }
        else if (blocklist[1].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.Boomerang && blocklist[0].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.HorizontalRocket ||
        	blocklist[1].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.Boomerang && blocklist[0].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.VerticalRocket)
        {
            makingSpecialDelay = GetFlyXStripeBlock(blocklist[0], blocklist[1], true, isSplash);
			GameGlobalData.quest_rocket_boomerang_create++;
        }
        if (blocklist[0].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.Boomerang && blocklist[1].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.TNT)
            {
                // The TNT is passed first and the boomerang second, whichever of the two was
                // swapped first.
                makingSpecialDelay = GetFlyXTriangleBlock(blocklist[1], blocklist[0], isSplash);
	   			GameGlobalData.quest_boomerang_tnt_create++;
            }
        else if (blocklist[1].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.Boomerang && blocklist[0].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.TNT)
        {
            makingSpecialDelay = GetFlyXTriangleBlock(blocklist[0], blocklist[1], isSplash);
	   		GameGlobalData.quest_boomerang_tnt_create++;
		}
		if (blocklist[0].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.HorizontalRocket && blocklist[1].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.HorizontalRocket ||
			blocklist[0].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.HorizontalRocket && blocklist[1].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.VerticalRocket ||
			blocklist[0].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.VerticalRocket && blocklist[1].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.HorizontalRocket ||
			blocklist[0].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.VerticalRocket && blocklist[1].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.VerticalRocket)
		{
			isDoppleRocket = false;
			// Any two rockets, horizontal or vertical in any mix, take this one path; this handler
			// also receives matchList by reference.
			makingSpecialDelay = GetStripeXStripeBlock(blocklist, ref matchList, isSplash);
			GameGlobalData.quest_rocket_rocket_create++;
		}
		if (blocklist[0].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.TNT && blocklist[1].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.HorizontalRocket ||
			blocklist[0].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.TNT && blocklist[1].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.VerticalRocket)
		{
			// Rocket first, TNT second. The bool is true when the TNT was the second swapped
			// block.
			makingSpecialDelay = GetTriangleXStripeBlock(blocklist[1], blocklist[0], false, isSplash);
			GameGlobalData.quest_rocket_tnt_create++;
		}
		else if (blocklist[1].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.TNT && blocklist[0].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.HorizontalRocket ||
			blocklist[1].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.TNT && blocklist[0].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.VerticalRocket)
		{
			makingSpecialDelay = GetTriangleXStripeBlock(blocklist[0], blocklist[1], true, isSplash);
			GameGlobalData.quest_rocket_tnt_create++;
		}

		if (blocklist[0].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.TNT && blocklist[1].hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.TNT)
		{
			makingSpecialDelay = GetTriangleXTriangleBlock(blocklist[0], blocklist[1], isSplash);
			GameGlobalData.quest_tnt_tnt_create++;
		}
		// Both swapped blocks are hidden whatever combination matched, including none.
		blocklist[0].SetActive(false);
		blocklist[1].SetActive(false);
		// On success the second block's coordinates are restored, hints are reset and one move is
		// spent; with no match, none of this happens.
		if (allMatched) {
			Singleton<HintManager>.Instance.ResetHintList();
			blocklist[1].hexaObjectAttribute.x = changedPositionList[1].x;
			blocklist[1].hexaObjectAttribute.y = changedPositionList[1].y;
			allMatched = false;
			Singleton<MoveManager>.Instance.MoveCount();		
		}
	}

	/// <summary>
	/// Handles a UFO swapped with another block. The UFO is deleted at once, and every removable
	/// block on the board that has the partner's colour is collected. A null block at a queued
	/// position stops the scan early. The queued positions are consumed here.
	/// </summary>
	void CheckRainBowMatch()
	{
		rainBowDelay = 0.0f;

		matchList.Clear();

		ColorType matchColor = ColorType.None;

		HexaObject wildBlock = null;
		HexaObject swapBlock = null;
		bool isSplash = false;
		for (int index = 0; index < changedPositionList.Count; index++) {
			HexaObject tempHexaObject = Singleton<CreateManager>.Instance.SelectBlockData(changedPositionList[index].x, changedPositionList[index].y);
			if(tempHexaObject == null){
				break;
			}

			// The splash flag becomes true at the first swapped block found on a splash tile and
			// stays true.
			if(!isSplash){
				isSplash = IsSplashTile(tempHexaObject);
			}
			
			if (tempHexaObject.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.UFO)
			{
				wildBlock = tempHexaObject;
				Singleton<DestroyManager>.Instance.DeleteImmediately(tempHexaObject);
			}
			else
			{
				matchColor = tempHexaObject.hexaObjectAttribute.colorType;
				// Only a Normal partner triggers collection; a special partner leaves matchList
				// empty.
				if (tempHexaObject.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.Normal)
				{
					matchColor = tempHexaObject.hexaObjectAttribute.colorType;
					// Collection passes isSplash as false; the real splash flag is applied to each
					// block later in ShowRainbowEffect.
					GetBlockByRainBowSwap(ref matchList, matchColor, HexaObjectDefine.BlockType.Normal, false);
					swapBlock = tempHexaObject;
				}
			}
		}

		// ShowRainbowEffect reads the UFO block's coordinates, so a UFO must be among the queued
		// positions.
		StartCoroutine(ShowRainbowEffect(wildBlock,matchList, isSplash));
		ResetChangedPosition();
		if (allMatched)
		{
			allMatched = false;
		}
	}

	private void OnCompleteWild(HexaObject block)
	{
		block.StartWildAni(true);
	}

	IEnumerator ShowRainbowEffect(HexaObject rainbowBlock, List<HexaObject> mainMatchList, bool isSpalsh)
	{
		Debug.Log("isSpalsh " + isSpalsh);
		List<Transform> lineFXs = new List<Transform>();
		// The block input blocker is enabled here. The FX spawn position is taken before the UFO
		// is hidden.
		rainbowBlock.SetDeleteBlock();
		Singleton<DestroyManager>.Instance.BlockBlocker.SetActive(true);
		Transform actionAFX = PoolManager.Pools["Ingame_Special"].Spawn("FX_BlockWild");
		actionAFX.localPosition = Singleton<ObjectUtils>.Instance.GetPosCollectFX(rainbowBlock.hexaObjectAttribute.x, rainbowBlock.hexaObjectAttribute.y);
		actionAFX.GetComponent<SpecialAniControl>().SetAnimation("BlockWildAction1");
		actionAFX.localScale = new Vector3(1f, 1f, 1f);
		rainbowBlock.SetActive(false);
		// Example: 10 collected blocks give 0.03 × 10 + 1.2 = 1.5 s.
		rainBowDelay = 0.03f * mainMatchList.Count + 1.2f;
		AudioManager.PlayEffect(SoundCommon.WILD_RAISER);
		for (int i = 0; i < mainMatchList.Count; i++)
		{
			Transform tempLineFX = PoolManager.Pools["Ingame_Special"].Spawn("FX_BlockWildLine");
			tempLineFX.localPosition = Singleton<ObjectUtils>.Instance.GetPosFX(rainbowBlock.hexaObjectAttribute.x, rainbowBlock.hexaObjectAttribute.y);
			tempLineFX.localScale = new Vector3(1f, 1f, 1f);
			// Each line travels for 0.35 s, and the matching timer fires after the same 0.35 s, so
			// a block starts its wild animation as its line arrives. AddTo ties the timer to this
			// GameObject, so it is disposed if the object is destroyed.
			tempLineFX.DOLocalMove(Singleton<ObjectUtils>.Instance.GetPosFX(mainMatchList[i].hexaObjectAttribute.x, mainMatchList[i].hexaObjectAttribute.y), 0.35f);
			HexaObject tmpBlock = mainMatchList[i];
			tmpBlock.isRemoveSplashTile = isSpalsh;

			Observable.Timer(TimeSpan.FromSeconds(0.35f)).Subscribe(_ =>
			{
			tmpBlock.SetDeleteBlock();
			tmpBlock.StartWildAni(true);
			}).AddTo(gameObject);

			lineFXs.Add(tempLineFX);
			// Lines launch 0.03 s apart. With 10 blocks the last line launches at 0.27 s, and its
			// block is marked at 0.62 s.
			yield return new WaitForSeconds(0.03f);
		}
		
		// With 10 blocks this waits a further 0.5 s, to about 0.8 s, after every timer has fired;
		// only then are the lines despawned.
		yield return new WaitForSeconds(mainMatchList.Count * 0.03f + 0.2f);
		actionAFX.GetComponent<SpecialAniControl>().SetAnimation("BlockWildAction2");
		AudioManager.StopEffect(SoundCommon.WILD_RAISER);
		for (int i = 0; i < lineFXs.Count; i++)
		{
			// The IsSpawned check avoids despawning an instance that the pool no longer holds as
			// spawned.
			if (PoolManager.Pools["Ingame_Special"].IsSpawned(lineFXs[i]))
			{
				PoolManager.Pools["Ingame_Special"].Despawn(lineFXs[i]);
			}
		}

		yield return new WaitForSeconds(0.833f);
		if (PoolManager.Pools["Ingame_Special"].IsSpawned(actionAFX))
		{
			PoolManager.Pools["Ingame_Special"].Despawn(actionAFX);
		}
		// The blocks are destroyed only after the full sequence, about 1.63 s after the first line
		// for 10 blocks.
		Singleton<DestroyManager>.Instance.DestroyBlocks_All_Drop(mainMatchList, null, true);
	}

	/// <summary>
	/// Scans the fixed 9 by 9 area, x and y from 0 to 8, for removable blocks of matchColor.
	/// allMatched is set even when no block is found.
	/// </summary>
	private void GetBlockByRainBowSwap(ref List<HexaObject> mainMatchList, ColorType matchColor, HexaObjectDefine.BlockType blockType = HexaObjectDefine.BlockType.Normal, bool isSplash=false)
	{
		List<HexaObject> tempMatchList = new List<HexaObject>();
		for (int y = 0; y < 9; y++)
		{
			for (int x = 0; x < 9; x++)
			{
				if (Singleton<CreateManager>.Instance.SelectBlockData(x, y) != null && Singleton<CreateManager>.Instance.SelectBlockData(x, y).hexaObjectAttribute.isRemoveAble && matchColor == Singleton<CreateManager>.Instance.SelectBlockData(x, y).hexaObjectAttribute.colorType)
					tempMatchList.Add(Singleton<CreateManager>.Instance.SelectBlockData(x, y));
			}
		}

		// Each found block takes the isSplash value and is added to mainMatchList once.
		for(int i=0; i < tempMatchList.Count; i++){
			tempMatchList[i].isRemoveSplashTile = isSplash;
			if (!mainMatchList.Contains(tempMatchList[i]))
				mainMatchList.Add(tempMatchList[i]);
		}


		allMatched = true;
	}


	/// <summary>
	/// A block counts only in splash mode; a null block returns false.
	/// </summary>
	private bool IsSplashTile(HexaObject block){
		if(GameGlobalData.GAME_MODE == GameGlobalData.GAME_SPLASH && block != null){
			TileObject tileObject = Singleton<CreateManager>.Instance.SelectTileData(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);
			if(tileObject.tileObjectAttribute.tileType == TileObjectDefine.TileType.Splash_Tile){
				return true;
			}
		}
		return false;
	}
	#region Check match =======================================================================================
	/// <summary>
	/// Checks each queued swap position in turn, merging all matches into matchList and collecting
	/// one special record per position. A match spends a move and destroys the blocks through
	/// DestroyBlocks_All_Swap; no match reverts the swap through MatchMiss.
	/// </summary>
	public void CheckMatchBySwap()
	{
		specialMatchList.Clear();
		matchList.Clear();
		List<Data_SpecialMatch> delayedSpecialBlockList = new List<Data_SpecialMatch>();
		HexaObject bringBlock = null;
		for (int index = 0; index < changedPositionList.Count; index++)
		{
			//check before remove matchinglist
			bool isBlocked = false;
			// A queued position already occupied by a block in matchList was consumed by an
			// earlier position's match. It is skipped, so the second swapped cell is not matched
			// twice.
			for (int i = 0; i < matchList.Count; i++) {
				if(matchList[i].hexaObjectAttribute.x == changedPositionList[index].x && matchList[i].hexaObjectAttribute.y == changedPositionList[index].y){
					isBlocked = true;
				} 
			}
			if(isBlocked) continue;

			HexaObject tmp = Singleton<CreateManager>.Instance.SelectBlockData(changedPositionList[index].x, changedPositionList[index].y);
			// Colourless blocks are not matched. A BringDown_1 obstacle among them is remembered,
			// the last one seen winning, and it is dropped later only if the swap matched.
			if (tmp != null && tmp.hexaObjectAttribute.colorType == ColorType.None)
			{
				if (tmp.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.BringDown_1)
				{
					bringBlock = tmp;
				}
				continue;
			}
			// The four special checkers run in a fixed order and share this one record by
			// reference. The three-line check follows for every position that was not skipped.
			Data_SpecialMatch tempSpecialMatch = null;
			CheckMatch_5LineMatch_re(ref matchList, changedPositionList[index], ref tempSpecialMatch);
			CheckMatchXType(ref matchList, changedPositionList[index], ref tempSpecialMatch);
			CheckMatch_4LineMatch(ref matchList, changedPositionList[index], ref tempSpecialMatch);            
			CheckMatchTwoByTwo(ref matchList, changedPositionList[index], ref tempSpecialMatch);


			if (tempSpecialMatch != null) {
				delayedSpecialBlockList.Add(tempSpecialMatch);
				if (tempSpecialMatch.specialMatchType == HexaObjectDefine.BlockType.UFO) {
				} else if (tempSpecialMatch.specialMatchType == HexaObjectDefine.BlockType.TNT) {
				} else if (tempSpecialMatch.specialMatchType == HexaObjectDefine.BlockType.Boomerang) {
					Debug.Log("Boomerang!!!!!!");
				} else {
				}
			}

			CheckMatch_3LineMatch(ref matchList, changedPositionList[index]);
		}
		ResetChangedPosition();

		if (Singleton<PublishSetting>.Instance.IsLog)
			print("matchList Count = " + matchList.Count);

		if (allMatched)
		{
			CheckBringDown(bringBlock);
			Singleton<HintManager>.Instance.ResetHintList();
			Singleton<MoveManager>.Instance.MoveCount();
			for (int i = 0; i < matchList.Count; i++)
			{
				matchList[i].GotoDelete();
			}
			// Unlike the drop path, the special records are passed on without the
			// CompareSpecialBlock filtering.
			Singleton<DestroyManager>.Instance.DestroyBlocks_All_Swap(matchList, delayedSpecialBlockList, true);
			allMatched = false;
		}
		else
		{
			MatchMiss();
		}
	}

	/// <summary>
	/// Returns true in splash mode as soon as any listed block sits on a splash tile; a null list
	/// returns false.
	/// </summary>
	private bool CheckSplashTile(List<HexaObject> _matchList){
		if(GameGlobalData.GAME_MODE == GameGlobalData.GAME_SPLASH && _matchList != null){
			for(int index = 0; index < _matchList.Count; index ++ ){
				TileObject tileObject = Singleton<CreateManager>.Instance.SelectTileData(_matchList[index].hexaObjectAttribute.x, _matchList[index].hexaObjectAttribute.y);
				if(tileObject != null && tileObject.tileObjectAttribute.tileType == TileObjectDefine.TileType.Splash_Tile){
					return true;
				}

			}
		}
		return false;
	}

	private void ChangeSplashTile(List<HexaObject> _matchList){
		if(_matchList != null){
			for(int index = 0; index < _matchList.Count; index ++ ){
				_matchList[index].isRemoveSplashTile = true;
			}
		}
	}

	/// <summary>
	/// Removes a BringDown_1 obstacle only when it stands on a Bringdown_Tile, and sets isDropStart
	/// so that a drop follows.
	/// </summary>
	public void CheckBringDown(HexaObject bringBlock)
	{
		if (bringBlock != null)
		{
			if (bringBlock.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.BringDown_1)
			{
				TileObject tmpTile = Singleton<CreateManager>.Instance.SelectTileData(bringBlock.hexaObjectAttribute.x, bringBlock.hexaObjectAttribute.y);
				if (tmpTile != null && tmpTile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Bringdown_Tile)
				{
					Singleton<DestroyManager>.Instance.DeleteImmediately1(bringBlock);
					GameGlobalData.isDropStart = true;
				}
			}
		}
	}

	/// <summary>
	/// Compares every pair of special records by their sourceBlocks. A pair that shares a cell
	/// position or the same block object is treated as overlapping, and the record with the smaller
	/// BlockType value is removed. Example: for records A, B and C where only A and B overlap, one
	/// of A and B is removed and two records remain. Removals are applied after all pairs are
	/// scanned, and the same list instance is returned.
	/// </summary>
	private List<Data_SpecialMatch> CompareSpecialBlock(List<Data_SpecialMatch> specialTypes)
	{
		List<Data_SpecialMatch> closeMatchList = new List<Data_SpecialMatch>();
		if (specialTypes.Count > 1)
		{
			for (int i = 0; i < (specialTypes.Count - 1); i++)
			{
				if ((i + 1) < specialTypes.Count)
				{
					for (int j = i + 1; j < specialTypes.Count; j++)
					{
						int sameValue = 0;
						if (specialTypes[i].sourceBlocks != null && specialTypes[j].sourceBlocks != null)
						{
							for (int p = 0; p < specialTypes[i].sourceBlocks.Count; p++)
							{
								for (int q = 0; q < specialTypes[j].sourceBlocks.Count; q++)
								{
									if (specialTypes[i].sourceBlocks[p].hexaObjectAttribute.x == specialTypes[j].sourceBlocks[q].hexaObjectAttribute.x && specialTypes[i].sourceBlocks[p].hexaObjectAttribute.y == specialTypes[j].sourceBlocks[q].hexaObjectAttribute.y)
									{
										sameValue++;
									}
									if (specialTypes[i].sourceBlocks[p] == specialTypes[j].sourceBlocks[q])
									{
										sameValue++;
									}
								}
							}
							if (sameValue > 0)
							{
								closeMatchList.Add(CompareSpecialBlock1(specialTypes[i], specialTypes[j]));
							}
						}
					}
				}
			}
		}
		if (closeMatchList.Count > 0)
		{
			for (int index = 0; index < closeMatchList.Count; index++)
			{
				specialTypes.Remove(closeMatchList[index]);
			}
		}
		return specialTypes;
	}

	/// <summary>
	/// Picks the record with the smaller BlockType value; on a tie it returns compare1.
	/// </summary>
	private Data_SpecialMatch CompareSpecialBlock1(Data_SpecialMatch compare1, Data_SpecialMatch compare2)
	{
		Data_SpecialMatch specialMatch;
		int value1 = (int)compare1.specialMatchType;
		int value2 = (int)compare2.specialMatchType;
		if (value1 > value2)
		{
			specialMatch = compare2;
		}
		else
		{
			specialMatch = compare1;
		}
		return specialMatch;
	}

	/// <summary>
	/// Checks every queued position after a drop. Unlike the swap check, positions already in
	/// matchList are not skipped, and a null block is still passed to the checkers. Overlapping
	/// special records are then thinned by CompareSpecialBlock before destruction.
	/// </summary>
	public void CheckMatchByDrop()
	{
		specialMatchList.Clear();
		matchList.Clear();

		Debug.LogError("cc " + changedPositionList.Count);
		List<Data_SpecialMatch> delayedSpecialBlockList = new List<Data_SpecialMatch>();
        for (int index = 0; index < changedPositionList.Count; index++)
		{
			HexaObject tmp = Singleton<CreateManager>.Instance.SelectBlockData(changedPositionList[index].x, changedPositionList[index].y);
			if (tmp != null && tmp.hexaObjectAttribute.colorType == ColorType.None)
				continue;
			Data_SpecialMatch tempSpecialMatch = null;
            CheckMatch_5LineMatch_re(ref matchList, changedPositionList[index], ref tempSpecialMatch);
            CheckMatchXType(ref matchList, changedPositionList[index], ref tempSpecialMatch);
            CheckMatch_4LineMatch(ref matchList, changedPositionList[index], ref tempSpecialMatch);            
			CheckMatchTwoByTwo(ref matchList, changedPositionList[index], ref tempSpecialMatch);

			// A special record suppresses the three-line check unless it is a Boomerang. A record
			// of type None is neither kept nor followed by a three-line check.
			if (tempSpecialMatch != null) {
				if (tempSpecialMatch.specialMatchType == HexaObjectDefine.BlockType.None) {
				} else if (tempSpecialMatch.specialMatchType == HexaObjectDefine.BlockType.UFO) {
					delayedSpecialBlockList.Add(tempSpecialMatch);
				} else if (tempSpecialMatch.specialMatchType == HexaObjectDefine.BlockType.TNT) {
					delayedSpecialBlockList.Add(tempSpecialMatch);
				} else if (tempSpecialMatch.specialMatchType == HexaObjectDefine.BlockType.Boomerang) {
					delayedSpecialBlockList.Add(tempSpecialMatch);
					CheckMatch_3LineMatch(ref matchList, changedPositionList[index]);
				} else {
					delayedSpecialBlockList.Add(tempSpecialMatch);
				}
			} else {
				CheckMatch_3LineMatch(ref matchList, changedPositionList[index]);
			}
		}

        if (delayedSpecialBlockList.Count > 1)
        {
            delayedSpecialBlockList = CompareSpecialBlock(delayedSpecialBlockList);
        }

		ResetChangedPosition();

		if (Singleton<PublishSetting>.Instance.IsLog)
			print("matchList Count = " + matchList.Count);

		if (allMatched)
		{
			Singleton<HintManager>.Instance.ResetHintList();
			// With no special record, the isPoint flags on the matched blocks are cleared before
			// destruction.
			if(delayedSpecialBlockList.Count == 0){
				bool isHighBlocked = false;
				for(int iii=0; iii<matchList.Count; iii++){
					if(matchList[iii].hexaObjectAttribute.isSpecialBlock){
						isHighBlocked = true;
					}

					if(matchList[iii].hexaObjectAttribute.isPoint){
						matchList[iii].hexaObjectAttribute.isPoint = false;
					}
				}
			}

			for (int i = 0; i < matchList.Count; i++)
			{
				matchList[i].GotoDelete();
			}

			Singleton<DestroyManager>.Instance.DestroyBlocks_All_Drop(matchList,delayedSpecialBlockList, true);
			allMatched = false;
		}
		else if(!GameGlobalData.isDropStart){
			Singleton<GameManager>.Instance.initGames();
		}
	}

	/// <summary>
	/// Queues every removable block in the 9 by 9 area, x outer and y inner, then runs the drop
	/// check over all of them.
	/// </summary>
	public void AllMatchCheck()
	{
		for (int x = 0; x < 9; x++)
		{
			for (int y = 0; y < 9; y++)
			{
				HexaObject tempHexaObject = Singleton<CreateManager>.Instance.SelectBlockData(x, y);
				if (tempHexaObject != null && tempHexaObject.hexaObjectAttribute.isRemoveAble)
				{
					AddChangedPosition(x, y);
				}
			}
		}
		CheckMatchByDrop();
	}

	public void MatchMiss()
	{
		// Plays the miss sound, starts the MatchMiss_Start event and asks MoveManager to swap the
		// blocks back.
		AudioManager.PlayEffect(SoundCommon.MISS_MATCH);
		Singleton<TimelineManager>.Instance.SetEventType(TimelineManager.EventType.MatchMiss_Start);
		Singleton<MoveManager>.Instance.RevertSwapBlock();
	}

	public void ResetChangedPosition()
	{
		changedPositionList.Clear();
	}

	public void AddChangedPosition(int _x, int _y)
	{
		changedPositionList.Add(new DataPos { x = _x, y  = _y});
	}
	#endregion	//check match

	/// <summary>
	/// Collects every block stored under the XYString keys of the 9 by 9 area and destroys them
	/// all. allMatched is set just before it is tested, so the destroy call runs and the flag ends
	/// up false.
	/// </summary>
	public void AllBlockRemve() {
		
		Singleton<HintManager>.Instance.ResetHintList();
		matchList.Clear();
		for (int iii = 0; iii < 9; iii++)
		{
			for (int yyy = 0; yyy < 9; yyy++)
			{
                if (Singleton<GlobalDataManager>.Instance.BlockDataList.ContainsKey(Singleton<CreateManager>.Instance.XYString(iii, yyy)) && Singleton<GlobalDataManager>.Instance.BlockDataList[Singleton<CreateManager>.Instance.XYString(iii, yyy)] != null)
                {
                    matchList.Add(Singleton<GlobalDataManager>.Instance.BlockDataList[Singleton<CreateManager>.Instance.XYString(iii, yyy)]);
                }
			}
		}
		allMatched = true;
		if (allMatched)
		{
			Singleton<DestroyManager>.Instance.DestroyBlocks_All_Drop(matchList, null,false);

			allMatched = false;
		}
	}

	private bool Check5LineByDrop(ref List<HexaObject> mainMatchList, HexaObject block)
	{
		return false;
	}
	private void Line5Check_1(HexaObject block)
	{
		

	}
	/// <summary>
	/// Returns at once if an earlier checker set resultType. A colourless source or a null block
	/// adds nothing; otherwise the column streak is checked before the row streak, and both share
	/// resultType.
	/// </summary>
	public void Check4Line_re(ref List<HexaObject> mainMatchList, DataPos pos, ref Data_SpecialMatch resultType)
	{
		if (resultType != null) return;
		HexaObject tmp = Singleton<CreateManager>.Instance.SelectBlockData(pos.x, pos.y);

		if (tmp != null)
		{
			if (tmp.hexaObjectAttribute.colorType == ColorType.None || (int)tmp.hexaObjectAttribute.colorType == 0)
				return;
			colStreak(ref mainMatchList, pos.x, pos.y, tmp, ref resultType);
			rowStreak_1(ref mainMatchList, pos.x, pos.y, tmp, ref resultType);
		}
	}
}
