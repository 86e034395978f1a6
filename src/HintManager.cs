/*
 * Finds a swap to suggest as a hint on a 9×9 match board and plays its hint animation once the
 * player has been idle long enough. Start reads server options once to choose the hint priority
 * order and the idle delay. initHintManager adds Time.deltaTime to an idle timer while input is
 * ready, and fires ShowSpecialHint or ShowHint when a threshold is passed. ShowHint reuses the
 * cached nowHintList or runs CheckAllHint. CheckAllHint walks the priority order and trial-swaps
 * each block with a neighbour through CreateManager, asks MatchManager whether the wanted match
 * forms, then reverts the swap. The checks share changedPositionList and the
 * MatchManager.allMatched flag, so each trial must clear both before the next one starts.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityRandom = UnityEngine.Random;

public partial class HintManager : Singleton<HintManager>
{
	/// <summary>
	/// Created or cleared by ShowHint and CheckSpecialXSpecial before a search; among the shown
	/// checks only the downward branch of CheckRemoveAbleByNormal adds entries to it.
	/// </summary>
	private List<HintList> hintLists;

	/// <summary>
	/// Gates the idle timer in initHintManager. It becomes false once a hint is shown, so the timer
	/// stops until StopHint, ResetHintList or a failed ShowSpecialHint sets it back to true.
	/// </summary>
	private bool isHint = true;

	/// <summary>
	/// Cached hint. ShowHint replays it without searching again until ResetHintList sets it to
	/// null; CheckSpecialXSpecial can also fill it.
	/// </summary>
	public HintList nowHintList;

	/// <summary>
	/// Defaults to 15 and is replaced in Start by the server option force_missmatch_level when that
	/// option is present.
	/// </summary>
	private int forceHintLevel = 0xF;

	/// <summary>
	/// Seconds of idle time counted up in initHintManager; reset to zero whenever a hint is shown,
	/// stopped or reset.
	/// </summary>
	private float HINT_TIME;

	/// <summary>
	/// Records whether the latest ShowHint call was forced; StopHint and ResetHintList clear it.
	/// </summary>
	public bool isForceHint;

	/// <summary>
	/// Idle delay in seconds before a normal hint. Start replaces the default of 3 with one of two
	/// GameGlobalData values, chosen by the player's game level.
	/// </summary>
	private float HintTime = 3f;

	/// <summary>
	/// Splits the comma-separated hint_order string in ParseHintOrder.
	/// </summary>
	private readonly char[] SEPARATOR_OF_DROPBLOCKTYPE = new char[]
	{
		','
	};

	/// <summary>
	/// Hint kinds in priority order, as read by CheckAllHint: 7 special with special, 6 five-line
	/// (UFO), 4 T/X shape (TNT), 3 four-line (rocket), 2 two-by-two (boomerang), 1 plain
	/// three-match or UFO use. A code with no branch, such as 5 in the default list, is passed
	/// over.
	/// </summary>
	private List<int> hintOrderList;

	/// <summary>
	/// Set by CheckSpecialXSpecial. While true, initHintManager takes the special-hint branch
	/// first.
	/// </summary>
	private bool isForceSpecial;

	/// <summary>
	/// Set true when the order starts with 7, or when ShowSpecialHint finds a cached hint; set
	/// false when ShowSpecialHint has nothing cached, which moves later frames over to ShowHint.
	/// </summary>
	private bool isExistSepcialHint;

	/// <summary>
	/// True when the hint order begins with 7. CheckHint then skips its own special-with-special
	/// test.
	/// </summary>
	public bool isFirstSpecialXSpecail;

	/// <summary>
	/// Makes the one-second early hint happen only once for players at or below fastHintLevel;
	/// after that, HintTime applies. Nothing in this class resets it.
	/// </summary>
	public bool isShowFirstFastHintLevel;

	/// <summary>
	/// Holds the two cells of the current trial swap. Each check adds both cells, tests matches
	/// from each, and clears the list before it returns.
	/// </summary>
	private List<DataPos> changedPositionList = new List<DataPos>();

	protected HintManager()
	{
	}

	/// <summary>
	/// Runs once to read the server-provided hint settings. If a lookup finds nothing, the code
	/// falls back to the built-in defaults.
	/// </summary>
	private void Start()
	{
		if (Singleton<NetworkManager>.Instance.gameOptionList != null)
		{
			// The option is looked up twice, once to test for it and once to read it. int.Parse
			// throws if option_value is not an integer.
			if (Singleton<NetworkManager>.Instance.gameOptionList.Find((GameOptionInfo_List Item) => Item.option_id == "force_missmatch_level") != null)
			{
				this.forceHintLevel = int.Parse(Singleton<NetworkManager>.Instance.gameOptionList.Find((GameOptionInfo_List Item) => Item.option_id == "force_missmatch_level").option_value);
			}
		}
		HintInfo_Json hintInfo_Json = null;
		// Picks the hint-info entry whose min_level..max_level range contains the current level.
		// Example: at level 12 with entries 1–10 and 11–30, the 11–30 entry is chosen. If no range
		// fits, the entry with both bounds 0 is used as the default; hintInfo_Json stays null when
		// the list is empty or no such entry exists.
		if (Singleton<NetworkManager>.Instance.hintInfoList != null && Singleton<NetworkManager>.Instance.hintInfoList.Count > 0)
		{
			if (Singleton<NetworkManager>.Instance.hintInfoList.Find((HintInfo_Json Item) => Item.max_level >= GameGlobalData.NowPlayLevel && Item.min_level <= GameGlobalData.NowPlayLevel) != null)
			{
				hintInfo_Json = Singleton<NetworkManager>.Instance.hintInfoList.Find((HintInfo_Json Item) => Item.max_level >= GameGlobalData.NowPlayLevel && Item.min_level <= GameGlobalData.NowPlayLevel);
			}
			else
			{
				hintInfo_Json = Singleton<NetworkManager>.Instance.hintInfoList.Find((HintInfo_Json Item) => Item.max_level == 0 && Item.min_level == 0);
			}
		}
		// The list is reused when it already exists, but ParseHintOrder below returns a new list
		// that replaces it anyway.
		if (this.hintOrderList == null)
		{
			this.hintOrderList = new List<int>();
		}
		else
		{
			this.hintOrderList.Clear();
		}
		if (hintInfo_Json != null)
		{
			this.hintOrderList = this.ParseHintOrder(hintInfo_Json.hint_order);
		}
		else
		{
			// Default order when the server gave no hint info: 7 down to 1, so
			// special-with-special pairs are tried first.
			this.hintOrderList.Add(7);
			this.hintOrderList.Add(6);
			this.hintOrderList.Add(5);
			this.hintOrderList.Add(4);
			this.hintOrderList.Add(3);
			this.hintOrderList.Add(2);
			this.hintOrderList.Add(1);
		}
		// Reads the first entry, so an order that parses to an empty list throws here. In the else
		// case isExistSepcialHint keeps whatever value it already had.
		if (this.hintOrderList[0] == 7)
		{
			this.isFirstSpecialXSpecail = true;
			this.isExistSepcialHint = true;
		}
		else
		{
			this.isFirstSpecialXSpecail = false;
		}
		// Players below default_hint_level get default_hint_time_ago as the delay; all others get
		// default_hint_time_after.
		if (Singleton<NetworkManager>.Instance.userInfo.game_level < GameGlobalData.default_hint_level)
		{
			this.HintTime = GameGlobalData.default_hint_time_ago;
		}
		else
		{
			this.HintTime = GameGlobalData.default_hint_time_after;
		}
	}

	/// <summary>
	/// Splits on commas and drops empty pieces, so "7,,6," gives [7, 6]. int.Parse accepts
	/// surrounding spaces but throws on any other non-numeric piece. A null string throws when
	/// Split is called on it.
	/// </summary>
	private List<int> ParseHintOrder(string data)
	{
		List<int> list = new List<int>();
		string[] array = data.Split(this.SEPARATOR_OF_DROPBLOCKTYPE, StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < array.Length; i++)
		{
			list.Add(int.Parse(array[i]));
		}
		return list;
	}

	/// <summary>
	/// Advances the idle timer and decides when to show a hint. Because it adds Time.deltaTime, it
	/// has to be called every frame for the delays to mean seconds.
	/// </summary>
	public void initHintManager()
	{
		if (!GameGlobalData.isHint)
		{
			return;
		}
		// Counts only while the timeline waits for input and no item, tutorial, popup or drop is
		// active. While any of these hold, the timer pauses but is not reset.
		if (this.isHint && Singleton<TimelineManager>.Instance.currentEventTypeRxProp.Value == TimelineManager.EventType.ReadyInput && !GameGlobalData.isUseInGameItem && !GameGlobalData.isTutorial && POPUP_DEFINE.POPUP_STATE == POPUP_DEFINE.POPUP_STATES.IDLE && !GameGlobalData.isDropStart)
		{
			this.HINT_TIME += Time.deltaTime;
			// When a special-with-special pair was found by CheckSpecialXSpecial, that pair is
			// shown first; otherwise this branch falls back to the same level ladder as the normal
			// path below.
			if (this.isForceSpecial)
			{
				if (this.isExistSepcialHint)
				{
					// Players at or below specialFastHintLevel get the special hint after just
					// over one second; everyone else waits HintTime. A null userInfo also counts
					// as waiting HintTime.
					if (Singleton<NetworkManager>.Instance.userInfo != null && Singleton<NetworkManager>.Instance.userInfo.game_level <= Singleton<GameManager>.Instance.specialFastHintLevel)
					{
						if (this.HINT_TIME > 1f)
						{
							this.ShowSpecialHint();
						}
					}
					else if (this.HINT_TIME > this.HintTime)
					{
						this.ShowSpecialHint();
					}
				}
				else if (Singleton<NetworkManager>.Instance.userInfo != null && Singleton<NetworkManager>.Instance.userInfo.game_level <= Singleton<GameManager>.Instance.allFastHintLevel)
				{
					if (this.HINT_TIME > 1f)
					{
						this.ShowHint(false);
					}
				}
				else if (Singleton<NetworkManager>.Instance.userInfo != null && Singleton<NetworkManager>.Instance.userInfo.game_level <= Singleton<GameManager>.Instance.fastHintLevel)
				{
					// Example with HintTime 3 and a level at or below fastHintLevel: the first
					// hint appears after more than 1 second, and each later one after more than 3
					// seconds.
					if (!this.isShowFirstFastHintLevel)
					{
						if (this.HINT_TIME > 1f)
						{
							this.isShowFirstFastHintLevel = true;
							this.ShowHint(false);
						}
					}
					else if (this.HINT_TIME > this.HintTime)
					{
						this.ShowHint(false);
					}
				}
				else if (this.HINT_TIME > this.HintTime)
				{
					this.ShowHint(false);
				}
			}
			else if (Singleton<NetworkManager>.Instance.userInfo != null && Singleton<NetworkManager>.Instance.userInfo.game_level <= Singleton<GameManager>.Instance.allFastHintLevel)
			{
				if (this.HINT_TIME > 1f)
				{
					this.ShowHint(false);
				}
			}
			else if (Singleton<NetworkManager>.Instance.userInfo != null && Singleton<NetworkManager>.Instance.userInfo.game_level <= Singleton<GameManager>.Instance.fastHintLevel)
			{
				if (!this.isShowFirstFastHintLevel)
				{
					if (this.HINT_TIME > 1f)
					{
						this.isShowFirstFastHintLevel = true;
						this.ShowHint(false);
					}
				}
				else if (this.HINT_TIME > this.HintTime)
				{
					this.ShowHint(false);
				}
			}
			else if (this.HINT_TIME > this.HintTime)
			{
				this.ShowHint(false);
			}
		}
	}

	/// <summary>
	/// Shows the pair cached by CheckSpecialXSpecial without searching.
	/// </summary>
	private void ShowSpecialHint()
	{
		if (this.nowHintList != null)
		{
			// Resetting the timer and clearing isHint stops the counting until the hint is stopped
			// or reset.
			this.HINT_TIME = 0f;
			this.isHint = false;
			this.nowHintList.ShowHintMotion(false);
			this.isExistSepcialHint = true;
		}
		else
		{
			// Nothing is cached, so counting resumes on the normal path. HINT_TIME is not zeroed
			// here, so it is usually already past the threshold and ShowHint fires on the next
			// qualifying frame.
			this.isHint = true;
			this.isExistSepcialHint = false;
		}
	}

	/// <summary>
	/// Shows the cached hint, or searches for one first when nothing is cached.
	/// </summary>
	public void ShowHint(bool isForce = false)
	{
		this.isForceHint = isForce;
		this.HINT_TIME = 0f;
		this.isHint = false;
		if (isForce)
		{
			// A forced hint also zeroes the global missMatchHintCount.
			GameGlobalData.missMatchHintCount = 0;
		}
		if (this.nowHintList != null)
		{
			this.nowHintList.ShowHintMotion(isForce);
		}
		else
		{
			// The search runs only when no hint is cached, and hintLists must exist before the
			// checks can add to it.
			if (this.hintLists == null)
			{
				this.hintLists = new List<HintList>();
			}
			else
			{
				this.hintLists.Clear();
			}
			this.CheckAllHint();
			// When the search finds nothing, no animation plays and isHint stays false, so the
			// idle timer stays stopped until StopHint or ResetHintList.
			if (this.nowHintList != null)
			{
				this.nowHintList.ShowHintMotion(isForce);
			}
		}
	}

	/// <summary>
	/// Builds a random permutation by repeatedly taking a random remaining element. Unity's integer
	/// Range excludes its upper bound, so the index stays in range. The input list is emptied as a
	/// side effect.
	/// </summary>
	private List<E> ShuffleList<E>(List<E> inputList)
	{
		List<E> list = new List<E>();
		int index = 0;
		while (inputList.Count > 0)
		{
			index = UnityRandom.Range(0, inputList.Count);
			list.Add(inputList[index]);
			inputList.RemoveAt(index);
		}
		return list;
	}

	/// <summary>
	/// Tries each hint kind in hintOrderList order and stores the first hit in nowHintList.
	/// </summary>
	private void CheckAllHint()
	{
		List<int> list = new List<int>();
		List<int> list2 = new List<int>();
		// Row and column orders are shuffled separately, so equal hints are picked in varying
		// places. The visit order is a shuffled row order crossed with one shuffled column order,
		// not a fully random order of cells.
		for (int i = 0; i < 9; i++)
		{
			list.Add(i);
		}
		for (int j = 0; j < 9; j++)
		{
			list2.Add(j);
		}
		list = this.ShuffleList<int>(list);
		list2 = this.ShuffleList<int>(list2);
		// The first code that yields a hint wins; within a code, the first qualifying cell in the
		// shuffled order wins. Each failed check writes null into nowHintList.
		for (int k = 0; k < this.hintOrderList.Count; k++)
		{
			if (this.hintOrderList[k] == 7)
			{
				for (int l = 0; l < 9; l++)
				{
					for (int m = 0; m < 9; m++)
					{
						HexaObject hexaObject = Singleton<CreateManager>.Instance.SelectBlockData(list[l], list2[m]);
						// A special-with-special pair needs this block to be swappable, special
						// and free of obstacle layers; CheckUseSpecialXSpecial then checks only
						// the neighbour.
						if (hexaObject != null && hexaObject.hexaObjectAttribute.isSwapAble && hexaObject.hexaObjectAttribute.isSpecialBlock && hexaObject.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.obstacleLayerTypes.none)
						{
							this.nowHintList = this.CheckUseSpecialXSpecial(hexaObject);
							if (this.nowHintList != null)
							{
								return;
							}
						}
					}
				}
			}
			else if (this.hintOrderList[k] == 6)
			{
				for (int n = 0; n < 9; n++)
				{
					for (int num = 0; num < 9; num++)
					{
						HexaObject hexaObject2 = Singleton<CreateManager>.Instance.SelectBlockData(list[n], list2[num]);
						if (hexaObject2 != null && hexaObject2.hexaObjectAttribute.isSwapAble)
						{
							this.nowHintList = this.CheckRemoveAbleFor5Line(hexaObject2);
							if (this.nowHintList != null)
							{
								return;
							}
						}
					}
				}
			}
			else if (this.hintOrderList[k] == 4)
			{
				for (int num2 = 0; num2 < 9; num2++)
				{
					for (int num3 = 0; num3 < 9; num3++)
					{
						HexaObject hexaObject3 = Singleton<CreateManager>.Instance.SelectBlockData(list[num2], list2[num3]);
						if (hexaObject3 != null && hexaObject3.hexaObjectAttribute.isSwapAble)
						{
							this.nowHintList = this.CheckRemoveAbleForTXVLine(hexaObject3);
							if (this.nowHintList != null)
							{
								return;
							}
						}
					}
				}
			}
			else if (this.hintOrderList[k] == 3)
			{
				for (int num4 = 0; num4 < 9; num4++)
				{
					for (int num5 = 0; num5 < 9; num5++)
					{
						HexaObject hexaObject4 = Singleton<CreateManager>.Instance.SelectBlockData(list[num4], list2[num5]);
						if (hexaObject4 != null && hexaObject4.hexaObjectAttribute.isSwapAble)
						{
							this.nowHintList = this.CheckRemoveAbleFor4Line(hexaObject4);
							if (this.nowHintList != null)
							{
								return;
							}
						}
					}
				}
			}
			else if (this.hintOrderList[k] == 2)
			{
				for (int num6 = 0; num6 < 9; num6++)
				{
					for (int num7 = 0; num7 < 9; num7++)
					{
						HexaObject hexaObject5 = Singleton<CreateManager>.Instance.SelectBlockData(list[num6], list2[num7]);
						if (hexaObject5 != null && hexaObject5.hexaObjectAttribute.isSwapAble)
						{
							this.nowHintList = this.CheckRemoveAbleFor2X2Line(hexaObject5);
							if (this.nowHintList != null)
							{
								return;
							}
						}
					}
				}
			}
			else if (this.hintOrderList[k] == 1)
			{
				for (int num8 = 0; num8 < 9; num8++)
				{
					for (int num9 = 0; num9 < 9; num9++)
					{
						HexaObject hexaObject6 = Singleton<CreateManager>.Instance.SelectBlockData(list[num8], list2[num9]);
						if (hexaObject6 != null && hexaObject6.hexaObjectAttribute.isSwapAble)
						{
							// Code 1 gives a UFO with no obstacle layer the direct-swap test of
							// CheckUseRainBow. Every other swappable block gets the plain
							// three-match trial swap.
							if (hexaObject6.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.UFO && hexaObject6.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.obstacleLayerTypes.none)
							{
								this.nowHintList = this.CheckUseRainBow(hexaObject6);
								if (this.nowHintList != null)
								{
									return;
								}
							}
							else
							{
								this.nowHintList = this.CheckRemoveAbleByNormal(hexaObject6);
								if (this.nowHintList != null)
								{
									return;
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Clears the cached hint and the timer so the next ShowHint searches from scratch. It also
	/// calls GameManager's resetJackIdle and resetPogoFX.
	/// </summary>
	public void ResetHintList()
	{
		this.isForceHint = false;
		this.nowHintList = null;
		this.isHint = true;
		this.HINT_TIME = 0f;
		Singleton<GameManager>.Instance.resetJackIdle();
		Singleton<GameManager>.Instance.resetPogoFX();
	}

	/// <summary>
	/// Stops the animation and hides DestroyManager's BlockBlocker but keeps nowHintList. The next
	/// ShowHint therefore replays the same hint without searching.
	/// </summary>
	public void StopHint()
	{
		this.isForceHint = false;
		if (this.nowHintList != null)
		{
			this.nowHintList.StopHintMotion();
			Singleton<DestroyManager>.Instance.BlockBlocker.SetActive(false);
		}
		this.isHint = true;
		this.HINT_TIME = 0f;
	}

	/// <summary>
	/// Records one cell of the trial swap so each match check can start from it.
	/// </summary>
	private void AddChangedPosition(int _x, int _y)
	{
		this.changedPositionList.Add(new DataPos
		{
			x = _x,
			y = _y
		});
	}

	private void ResetChangerdPosition()
	{
		this.changedPositionList.Clear();
	}

	/// <summary>
	/// Scans all 81 cells in fixed order and ignores the returned hints. Its visible effects are
	/// those of the checks themselves, such as the entry the downward branch of
	/// CheckRemoveAbleByNormal adds to hintLists.
	/// </summary>
	private void CheckHint()
	{
		for (int i = 0; i < 9; i++)
		{
			for (int j = 0; j < 9; j++)
			{
				HexaObject hexaObject = Singleton<CreateManager>.Instance.SelectBlockData(i, j);
				if (hexaObject != null && hexaObject.hexaObjectAttribute.isSwapAble)
				{
					if (hexaObject.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.UFO && hexaObject.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.obstacleLayerTypes.none)
					{
						this.CheckUseRainBow(hexaObject);
					}
					else
					{
						this.CheckRemoveAbleByNormal(hexaObject);
					}
					// The special-with-special test runs here only when the hint order does not
					// already start with it.
					if (!this.isFirstSpecialXSpecail && hexaObject.hexaObjectAttribute.isSpecialBlock && hexaObject.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.obstacleLayerTypes.none)
					{
						this.CheckUseSpecialXSpecial(hexaObject);
					}
				}
			}
		}
	}

	/// <summary>
	/// Looks for two adjacent special blocks and sets isForceSpecial, which switches
	/// initHintManager to its special branch.
	/// </summary>
	public void CheckSpecialXSpecial()
	{
		if (this.hintLists == null)
		{
			this.hintLists = new List<HintList>();
		}
		else
		{
			this.hintLists.Clear();
		}
		bool flag = false;
		for (int i = 0; i < 9; i++)
		{
			for (int j = 0; j < 9; j++)
			{
				HexaObject hexaObject = Singleton<CreateManager>.Instance.SelectBlockData(i, j);
				// CheckUseSpecialXSpecial is called once as the test and again to build the stored
				// hint; both calls inspect the same cells. The break ends only the column loop, so
				// later rows keep scanning and nowHintList ends as the first pair in the last row
				// that has one.
				if (hexaObject != null && hexaObject.hexaObjectAttribute.isSwapAble && hexaObject.hexaObjectAttribute.isSpecialBlock && hexaObject.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.obstacleLayerTypes.none && this.CheckUseSpecialXSpecial(hexaObject) != null)
				{
					flag = true;
					this.nowHintList = this.CheckUseSpecialXSpecial(hexaObject);
					break;
				}
			}
		}
		// Both conditions are tested because nowHintList may already hold an older hint when no
		// pair was found. In that case the old hint stays and isForceSpecial becomes false.
		if (this.nowHintList != null && flag)
		{
			this.isForceSpecial = true;
		}
		else
		{
			this.isForceSpecial = false;
		}
	}

	/// <summary>
	/// Looks for a swap with the right or lower neighbour that forms a five-in-line match producing
	/// a UFO. Left and upward swaps are the same pairs seen from the other cell, which the board
	/// scan also visits.
	/// </summary>
	private HintList CheckRemoveAbleFor5Line(HexaObject block)
	{
		// A colourless block cannot start a colour match, so it is skipped.
		if (block.hexaObjectAttribute.colorType == HexaObjectDefine.ColorType.None)
		{
			return null;
		}
		TileObject tileObject = Singleton<CreateManager>.Instance.SelectTileData(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);
		TileObject tileObject2 = null;
		List<HexaObject> list = new List<HexaObject>();
		// A null position means there is no neighbour in that direction, and that direction is
		// skipped.
		DataPos positionType = Singleton<ObjectUtils>.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.Right);
		if (positionType != null)
		{
			HexaObject hexaObject = Singleton<CreateManager>.Instance.SelectBlockData(positionType.x, positionType.y);
			tileObject2 = Singleton<CreateManager>.Instance.SelectTileData(positionType.x, positionType.y);
			// The neighbour must be swappable and differ in colour; swapping two blocks of the
			// same colour would leave the board unchanged.
			if (hexaObject != null && hexaObject.hexaObjectAttribute.isSwapAble && block.hexaObjectAttribute.colorType != hexaObject.hexaObjectAttribute.colorType)
			{
				// Applies the trial swap to the board data. Every exit path below undoes it with
				// RevertBlockData, so callers see the board unchanged.
				Singleton<CreateManager>.Instance.ConvertBlockData(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, hexaObject.hexaObjectAttribute.x, hexaObject.hexaObjectAttribute.y);
				this.AddChangedPosition(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);
				this.AddChangedPosition(hexaObject.hexaObjectAttribute.x, hexaObject.hexaObjectAttribute.y);
				// Both swapped cells are tested, because the match can form around either one.
				for (int i = 0; i < this.changedPositionList.Count; i++)
				{
					Data_SpecialMatch data_SpecialMatch = null;
					Singleton<MatchManager>.Instance.CheckMatch_5LineMatch_re(ref list, this.changedPositionList[i], ref data_SpecialMatch);
					// MatchManager reports a hit through allMatched plus the special-match data.
					// The flag is cleared at once so the next test starts clean.
					if (data_SpecialMatch != null && Singleton<MatchManager>.Instance.allMatched)
					{
						Singleton<MatchManager>.Instance.allMatched = false;
						// The hint is kept only when the match creates a UFO and covers at least
						// three blocks; its colour is taken from the first matched block.
						if (data_SpecialMatch.specialMatchType == HexaObjectDefine.BlockType.UFO && list.Count >= 3)
						{
							HintList hintList = new HintList();
							for (int j = 0; j < list.Count; j++)
							{
								hintList.setHintAbleBlock(list[j]);
							}
							hintList.moveBlock = block;
							hintList.targetBlock = hexaObject;
							hintList.color = list[0].hexaObjectAttribute.colorType;
							hintList.swipeDirection = ObjectUtils.PositionType.Right;
							// Reverts the swap and clears shared state before returning, so the
							// next check starts from the real board.
							Singleton<CreateManager>.Instance.RevertBlockData();
							this.ResetChangerdPosition();
							list.Clear();
							return hintList;
						}
					}
				}
				// No hit to the right: the swap is undone before the downward swap is tried.
				Singleton<CreateManager>.Instance.RevertBlockData();
				this.ResetChangerdPosition();
				list.Clear();
			}
		}
		DataPos positionType2 = Singleton<ObjectUtils>.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.Down);
		if (positionType2 != null)
		{
			HexaObject hexaObject2 = Singleton<CreateManager>.Instance.SelectBlockData(positionType2.x, positionType2.y);
			tileObject2 = Singleton<CreateManager>.Instance.SelectTileData(positionType2.x, positionType2.y);
			if (hexaObject2 != null && hexaObject2.hexaObjectAttribute.isSwapAble && block.hexaObjectAttribute.colorType != hexaObject2.hexaObjectAttribute.colorType)
			{
				Singleton<CreateManager>.Instance.ConvertBlockData(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, hexaObject2.hexaObjectAttribute.x, hexaObject2.hexaObjectAttribute.y);
				this.AddChangedPosition(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);
				this.AddChangedPosition(hexaObject2.hexaObjectAttribute.x, hexaObject2.hexaObjectAttribute.y);
				for (int k = 0; k < this.changedPositionList.Count; k++)
				{
					Data_SpecialMatch data_SpecialMatch2 = null;
					Singleton<MatchManager>.Instance.CheckMatch_5LineMatch_re(ref list, this.changedPositionList[k], ref data_SpecialMatch2);
					if (data_SpecialMatch2 != null && Singleton<MatchManager>.Instance.allMatched)
					{
						Singleton<MatchManager>.Instance.allMatched = false;
						if (data_SpecialMatch2.specialMatchType == HexaObjectDefine.BlockType.UFO && list.Count >= 3)
						{
							HintList hintList2 = new HintList();
							for (int l = 0; l < list.Count; l++)
							{
								hintList2.setHintAbleBlock(list[l]);
							}
							hintList2.moveBlock = block;
							hintList2.targetBlock = hexaObject2;
							hintList2.color = list[0].hexaObjectAttribute.colorType;
							hintList2.swipeDirection = ObjectUtils.PositionType.Down;
							Singleton<CreateManager>.Instance.RevertBlockData();
							this.ResetChangerdPosition();
							list.Clear();
							return hintList2;
						}
					}
				}
				Singleton<CreateManager>.Instance.RevertBlockData();
				this.ResetChangerdPosition();
				list.Clear();
			}
		}
		return null;
	}

	/// <summary>
	/// Same trial-swap pattern as CheckRemoveAbleFor5Line, but it asks CheckMatchXType for a T or X
	/// shaped match and keeps the hint only when that match produces TNT.
	/// </summary>
	private HintList CheckRemoveAbleForTXVLine(HexaObject block)
	{
		if (block.hexaObjectAttribute.colorType == HexaObjectDefine.ColorType.None)
		{
			return null;
		}
		TileObject tileObject = Singleton<CreateManager>.Instance.SelectTileData(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);
		TileObject tileObject2 = null;
		List<HexaObject> list = new List<HexaObject>();
		DataPos positionType = Singleton<ObjectUtils>.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.Right);
		if (positionType != null)
		{
			HexaObject hexaObject = Singleton<CreateManager>.Instance.SelectBlockData(positionType.x, positionType.y);
			tileObject2 = Singleton<CreateManager>.Instance.SelectTileData(positionType.x, positionType.y);
			if (hexaObject != null && hexaObject.hexaObjectAttribute.isSwapAble && block.hexaObjectAttribute.colorType != hexaObject.hexaObjectAttribute.colorType)
			{
				Singleton<CreateManager>.Instance.ConvertBlockData(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, hexaObject.hexaObjectAttribute.x, hexaObject.hexaObjectAttribute.y);
				this.AddChangedPosition(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);
				this.AddChangedPosition(hexaObject.hexaObjectAttribute.x, hexaObject.hexaObjectAttribute.y);
				for (int i = 0; i < this.changedPositionList.Count; i++)
				{
					Data_SpecialMatch data_SpecialMatch = null;
					Singleton<MatchManager>.Instance.CheckMatchXType(ref list, this.changedPositionList[i], ref data_SpecialMatch);
					if (data_SpecialMatch != null && Singleton<MatchManager>.Instance.allMatched)
					{
						Singleton<MatchManager>.Instance.allMatched = false;
						// At least three matched blocks are required, as in the other checks.
						if (data_SpecialMatch.specialMatchType == HexaObjectDefine.BlockType.TNT && list.Count >= 3)
						{
							HintList hintList = new HintList();
							for (int j = 0; j < list.Count; j++)
							{
								hintList.setHintAbleBlock(list[j]);
							}
							hintList.moveBlock = block;
							hintList.targetBlock = hexaObject;
							hintList.color = list[0].hexaObjectAttribute.colorType;
							hintList.swipeDirection = ObjectUtils.PositionType.Right;
							Singleton<CreateManager>.Instance.RevertBlockData();
							this.ResetChangerdPosition();
							list.Clear();
							return hintList;
						}
					}
				}
				Singleton<CreateManager>.Instance.RevertBlockData();
				this.ResetChangerdPosition();
				list.Clear();
			}
		}
		DataPos positionType2 = Singleton<ObjectUtils>.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.Down);
		if (positionType2 != null)
		{
			HexaObject hexaObject2 = Singleton<CreateManager>.Instance.SelectBlockData(positionType2.x, positionType2.y);
			tileObject2 = Singleton<CreateManager>.Instance.SelectTileData(positionType2.x, positionType2.y);
			if (hexaObject2 != null && hexaObject2.hexaObjectAttribute.isSwapAble && block.hexaObjectAttribute.colorType != hexaObject2.hexaObjectAttribute.colorType)
			{
				Singleton<CreateManager>.Instance.ConvertBlockData(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, hexaObject2.hexaObjectAttribute.x, hexaObject2.hexaObjectAttribute.y);
				this.AddChangedPosition(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);
				this.AddChangedPosition(hexaObject2.hexaObjectAttribute.x, hexaObject2.hexaObjectAttribute.y);
				for (int k = 0; k < this.changedPositionList.Count; k++)
				{
					Data_SpecialMatch data_SpecialMatch2 = null;
					Singleton<MatchManager>.Instance.CheckMatchXType(ref list, this.changedPositionList[k], ref data_SpecialMatch2);
					if (data_SpecialMatch2 != null && Singleton<MatchManager>.Instance.allMatched)
					{
						Singleton<MatchManager>.Instance.allMatched = false;
						if (data_SpecialMatch2.specialMatchType == HexaObjectDefine.BlockType.TNT && list.Count >= 3)
						{
							HintList hintList2 = new HintList();
							for (int l = 0; l < list.Count; l++)
							{
								hintList2.setHintAbleBlock(list[l]);
							}
							hintList2.moveBlock = block;
							hintList2.targetBlock = hexaObject2;
							hintList2.color = list[0].hexaObjectAttribute.colorType;
							hintList2.swipeDirection = ObjectUtils.PositionType.Down;
							Singleton<CreateManager>.Instance.RevertBlockData();
							this.ResetChangerdPosition();
							list.Clear();
							return hintList2;
						}
					}
				}
				Singleton<CreateManager>.Instance.RevertBlockData();
				this.ResetChangerdPosition();
				list.Clear();
			}
		}
		return null;
	}

	/// <summary>
	/// Same trial-swap pattern, using Check4Line_re. Either a horizontal or a vertical rocket
	/// result counts as a hit.
	/// </summary>
	private HintList CheckRemoveAbleFor4Line(HexaObject block)
	{
		if (block.hexaObjectAttribute.colorType == HexaObjectDefine.ColorType.None)
		{
			return null;
		}
		TileObject tileObject = Singleton<CreateManager>.Instance.SelectTileData(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);
		TileObject tileObject2 = null;
		List<HexaObject> list = new List<HexaObject>();
		DataPos positionType = Singleton<ObjectUtils>.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.Right);
		if (positionType != null)
		{
			HexaObject hexaObject = Singleton<CreateManager>.Instance.SelectBlockData(positionType.x, positionType.y);
			tileObject2 = Singleton<CreateManager>.Instance.SelectTileData(positionType.x, positionType.y);
			if (hexaObject != null && hexaObject.hexaObjectAttribute.isSwapAble && block.hexaObjectAttribute.colorType != hexaObject.hexaObjectAttribute.colorType)
			{
				Singleton<CreateManager>.Instance.ConvertBlockData(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, hexaObject.hexaObjectAttribute.x, hexaObject.hexaObjectAttribute.y);
				this.AddChangedPosition(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);
				this.AddChangedPosition(hexaObject.hexaObjectAttribute.x, hexaObject.hexaObjectAttribute.y);
				for (int i = 0; i < this.changedPositionList.Count; i++)
				{
					Data_SpecialMatch data_SpecialMatch = null;
					Singleton<MatchManager>.Instance.Check4Line_re(ref list, this.changedPositionList[i], ref data_SpecialMatch);
					if (data_SpecialMatch != null && Singleton<MatchManager>.Instance.allMatched)
					{
						Singleton<MatchManager>.Instance.allMatched = false;
						if (data_SpecialMatch.specialMatchType == HexaObjectDefine.BlockType.HorizontalRocket || data_SpecialMatch.specialMatchType == HexaObjectDefine.BlockType.VerticalRocket)
						{
							if (list.Count >= 3)
							{
								HintList hintList = new HintList();
								for (int j = 0; j < list.Count; j++)
								{
									hintList.setHintAbleBlock(list[j]);
								}
								hintList.moveBlock = block;
								hintList.targetBlock = hexaObject;
								hintList.color = list[0].hexaObjectAttribute.colorType;
								hintList.swipeDirection = ObjectUtils.PositionType.Right;
								// Here the list is cleared before the revert; the list is local,
								// so the order makes no difference to the board.
								list.Clear();
								Singleton<CreateManager>.Instance.RevertBlockData();
								this.ResetChangerdPosition();
								return hintList;
							}
						}
					}
				}
				Singleton<CreateManager>.Instance.RevertBlockData();
				this.ResetChangerdPosition();
				list.Clear();
			}
		}
		DataPos positionType2 = Singleton<ObjectUtils>.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.Down);
		if (positionType2 != null)
		{
			HexaObject hexaObject2 = Singleton<CreateManager>.Instance.SelectBlockData(positionType2.x, positionType2.y);
			tileObject2 = Singleton<CreateManager>.Instance.SelectTileData(positionType2.x, positionType2.y);
			if (hexaObject2 != null && hexaObject2.hexaObjectAttribute.isSwapAble && block.hexaObjectAttribute.colorType != hexaObject2.hexaObjectAttribute.colorType)
			{
				Singleton<CreateManager>.Instance.ConvertBlockData(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, hexaObject2.hexaObjectAttribute.x, hexaObject2.hexaObjectAttribute.y);
				this.AddChangedPosition(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);
				this.AddChangedPosition(hexaObject2.hexaObjectAttribute.x, hexaObject2.hexaObjectAttribute.y);
				for (int k = 0; k < this.changedPositionList.Count; k++)
				{
					Data_SpecialMatch data_SpecialMatch2 = null;
					Singleton<MatchManager>.Instance.Check4Line_re(ref list, this.changedPositionList[k], ref data_SpecialMatch2);
					if (data_SpecialMatch2 != null && Singleton<MatchManager>.Instance.allMatched)
					{
						Singleton<MatchManager>.Instance.allMatched = false;
						if (data_SpecialMatch2.specialMatchType == HexaObjectDefine.BlockType.HorizontalRocket || data_SpecialMatch2.specialMatchType == HexaObjectDefine.BlockType.VerticalRocket)
						{
							if (list.Count >= 3)
							{
								HintList hintList2 = new HintList();
								for (int l = 0; l < list.Count; l++)
								{
									hintList2.setHintAbleBlock(list[l]);
								}
								hintList2.moveBlock = block;
								hintList2.targetBlock = hexaObject2;
								hintList2.color = list[0].hexaObjectAttribute.colorType;
								hintList2.swipeDirection = ObjectUtils.PositionType.Down;
								list.Clear();
								Singleton<CreateManager>.Instance.RevertBlockData();
								this.ResetChangerdPosition();
								return hintList2;
							}
						}
					}
				}
				Singleton<CreateManager>.Instance.RevertBlockData();
				this.ResetChangerdPosition();
				list.Clear();
			}
		}
		return null;
	}

	/// <summary>
	/// Same trial-swap pattern, using CheckMatchTwoByTwo. A hit counts only when it produces a
	/// Boomerang.
	/// </summary>
	private HintList CheckRemoveAbleFor2X2Line(HexaObject block)
	{
		if (block.hexaObjectAttribute.colorType == HexaObjectDefine.ColorType.None)
		{
			return null;
		}
		TileObject tileObject = Singleton<CreateManager>.Instance.SelectTileData(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);
		TileObject tileObject2 = null;
		List<HexaObject> list = new List<HexaObject>();
		DataPos positionType = Singleton<ObjectUtils>.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.Right);
		if (positionType != null)
		{
			HexaObject hexaObject = Singleton<CreateManager>.Instance.SelectBlockData(positionType.x, positionType.y);
			tileObject2 = Singleton<CreateManager>.Instance.SelectTileData(positionType.x, positionType.y);
			if (hexaObject != null && hexaObject.hexaObjectAttribute.isSwapAble && block.hexaObjectAttribute.colorType != hexaObject.hexaObjectAttribute.colorType)
			{
				Singleton<CreateManager>.Instance.ConvertBlockData(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, hexaObject.hexaObjectAttribute.x, hexaObject.hexaObjectAttribute.y);
				this.AddChangedPosition(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);
				this.AddChangedPosition(hexaObject.hexaObjectAttribute.x, hexaObject.hexaObjectAttribute.y);
				for (int i = 0; i < this.changedPositionList.Count; i++)
				{
					Data_SpecialMatch data_SpecialMatch = null;
					Singleton<MatchManager>.Instance.CheckMatchTwoByTwo(ref list, this.changedPositionList[i], ref data_SpecialMatch);
					if (data_SpecialMatch != null && Singleton<MatchManager>.Instance.allMatched)
					{
						Singleton<MatchManager>.Instance.allMatched = false;
						if (data_SpecialMatch.specialMatchType == HexaObjectDefine.BlockType.Boomerang && list.Count >= 3)
						{
							HintList hintList = new HintList();
							for (int j = 0; j < list.Count; j++)
							{
								hintList.setHintAbleBlock(list[j]);
							}
							hintList.moveBlock = block;
							hintList.targetBlock = hexaObject;
							hintList.color = list[0].hexaObjectAttribute.colorType;
							hintList.swipeDirection = ObjectUtils.PositionType.Right;
							list.Clear();
							Singleton<CreateManager>.Instance.RevertBlockData();
							this.ResetChangerdPosition();
							return hintList;
						}
					}
				}
				Singleton<CreateManager>.Instance.RevertBlockData();
				this.ResetChangerdPosition();
				list.Clear();
			}
		}
		DataPos positionType2 = Singleton<ObjectUtils>.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.Down);
		if (positionType2 != null)
		{
			HexaObject hexaObject2 = Singleton<CreateManager>.Instance.SelectBlockData(positionType2.x, positionType2.y);
			tileObject2 = Singleton<CreateManager>.Instance.SelectTileData(positionType2.x, positionType2.y);
			if (hexaObject2 != null && hexaObject2.hexaObjectAttribute.isSwapAble && block.hexaObjectAttribute.colorType != hexaObject2.hexaObjectAttribute.colorType)
			{
				Singleton<CreateManager>.Instance.ConvertBlockData(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, hexaObject2.hexaObjectAttribute.x, hexaObject2.hexaObjectAttribute.y);
				this.AddChangedPosition(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);
				this.AddChangedPosition(hexaObject2.hexaObjectAttribute.x, hexaObject2.hexaObjectAttribute.y);
				for (int k = 0; k < this.changedPositionList.Count; k++)
				{
					Data_SpecialMatch data_SpecialMatch2 = null;
					Singleton<MatchManager>.Instance.CheckMatchTwoByTwo(ref list, this.changedPositionList[k], ref data_SpecialMatch2);
					if (data_SpecialMatch2 != null && Singleton<MatchManager>.Instance.allMatched)
					{
						Singleton<MatchManager>.Instance.allMatched = false;
						if (data_SpecialMatch2.specialMatchType == HexaObjectDefine.BlockType.Boomerang && list.Count >= 3)
						{
							HintList hintList2 = new HintList();
							for (int l = 0; l < list.Count; l++)
							{
								hintList2.setHintAbleBlock(list[l]);
							}
							hintList2.moveBlock = block;
							hintList2.targetBlock = hexaObject2;
							hintList2.color = list[0].hexaObjectAttribute.colorType;
							hintList2.swipeDirection = ObjectUtils.PositionType.Down;
							list.Clear();
							Singleton<CreateManager>.Instance.RevertBlockData();
							this.ResetChangerdPosition();
							return hintList2;
						}
					}
				}
				Singleton<CreateManager>.Instance.RevertBlockData();
				this.ResetChangerdPosition();
				list.Clear();
			}
		}
		return null;
	}

	/// <summary>
	/// Looks for a plain three-match swap to the right or below. It has no special-type filter: any
	/// match of three or more blocks counts.
	/// </summary>
	private HintList CheckRemoveAbleByNormal(HexaObject block)
	{
		// Colourless blocks are skipped unless they carry a Shield obstacle; such a block still
		// takes part in the trial swap.
		if (block.hexaObjectAttribute.colorType == HexaObjectDefine.ColorType.None && block.hexaObjectAttribute.obstacleType != HexaObjectDefine.ObstacleType.Shield)
		{
			return null;
		}
		TileObject tileObject = Singleton<CreateManager>.Instance.SelectTileData(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);
		TileObject tileObject2 = null;
		List<HexaObject> list = new List<HexaObject>();
		DataPos positionType = Singleton<ObjectUtils>.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.Right);
		if (positionType != null)
		{
			HexaObject hexaObject = Singleton<CreateManager>.Instance.SelectBlockData(positionType.x, positionType.y);
			tileObject2 = Singleton<CreateManager>.Instance.SelectTileData(positionType.x, positionType.y);
			if (hexaObject != null && hexaObject.hexaObjectAttribute.isSwapAble && block.hexaObjectAttribute.colorType != hexaObject.hexaObjectAttribute.colorType)
			{
				Singleton<CreateManager>.Instance.ConvertBlockData(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, hexaObject.hexaObjectAttribute.x, hexaObject.hexaObjectAttribute.y);
				this.AddChangedPosition(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);
				this.AddChangedPosition(hexaObject.hexaObjectAttribute.x, hexaObject.hexaObjectAttribute.y);
				for (int i = 0; i < this.changedPositionList.Count; i++)
				{
					// This check returns no special-match data, so allMatched and the block count
					// alone decide a hit.
					Singleton<MatchManager>.Instance.CheckMatch_3LineMatch(ref list, this.changedPositionList[i]);
					if (Singleton<MatchManager>.Instance.allMatched)
					{
						Singleton<MatchManager>.Instance.allMatched = false;
						if (list.Count >= 3)
						{
							HintList hintList = new HintList();
							for (int j = 0; j < list.Count; j++)
							{
								hintList.setHintAbleBlock(list[j]);
							}
							hintList.moveBlock = block;
							hintList.targetBlock = hexaObject;
							hintList.color = list[0].hexaObjectAttribute.colorType;
							hintList.swipeDirection = ObjectUtils.PositionType.Right;
							list.Clear();
							Singleton<CreateManager>.Instance.RevertBlockData();
							this.ResetChangerdPosition();
							return hintList;
						}
					}
				}
				Singleton<CreateManager>.Instance.RevertBlockData();
				this.ResetChangerdPosition();
				list.Clear();
			}
		}
		DataPos positionType2 = Singleton<ObjectUtils>.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.Down);
		if (positionType2 != null)
		{
			HexaObject hexaObject2 = Singleton<CreateManager>.Instance.SelectBlockData(positionType2.x, positionType2.y);
			tileObject2 = Singleton<CreateManager>.Instance.SelectTileData(positionType2.x, positionType2.y);
			if (hexaObject2 != null && hexaObject2.hexaObjectAttribute.isSwapAble && block.hexaObjectAttribute.colorType != hexaObject2.hexaObjectAttribute.colorType)
			{
				Singleton<CreateManager>.Instance.ConvertBlockData(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, hexaObject2.hexaObjectAttribute.x, hexaObject2.hexaObjectAttribute.y);
				this.AddChangedPosition(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);
				this.AddChangedPosition(hexaObject2.hexaObjectAttribute.x, hexaObject2.hexaObjectAttribute.y);
				for (int k = 0; k < this.changedPositionList.Count; k++)
				{
					Singleton<MatchManager>.Instance.CheckMatch_3LineMatch(ref list, this.changedPositionList[k]);
					if (Singleton<MatchManager>.Instance.allMatched)
					{
						Singleton<MatchManager>.Instance.allMatched = false;
						if (list.Count >= 3)
						{
							HintList hintList2 = new HintList();
							for (int l = 0; l < list.Count; l++)
							{
								hintList2.setHintAbleBlock(list[l]);
							}
							hintList2.moveBlock = block;
							hintList2.targetBlock = hexaObject2;
							hintList2.color = list[0].hexaObjectAttribute.colorType;
							hintList2.swipeDirection = ObjectUtils.PositionType.Down;
							// Only this downward branch appends the found hint to hintLists before
							// returning it.
							this.hintLists.Add(hintList2);
							list.Clear();
							Singleton<CreateManager>.Instance.RevertBlockData();
							this.ResetChangerdPosition();
							return hintList2;
						}
					}
				}
				Singleton<CreateManager>.Instance.RevertBlockData();
				this.ResetChangerdPosition();
				list.Clear();
			}
		}
		return null;
	}

	/// <summary>
	/// Pairs this block with a right or lower neighbour that is also a swappable special block with
	/// no obstacle layer. No trial swap is needed, because two specials combine directly. The
	/// caller must already have checked this block.
	/// </summary>
	private HintList CheckUseSpecialXSpecial(HexaObject block)
	{
		TileObject tileObject = Singleton<CreateManager>.Instance.SelectTileData(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);
		TileObject tileObject2 = null;
		DataPos positionType = Singleton<ObjectUtils>.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.Right);
		if (positionType != null)
		{
			HexaObject hexaObject = Singleton<CreateManager>.Instance.SelectBlockData(positionType.x, positionType.y);
			tileObject2 = Singleton<CreateManager>.Instance.SelectTileData(positionType.x, positionType.y);
			if (hexaObject != null && hexaObject.hexaObjectAttribute.isSwapAble && hexaObject.hexaObjectAttribute.isSpecialBlock && hexaObject.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.obstacleLayerTypes.none)
			{
				HintList hintList = new HintList();
				hintList.setHintAbleBlock(block);
				hintList.setHintAbleBlock(hexaObject);
				hintList.moveBlock = block;
				hintList.targetBlock = hexaObject;
				hintList.swipeDirection = ObjectUtils.PositionType.Right;
				// The result has no colour set and is marked as a special pair. Both blocks are
				// added as hint blocks.
				hintList.isSpecialSpcial = true;
				return hintList;
			}
		}
		DataPos positionType2 = Singleton<ObjectUtils>.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.Down);
		if (positionType2 != null)
		{
			HexaObject hexaObject2 = Singleton<CreateManager>.Instance.SelectBlockData(positionType2.x, positionType2.y);
			tileObject2 = Singleton<CreateManager>.Instance.SelectTileData(positionType2.x, positionType2.y);
			if (hexaObject2 != null && hexaObject2.hexaObjectAttribute.isSwapAble && hexaObject2.hexaObjectAttribute.isSpecialBlock && hexaObject2.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.obstacleLayerTypes.none)
			{
				HintList hintList2 = new HintList();
				hintList2.setHintAbleBlock(block);
				hintList2.setHintAbleBlock(hexaObject2);
				hintList2.moveBlock = block;
				hintList2.targetBlock = hexaObject2;
				hintList2.swipeDirection = ObjectUtils.PositionType.Down;
				hintList2.isSpecialSpcial = true;
				return hintList2;
			}
		}
		return null;
	}

	/// <summary>
	/// Pairs a UFO block with the first swappable Normal neighbour, tried in the order Top, Right,
	/// Down, Left. All four directions are checked here because the board scan tests only the UFO's
	/// own cell. No colour comparison or trial swap is made.
	/// </summary>
	private HintList CheckUseRainBow(HexaObject block)
	{
		TileObject tileObject = Singleton<CreateManager>.Instance.SelectTileData(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);
		TileObject tileObject2 = null;
		DataPos positionType = Singleton<ObjectUtils>.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.Top);
		if (positionType != null)
		{
			HexaObject hexaObject = Singleton<CreateManager>.Instance.SelectBlockData(positionType.x, positionType.y);
			tileObject2 = Singleton<CreateManager>.Instance.SelectTileData(positionType.x, positionType.y);
			if (hexaObject != null && hexaObject.hexaObjectAttribute.isSwapAble && hexaObject.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.Normal)
			{
				HintList hintList = new HintList();
				hintList.setHintAbleBlock(block);
				hintList.setHintAbleBlock(hexaObject);
				hintList.moveBlock = block;
				hintList.targetBlock = hexaObject;
				hintList.swipeDirection = ObjectUtils.PositionType.Top;
				return hintList;
			}
		}
		DataPos positionType2 = Singleton<ObjectUtils>.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.Right);
		if (positionType2 != null)
		{
			HexaObject hexaObject2 = Singleton<CreateManager>.Instance.SelectBlockData(positionType2.x, positionType2.y);
			tileObject2 = Singleton<CreateManager>.Instance.SelectTileData(positionType2.x, positionType2.y);
			if (hexaObject2 != null && hexaObject2.hexaObjectAttribute.isSwapAble && hexaObject2.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.Normal)
			{
				HintList hintList2 = new HintList();
				hintList2.setHintAbleBlock(block);
				hintList2.setHintAbleBlock(hexaObject2);
				hintList2.moveBlock = block;
				hintList2.targetBlock = hexaObject2;
				hintList2.swipeDirection = ObjectUtils.PositionType.Right;
				return hintList2;
			}
		}
		DataPos positionType3 = Singleton<ObjectUtils>.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.Down);
		if (positionType3 != null)
		{
			HexaObject hexaObject3 = Singleton<CreateManager>.Instance.SelectBlockData(positionType3.x, positionType3.y);
			tileObject2 = Singleton<CreateManager>.Instance.SelectTileData(positionType3.x, positionType3.y);
			if (hexaObject3 != null && hexaObject3.hexaObjectAttribute.isSwapAble && hexaObject3.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.Normal)
			{
				HintList hintList3 = new HintList();
				hintList3.setHintAbleBlock(block);
				hintList3.setHintAbleBlock(hexaObject3);
				hintList3.moveBlock = block;
				hintList3.targetBlock = hexaObject3;
				hintList3.swipeDirection = ObjectUtils.PositionType.Down;
				return hintList3;
			}
		}
		DataPos positionType4 = Singleton<ObjectUtils>.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.Left);
		if (positionType4 != null)
		{
			HexaObject hexaObject4 = Singleton<CreateManager>.Instance.SelectBlockData(positionType4.x, positionType4.y);
			tileObject2 = Singleton<CreateManager>.Instance.SelectTileData(positionType4.x, positionType4.y);
			if (hexaObject4 != null && hexaObject4.hexaObjectAttribute.isSwapAble && hexaObject4.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.Normal)
			{
				HintList hintList4 = new HintList();
				hintList4.setHintAbleBlock(block);
				hintList4.setHintAbleBlock(hexaObject4);
				hintList4.moveBlock = block;
				hintList4.targetBlock = hexaObject4;
				hintList4.swipeDirection = ObjectUtils.PositionType.Left;
				return hintList4;
			}
		}
		return null;
	}
}
