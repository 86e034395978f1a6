/*
 * Tracks the level's collection goals, from one to four slots, and drives their on-screen
 * counters. Init reads the goal list, raises the type flags, shows the single panel whose slot
 * count matches the list, fills its icons and numbers, hides its check marks and copies each
 * target into colCount. Gameplay reports each cleared piece through CollectCheck, which tests
 * every slot of the active panel in GetCollectCount. That method lowers colCount at once and lets
 * AnimateCollect fly an effect to the slot, which lowers the displayed number when it lands. Other
 * methods resync or step the displayed numbers, and isMissionSuccess and the progress helpers read
 * colCount to judge the level.
 */
using System.Collections.Generic;
using DG.Tweening;
using PathologicalGames;
using UniRx;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Holds the goal UI references and the per-slot counters. The public UI fields are used by Init
/// and every update method without null checks, so they must all be assigned before Init runs.
/// Timers are tied to gameObject through AddTo, so the component has to sit on a scene object.
/// </summary>
public class GoalManager : Singleton<GoalManager>
{
	/// <summary>
	/// Panels for goal lists of one, two, three or four entries. Init shows at most one of them,
	/// and every later method finds its slot set by testing Collect_1 to Collect_4 in that order
	/// with activeSelf.
	/// </summary>
	public GameObject Collect_1;

	public GameObject Collect_2;

	public GameObject Collect_3;

	public GameObject Collect_4;

	/// <summary>
	/// Hidden by Init and never shown again by any code in this class.
	/// </summary>
	public GameObject ScoreObj;

	/// <summary>
	/// Icon images named colN_k are slot k of the N-slot panel. Init sets each sprite from the
	/// matching goal entry's block, colour and obstacle types, and the flight code uses the icon's
	/// RectTransform as the landing target.
	/// </summary>
	public Image col1;

	public Image col2_1;

	public Image col2_2;

	public Image col3_1;

	public Image col3_2;

	public Image col3_3;

	public Image col4_1;

	public Image col4_2;

	public Image col4_3;

	public Image col4_4;

	/// <summary>
	/// Counter labels paired with the icons by the same N_k suffix. Each shows the remaining number
	/// for its slot and is set to an empty string once that slot reaches zero. The update methods
	/// test for the empty string before calling int.Parse, so an emptied label is left alone by the
	/// decrement paths.
	/// </summary>
	public Text colT1;

	public Text colT2_1;

	public Text colT2_2;

	public Text colT3_1;

	public Text colT3_2;

	public Text colT3_3;

	public Text colT4_1;

	public Text colT4_2;

	public Text colT4_3;

	public Text colT4_4;

	/// <summary>
	/// Check marks shown when a slot is done. Their activeSelf state is also read before
	/// GOAL_COMPLETE is played, so the sound plays once per slot even when a zero is processed
	/// again.
	/// </summary>
	public GameObject check1;

	public GameObject check2_1;

	public GameObject check2_2;

	public GameObject check3_1;

	public GameObject check3_2;

	public GameObject check3_3;

	public GameObject check4_1;

	public GameObject check4_2;

	public GameObject check4_3;

	public GameObject check4_4;

	public GameObject CollectParent;

	public Text ScoreGoalText;

	public Text UserScoreText;

	public Sprite[] collectImage;

	/// <summary>
	/// Remaining count per goal slot, indexed like collectList, and held at zero or above by the
	/// clamps in GetCollectCount. Init writes only the first collectList.Count entries, while
	/// isMissionSuccess and GetLeftObjectCount test or sum all four, so the other entries take part
	/// as well.
	/// </summary>
	public int[] colCount = new int[4];

	/// <summary>
	/// Goal list passed to Init, kept by reference. The SplashTile count written in Init therefore
	/// changes the shared entry object, and TryToGetCollectList hands out this same list.
	/// </summary>
	public List<CollectObject> collectList;

	public bool isGameClear;

	public bool isPaperCollect;

	public bool isJackCollect;

	/// <summary>
	/// Each has* flag means some goal entry has that obstacle type, and its is* twin means that
	/// type is the only goal. CheckCollectJack only ever sets these flags to true and never clears
	/// them.
	/// </summary>
	public bool hasJackCollect;

	public bool isLegoCollect;

	public bool hasLegoCollect;

	public bool isPocketCollect;

	public bool hasPocketCollect;

	public bool isTopSpinCollect;

	public bool hasTopSpinCollect;

	public bool isSlimeCollect;

	public bool hasSlimeCollect;

	public bool isBunnyCollect;

	public bool hasBunnyCollect;

	public bool hasBubbleCollect;

	public int bubbleCollectCount;

	/// <summary>
	/// Target for BringDown_1 copied from the goal list by CheckCollectJack. AnimateCollect lowers
	/// it by one per BringDown_1 piece and keeps it at zero or above.
	/// </summary>
	public int bringDownCount;

	private bool isColorTile;

	public AnimationCurve anim1;

	public AnimationCurve anim2;

	/// <summary>
	/// Slot index of the JackInTheBox goal, read by ChangeGoalTextForJack. Init assigns it only
	/// when a slot holds JackInTheBox, and -1 matches no slot in that method.
	/// </summary>
	private int jackIndex = -1;

	/// <summary>
	/// Slot index read by ChangeGoalTextForTopSpin; -1 matches no slot there.
	/// </summary>
	private int topSpinIndex = -1;

	/// <summary>
	/// Slot index read by ChangeGoalTextForPockeBall; -1 matches no slot there.
	/// </summary>
	private int pocketBallIndex = -1;

	public int whitePaperCount;

	public int colorPaperCount;

	/// <summary>
	/// Counts the isMissionSuccess calls that found every slot at zero but the score below
	/// star_point_1. Init resets it, and the app event in isMissionSuccess is sent only when the
	/// count first reaches 1.
	/// </summary>
	private int scoringUnsatifiedCount;

	/// <summary>
	/// Protected, so only this class and its subclasses can construct it with new.
	/// </summary>
	protected GoalManager()
	{
	}

	/// <summary>
	/// Scans the goal list once to raise the has* flags and copy the BringDown_1 target, then sets
	/// a flag's is* twin when the list has exactly one entry. Example: a list holding one WoodBlock
	/// entry sets hasLegoCollect and isLegoCollect, while a WoodBlock entry plus a colour entry
	/// sets only hasLegoCollect. A null list returns before any flag changes.
	/// </summary>
	private void CheckCollectJack(List<CollectObject> _collectList)
	{
		if (_collectList == null)
		{
			return;
		}

		for (int i = 0; i < _collectList.Count; i++)
		{
			if (_collectList[i].collectObjectType.obstacleType == HexaObjectDefine.ObstacleType.JackInTheBox)
			{
				hasJackCollect = true;
			}
			else if (_collectList[i].collectObjectType.obstacleType == HexaObjectDefine.ObstacleType.WoodBlock)
			{
				hasLegoCollect = true;
			}
			else if (_collectList[i].collectObjectType.obstacleType == HexaObjectDefine.ObstacleType.TeddyBear)
			{
				hasSlimeCollect = true;
			}
			else if (_collectList[i].collectObjectType.obstacleType == HexaObjectDefine.ObstacleType.BringDown_1)
			{
				// If several BringDown_1 entries exist, the last one's count is kept.
				bringDownCount = _collectList[i].collectCount;
			}
		}

		if (hasJackCollect && _collectList.Count == 1)
		{
			isJackCollect = true;
		}

		if (hasLegoCollect && _collectList.Count == 1)
		{
			isLegoCollect = true;
		}

		// hasTopSpinCollect, hasPocketCollect and hasBunnyCollect are not raised by the loop
		// above, so these three tests depend on whatever those fields already hold.
		if (hasTopSpinCollect && _collectList.Count == 1)
		{
			isTopSpinCollect = true;
		}

		if (hasPocketCollect && _collectList.Count == 1)
		{
			isPocketCollect = true;
		}

		if (hasSlimeCollect && _collectList.Count == 1)
		{
			isSlimeCollect = true;
		}

		if (hasBunnyCollect && _collectList.Count == 1)
		{
			isBunnyCollect = true;
		}
	}

	/// <summary>
	/// Prepares the goal panel for a new goal list. The flags are computed before the null check;
	/// CheckCollectJack returns at once on null. All panels and the score object are hidden first,
	/// so an empty list, a null list or one with more than four entries leaves every panel hidden,
	/// and CollectCheck then does nothing.
	/// </summary>
	public void Init(List<CollectObject> _collectList)
	{
		CheckCollectJack(_collectList);
		Collect_1.SetActive(false);
		Collect_2.SetActive(false);
		Collect_3.SetActive(false);
		Collect_4.SetActive(false);
		ScoreObj.SetActive(false);
		// These two resets run even when the list is null, because the null check comes after
		// them.
		isGameClear = true;
		collectList = _collectList;
		scoringUnsatifiedCount = 0;
		if (collectList == null)
		{
			return;
		}

		Debug.Log("splash mode " + GameGlobalData.GAME_MODE);
		// In splash mode the stored SplashTile target is replaced with the count GameManager
		// reports as remaining, so the panel starts from that live value instead of the one the
		// list arrived with.
		if (GameGlobalData.GAME_MODE == GameGlobalData.GAME_SPLASH)
		{
			Debug.Log("splash mode");
			// Find returns null when no SplashTile entry exists, and that case skips the write.
			// The second Find locates the same first match.
			if (collectList.Find(Item => Item.collectObjectType.obstacleType == HexaObjectDefine.ObstacleType.SplashTile) != null)
			{
				collectList.Find(Item => Item.collectObjectType.obstacleType == HexaObjectDefine.ObstacleType.SplashTile).collectCount =
					(short)Singleton<GameManager>.Instance.GetSplashRemainCount();
			}
		}

		// Only the block whose Count equals the list length runs. Each block sets the icons,
		// labels and colCount entries for slots 0 to Count-1 and hides their check marks.
		if (collectList.Count == 1)
		{
			Collect_1.SetActive(true);
			if (collectList.Count > 0)
			{
				col1.sprite = Singleton<ImageManager>.Instance.GetImageName(collectList[0].collectObjectType.blockType, collectList[0].collectObjectType.colorType,
					collectList[0].collectObjectType.obstacleType);
				// A JackInTheBox slot publishes its icon's RectTransform as
				// GameGlobalData.PierrotDestinationPosition and records its index for
				// ChangeGoalTextForJack.
				if (collectList[0].collectObjectType.obstacleType == HexaObjectDefine.ObstacleType.JackInTheBox)
				{
					GameGlobalData.PierrotDestinationPosition = col1.GetComponent<RectTransform>();
					jackIndex = 0;
				}

				colT1.text = collectList[0].collectCount.ToString();
				colCount[0] = collectList[0].collectCount;
				check1.SetActive(false);
			}
		}

		if (collectList.Count == 2)
		{
			Collect_2.SetActive(true);
			if (collectList.Count > 1)
			{
				col2_1.sprite = Singleton<ImageManager>.Instance.GetImageName(collectList[0].collectObjectType.blockType, collectList[0].collectObjectType.colorType,
					collectList[0].collectObjectType.obstacleType);
				col2_2.sprite = Singleton<ImageManager>.Instance.GetImageName(collectList[1].collectObjectType.blockType, collectList[1].collectObjectType.colorType,
					collectList[1].collectObjectType.obstacleType);
				// Slots are tested in order, so if two entries are JackInTheBox, the later slot's
				// icon and index are the ones kept.
				if (collectList[0].collectObjectType.obstacleType == HexaObjectDefine.ObstacleType.JackInTheBox)
				{
					GameGlobalData.PierrotDestinationPosition = col2_1.GetComponent<RectTransform>();
					jackIndex = 0;
				}

				if (collectList[1].collectObjectType.obstacleType == HexaObjectDefine.ObstacleType.JackInTheBox)
				{
					GameGlobalData.PierrotDestinationPosition = col2_2.GetComponent<RectTransform>();
					jackIndex = 1;
				}

				colT2_1.text = collectList[0].collectCount.ToString();
				colT2_2.text = collectList[1].collectCount.ToString();
				colCount[0] = collectList[0].collectCount;
				colCount[1] = collectList[1].collectCount;
				check2_1.SetActive(false);
				check2_2.SetActive(false);
			}
		}

		if (collectList.Count == 3)
		{
			Collect_3.SetActive(true);
			if (collectList.Count > 2)
			{
				col3_1.sprite = Singleton<ImageManager>.Instance.GetImageName(collectList[0].collectObjectType.blockType, collectList[0].collectObjectType.colorType,
					collectList[0].collectObjectType.obstacleType);
				col3_2.sprite = Singleton<ImageManager>.Instance.GetImageName(collectList[1].collectObjectType.blockType, collectList[1].collectObjectType.colorType,
					collectList[1].collectObjectType.obstacleType);
				col3_3.sprite = Singleton<ImageManager>.Instance.GetImageName(collectList[2].collectObjectType.blockType, collectList[2].collectObjectType.colorType,
					collectList[2].collectObjectType.obstacleType);
				if (collectList[0].collectObjectType.obstacleType == HexaObjectDefine.ObstacleType.JackInTheBox)
				{
					GameGlobalData.PierrotDestinationPosition = col3_1.GetComponent<RectTransform>();
					jackIndex = 0;
				}

				if (collectList[1].collectObjectType.obstacleType == HexaObjectDefine.ObstacleType.JackInTheBox)
				{
					GameGlobalData.PierrotDestinationPosition = col3_2.GetComponent<RectTransform>();
					jackIndex = 1;
				}

				if (collectList[2].collectObjectType.obstacleType == HexaObjectDefine.ObstacleType.JackInTheBox)
				{
					GameGlobalData.PierrotDestinationPosition = col3_3.GetComponent<RectTransform>();
					jackIndex = 2;
				}

				colT3_1.text = collectList[0].collectCount.ToString();
				colT3_2.text = collectList[1].collectCount.ToString();
				colT3_3.text = collectList[2].collectCount.ToString();
				colCount[0] = collectList[0].collectCount;
				colCount[1] = collectList[1].collectCount;
				colCount[2] = collectList[2].collectCount;
				check3_1.SetActive(false);
				check3_2.SetActive(false);
				check3_3.SetActive(false);
			}
		}

		if (collectList.Count == 4)
		{
			Collect_4.SetActive(true);
			if (collectList.Count > 3)
			{
				col4_1.sprite = Singleton<ImageManager>.Instance.GetImageName(collectList[0].collectObjectType.blockType, collectList[0].collectObjectType.colorType,
					collectList[0].collectObjectType.obstacleType);
				col4_2.sprite = Singleton<ImageManager>.Instance.GetImageName(collectList[1].collectObjectType.blockType, collectList[1].collectObjectType.colorType,
					collectList[1].collectObjectType.obstacleType);
				col4_3.sprite = Singleton<ImageManager>.Instance.GetImageName(collectList[2].collectObjectType.blockType, collectList[2].collectObjectType.colorType,
					collectList[2].collectObjectType.obstacleType);
				col4_4.sprite = Singleton<ImageManager>.Instance.GetImageName(collectList[3].collectObjectType.blockType, collectList[3].collectObjectType.colorType,
					collectList[3].collectObjectType.obstacleType);
				if (collectList[0].collectObjectType.obstacleType == HexaObjectDefine.ObstacleType.JackInTheBox)
				{
					GameGlobalData.PierrotDestinationPosition = col4_1.GetComponent<RectTransform>();
					jackIndex = 0;
				}

				if (collectList[1].collectObjectType.obstacleType == HexaObjectDefine.ObstacleType.JackInTheBox)
				{
					GameGlobalData.PierrotDestinationPosition = col4_2.GetComponent<RectTransform>();
					jackIndex = 1;
				}

				if (collectList[2].collectObjectType.obstacleType == HexaObjectDefine.ObstacleType.JackInTheBox)
				{
					GameGlobalData.PierrotDestinationPosition = col4_3.GetComponent<RectTransform>();
					jackIndex = 2;
				}

				if (collectList[3].collectObjectType.obstacleType == HexaObjectDefine.ObstacleType.JackInTheBox)
				{
					GameGlobalData.PierrotDestinationPosition = col4_4.GetComponent<RectTransform>();
					jackIndex = 3;
				}

				colT4_1.text = collectList[0].collectCount.ToString();
				colT4_2.text = collectList[1].collectCount.ToString();
				colT4_3.text = collectList[2].collectCount.ToString();
				colT4_4.text = collectList[3].collectCount.ToString();
				colCount[0] = collectList[0].collectCount;
				colCount[1] = collectList[1].collectCount;
				colCount[2] = collectList[2].collectCount;
				colCount[3] = collectList[3].collectCount;
				check4_1.SetActive(false);
				check4_2.SetActive(false);
				check4_3.SetActive(false);
				check4_4.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Reports one SplashTile piece with no block and no tile. GetCollectCount lowers the
	/// SplashTile slot, and AnimateCollect's SplashTile path changes only the label, since it has
	/// no block to fly from.
	/// </summary>
	public void SplashTileCountCheck()
	{
		CollectCheck(HexaObjectDefine.BlockType.None, HexaObjectDefine.ColorType.None, HexaObjectDefine.ObstacleType.SplashTile, null, null, 0);
	}

	/// <summary>
	/// Shows the running score and pulses the label to 1.1x and back, 0.2 s each way.
	/// </summary>
	public void SetScoreModeText(int score)
	{
		UserScoreText.text = score.ToString();
		UserScoreText.GetComponent<RectTransform>().DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.2f).OnComplete(() => UserScoreText.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f));
		// Once the score reaches star_point_1 the label turns light blue. No code here resets the
		// colour, so the tint stays for any later value.
		if (score >= GameGlobalData.star_point_1)
		{
			UserScoreText.color = new Color(0.619f, 0.874f, 1f);
		}
	}

	/// <summary>
	/// Counts board cells holding any of the four sand tile levels by scanning a fixed 9 by 9 grid.
	/// Empty cells return null and are skipped, so the result ranges from 0 to 81.
	/// </summary>
	public int GetSandTileCount()
	{
		int value = 0;
		for (int i = 0; i < 9; i++)
		{
			for (int j = 0; j < 9; j++)
			{
				// The inner loop index is passed as SelectTileData's first argument and the outer
				// index as its second.
				TileObject tileData = Singleton<CreateManager>.Instance.SelectTileData(j, i);
				if (tileData != null && (tileData.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv1 ||
				                         tileData.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv2 ||
				                         tileData.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv3 ||
				                         tileData.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv4))
				{
					value++;
				}
			}
		}

		return value;
	}

	/// <summary>
	/// Uses the same 9 by 9 scan and the same four sand tile types as GetSandTileCount, so both
	/// methods return the same number for a given board.
	/// </summary>
	public int GetWhitePaperTile()
	{
		int value = 0;
		for (int i = 0; i < 9; i++)
		{
			for (int j = 0; j < 9; j++)
			{
				TileObject tileData = Singleton<CreateManager>.Instance.SelectTileData(j, i);
				if (tileData != null && (tileData.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv1 ||
				                         tileData.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv2 ||
				                         tileData.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv3 ||
				                         tileData.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv4))
				{
					value++;
				}
			}
		}

		return value;
	}

	/// <summary>
	/// Returns 0 without reading the board.
	/// </summary>
	public int GetColorPaperTile()
	{
		int value = 0;

		return value;
	}

	/// <summary>
	/// Straight-line distance between (_x1, _y1) and (_x, _y); for (0, 0) and (3, 4) it returns 5.
	/// The flight code divides this by 8 and adds 0.3 to get a tween duration in seconds.
	/// </summary>
	private double CalculateDistanceDestination(float _x1, float _y1, float _x, float _y)
	{
		double num = System.Math.Sqrt(System.Math.Pow(_x1 - _x, 2.0) + System.Math.Pow(_y1 - _y, 2.0));
		return num;
	}

	/// <summary>
	/// Plays a short paper plane effect on a tile, in tile mode only, and changes no goal count.
	/// The tile argument is read for its grid position, so it must be non-null.
	/// </summary>
	public void CheckSandTile_Collect(TileObject tile, int color)
	{
		if (GameGlobalData.GAME_MODE != GameGlobalData.GAME_TILE)
		{
			return;
		}

		// A negative colCount[0] is reset to 0, and the call ends without showing the effect.
		if (colCount[0] < 0)
		{
			colCount[0] = 0;
			return;
		}

		Transform fxTr = PoolManager.Pools["PoolManager_CollectEffect"].Spawn("FX_PaperPlane");

		// Colour 0 uses GoalUIImage[2], and colours 1 to 7 use entries 7 to 13, which is the
		// colour plus 6. Any other value keeps whatever sprite the pooled effect already had.
		if (color == 0)
		{
			fxTr.Find("PaperPlane").GetComponent<SpriteRenderer>().sprite = Singleton<ImageManager>.Instance.GoalUIImage[2];
		}
		else if (color == 1)
		{
			fxTr.Find("PaperPlane").GetComponent<SpriteRenderer>().sprite = Singleton<ImageManager>.Instance.GoalUIImage[7];
		}
		else if (color == 2)
		{
			fxTr.Find("PaperPlane").GetComponent<SpriteRenderer>().sprite = Singleton<ImageManager>.Instance.GoalUIImage[8];
		}
		else if (color == 3)
		{
			fxTr.Find("PaperPlane").GetComponent<SpriteRenderer>().sprite = Singleton<ImageManager>.Instance.GoalUIImage[9];
		}
		else if (color == 4)
		{
			fxTr.Find("PaperPlane").GetComponent<SpriteRenderer>().sprite = Singleton<ImageManager>.Instance.GoalUIImage[10];
		}
		else if (color == 5)
		{
			fxTr.Find("PaperPlane").GetComponent<SpriteRenderer>().sprite = Singleton<ImageManager>.Instance.GoalUIImage[11];
		}
		else if (color == 6)
		{
			fxTr.Find("PaperPlane").GetComponent<SpriteRenderer>().sprite = Singleton<ImageManager>.Instance.GoalUIImage[12];
		}
		else if (color == 7)
		{
			fxTr.Find("PaperPlane").GetComponent<SpriteRenderer>().sprite = Singleton<ImageManager>.Instance.GoalUIImage[13];
		}

		fxTr.localPosition = Singleton<ObjectUtils>.Instance.GetPosFX(tile.tileObjectAttribute.x, tile.tileObjectAttribute.y, 0);
		// The plane is returned to the pool after 0.367 s unless something else despawned it
		// first. AddTo(gameObject) disposes the timer if this object is destroyed before it fires.
		Observable.Timer(System.TimeSpan.FromSeconds(0.367f)).Subscribe(_ => {
			if (PoolManager.Pools["PoolManager_CollectEffect"].IsSpawned(fxTr))
			{
				PoolManager.Pools["PoolManager_CollectEffect"].Despawn(fxTr);
			}
		}).AddTo(gameObject);
	}

	/// <summary>
	/// Plays the feedback for one matched piece and lowers the slot's displayed number when it
	/// finishes. It works in stages: pick and dress an effect for the obstacle type, scale and
	/// place it, fly it to the icon str (after a wait for some types), then update cText and
	/// checkObj. colCount is changed separately by GetCollectCount, so the label catches up only
	/// when the flight lands. block is read by most types; tile and type are read only by
	/// MiddleLayerObstacle.
	/// </summary>
	private void AnimateCollect(HexaObject block, RectTransform str, Text cText, GameObject checkObj, HexaObjectDefine.ObstacleType obstacleType, int idx, TileObject tile = null, int type = 0)
	{
		Transform spawn = null;
		Transform spawn2 = null;
		// WoodBlock copies the sprite from the block's IdleObj renderer, whereas the generic path
		// below uses objImg.
		if (obstacleType == HexaObjectDefine.ObstacleType.WoodBlock)
		{
			spawn = PoolManager.Pools["PoolManager_CollectEffect"].Spawn("FX_BlockCollect");
			spawn.Find("Block").GetComponent<SpriteRenderer>().sprite = block.IdleObj.GetComponent<SpriteRenderer>().sprite;
		}
		else if (obstacleType == HexaObjectDefine.ObstacleType.Bunny)
		{
			// Bunny always shows ImageManager's BunnyImage instead of a sprite read from the
			// block.
			spawn = PoolManager.Pools["PoolManager_CollectEffect"].Spawn("FX_BlockCollect");
			spawn.Find("Block").GetComponent<SpriteRenderer>().sprite = Singleton<ImageManager>.Instance.BunnyImage;
		}
		else if (obstacleType == HexaObjectDefine.ObstacleType.MiddleLayerObstacle)
		{
			// MiddleLayerObstacle spawns a TileObject effect, plays the animator trigger for the
			// piece's size, and sets an offset passed with the tile's grid position to
			// GetPosFXTuto. Example: type 3 triggers Sand3x3A and uses offsets (1, -1). A type
			// outside 1 to 9 triggers nothing and keeps offset (0, 0).
			spawn = PoolManager.Pools["PoolManager_CollectEffect"].Spawn("TileObject");

			//n by n
			float x = 0;
			float y = 0;

			if (type == 1)
			{
				spawn.GetChild(0).GetComponent<Animator>().SetTrigger("Sand1x1A");

				x = 0;
				y = 0;
			}
			else if (type == 2)
			{
				spawn.GetChild(0).GetComponent<Animator>().SetTrigger("Sand2x2A");

				x = 0.5f;
				y = -0.5f;
			}
			else if (type == 3)
			{
				spawn.GetChild(0).GetComponent<Animator>().SetTrigger("Sand3x3A");

				x = 1f;
				y = -1f;
			}
			else if (type == 4)
			{
				spawn.GetChild(0).GetComponent<Animator>().SetTrigger("Sand1x2V_A");

				x = 0;
				y = -0.5f;
			}
			else if (type == 5)
			{
				spawn.GetChild(0).GetComponent<Animator>().SetTrigger("Sand1x2H_A");

				x = 0.5f;
				y = -0.5f;
			}
			else if (type == 6)
			{
				spawn.GetChild(0).GetComponent<Animator>().SetTrigger("Sand2x4V_A");

				x = 0.5f;
				y = -1.5f;
			}
			else if (type == 7)
			{
				spawn.GetChild(0).GetComponent<Animator>().SetTrigger("Sand2x4H_A");

				x = 1.5f;
				y = -1f;
			}
			else if (type == 8)
			{
				spawn.GetChild(0).GetComponent<Animator>().SetTrigger("Sand3x6V_A");

				x = 1f;
				y = -2f;
			}
			else if (type == 9)
			{
				spawn.GetChild(0).GetComponent<Animator>().SetTrigger("Sand3x6H_A");

				x = 2.5f;
				y = -1f;
			}

			// tile must be non-null on this path, because its grid position places the effect.
			spawn.localPosition = Singleton<ObjectUtils>.Instance.GetPosFXTuto(tile.tileObjectAttribute.x, tile.tileObjectAttribute.y, x, y);


		}
		else if (obstacleType == HexaObjectDefine.ObstacleType.BringDown_1)
		{
			// Each BringDown_1 piece lowers bringDownCount, held at zero or above. Its effect
			// comes from the game block pool rather than the collect effect pool, and the flight's
			// completion returns it to that same pool.
			bringDownCount--;
			if (bringDownCount < 0)
			{
				bringDownCount = 0;
			}

			spawn = PoolManager.Pools["PoolManager_GameBlock"].Spawn("FX_Bringdown");
		}
		else if (obstacleType != HexaObjectDefine.ObstacleType.SplashTile)
		{
			// Every remaining type except SplashTile, TeddyBear included, uses the generic collect
			// effect with the block's objImg sprite. SplashTile spawns nothing, so spawn stays
			// null, and every later step that scales, places or moves an effect skips that type.
			spawn = PoolManager.Pools["PoolManager_CollectEffect"].Spawn("FX_BlockCollect");
			spawn.Find("Block").GetComponent<SpriteRenderer>().sprite = block.objImg.sprite;
		}

		// TeddyBear and Bunny effects are enlarged to 1.5x with their animator turned off so the
		// flight alone drives them.
		if (obstacleType == HexaObjectDefine.ObstacleType.TeddyBear)
		{
			spawn.localScale = new Vector3(1.5f, 1.5f, 1.5f);
			spawn.GetComponent<Animator>().enabled = false;
			spawn.localPosition = Singleton<ObjectUtils>.Instance.GetPosFXForGoal(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, 0);
		}
		else if (obstacleType == HexaObjectDefine.ObstacleType.Bunny)
		{
			spawn.localScale = new Vector3(1.5f, 1.5f, 1.5f);
			spawn.GetComponent<Animator>().enabled = false;
			// The Bunny effect stays hidden until its delayed flight starts, so it does not sit on
			// the board during the wait.
			spawn.gameObject.SetActive(false);
			spawn.localPosition = Singleton<ObjectUtils>.Instance.GetPosFXForGoal(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, 0);
		}
		else if (obstacleType != HexaObjectDefine.ObstacleType.SplashTile && obstacleType != HexaObjectDefine.ObstacleType.MiddleLayerObstacle)
		{
			// For the remaining types except SplashTile and MiddleLayerObstacle, the effect gets
			// normal scale and is placed on the block's grid cell; BringDown_1 also plays its
			// sound and animator trigger.
			if (obstacleType == HexaObjectDefine.ObstacleType.BringDown_1)
			{
				AudioManager.PlayEffect(SoundCommon.BRINGDOWN_DUCK);
				spawn.localScale = new Vector3(1f, 1f, 1f);
				spawn.GetComponent<Animator>().SetTrigger("Bringdown1");
				spawn.localPosition = Singleton<ObjectUtils>.Instance.GetPosFXForGoal(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, 0);
			}
			else
			{
				spawn.localScale = new Vector3(1f, 1f, 1f);
				spawn.localPosition = Singleton<ObjectUtils>.Instance.GetPosFXForGoal(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, 0);
			}
		}

		// TeddyBear plays the collect sound, waits 0.7 s, places the effect on the block again and
		// then flies it.
		if (obstacleType == HexaObjectDefine.ObstacleType.TeddyBear)
		{
			AudioManager.PlayEffect(SoundCommon.BLOCK_COLLECT);
			Observable.Timer(System.TimeSpan.FromSeconds(0.7f)).Subscribe(_ => {
				// Flight time grows with distance. Example: a block 4 units from the icon flies
				// for 4 / 8 + 0.3 = 0.8 s, and one 16 units away takes 2.3 s.
				var num = (float)CalculateDistanceDestination(block.transform.position.x, block.transform.position.y, str.position.x, str.position.y) / 8f + 0.3f;
				spawn.localPosition = Singleton<ObjectUtils>.Instance.GetPosFXForGoal(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, 0);
				// The X and Y tweens run together for the same time but with different easing,
				// InSine on X and the anim1 curve on Y, which gives a curved path. On Y, the later
				// SetEase(anim1) replaces the Linear set just before it.
				spawn.DOMoveX(str.position.x, num).SetEase(Ease.InSine);
				spawn.DOMoveY(str.position.y, num).SetEase(Ease.Linear).SetEase(anim1).OnComplete(delegate {
					if (PoolManager.Pools["PoolManager_CollectEffect"].IsSpawned(spawn))
					{
						PoolManager.Pools["PoolManager_CollectEffect"].Despawn(spawn);
					}

					// On landing, a burst effect is spawned at the icon, the top UI shakes and the
					// label is pulsed.
					spawn2 = PoolManager.Pools["PoolManager_CollectEffect"].Spawn("FX_JackInTheBoxCollet");
					spawn2.position = new Vector3(str.position.x, str.position.y, str.position.z);
					AudioManager.PlayEffect(SoundCommon.COLLECT_UI);
					GamePlay.Instance.ShakeTopUI();
					cText.GetComponent<RectTransform>().DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).OnComplete(() => cText.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f));
					// The label drops by one. At 0 the check mark is shown and the label is
					// emptied, so later decrements skip it through the empty-string test.
					// GOAL_COMPLETE plays only if the check was not already visible.
					if (cText.text != string.Empty)
					{
						cText.text = (int.Parse(cText.text) - 1).ToString();
						if (int.Parse(cText.text) == 0)
						{
							if (!checkObj.activeSelf)
							{
								AudioManager.PlayEffect(SoundCommon.GOAL_COMPLETE);
							}

							checkObj.SetActive(true);
							cText.text = string.Empty;
						}
					}
				});
			}).AddTo(gameObject);
		}
		else if (obstacleType == HexaObjectDefine.ObstacleType.SplashTile)
		{
			// SplashTile has no flight: the label is pulsed and lowered at once, with the same
			// zero and check rules as the landing code.
			cText.GetComponent<RectTransform>().DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).OnComplete(() => cText.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f));
			if (cText.text != string.Empty)
			{
				cText.text = (int.Parse(cText.text) - 1).ToString();
				if (int.Parse(cText.text) == 0)
				{
					if (!checkObj.activeSelf)
					{
						AudioManager.PlayEffect(SoundCommon.GOAL_COMPLETE);
					}

					checkObj.SetActive(true);
					cText.text = string.Empty;
				}
			}
		}
		else if (obstacleType == HexaObjectDefine.ObstacleType.BringDown_1)
		{
			// BringDown_1 follows the TeddyBear timing and also shrinks the effect to 0.7x over
			// the flight. It despawns the effect from PoolManager_GameBlock, where it was spawned.
			Observable.Timer(System.TimeSpan.FromSeconds(0.7f)).Subscribe(_ => {
				var num = (float)CalculateDistanceDestination(block.transform.position.x, block.transform.position.y, str.position.x, str.position.y) / 8f + 0.3f;
				spawn.localPosition = Singleton<ObjectUtils>.Instance.GetPosFXForGoal(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, 0);
				spawn.DOScale(new Vector3(0.7f, 0.7f, 0.7f), num);
				spawn.DOMoveX(str.position.x, num).SetEase(Ease.InSine);
				spawn.DOMoveY(str.position.y, num).SetEase(Ease.Linear).SetEase(anim1).OnComplete(delegate {
					if (PoolManager.Pools["PoolManager_GameBlock"].IsSpawned(spawn))
					{
						PoolManager.Pools["PoolManager_GameBlock"].Despawn(spawn);
					}

					spawn2 = PoolManager.Pools["PoolManager_CollectEffect"].Spawn("FX_JackInTheBoxCollet");
					spawn2.position = new Vector3(str.position.x, str.position.y, str.position.z);
					AudioManager.PlayEffect(SoundCommon.COLLECT_UI);
					GamePlay.Instance.ShakeTopUI();
					cText.GetComponent<RectTransform>().DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).OnComplete(() => cText.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f));
					if (cText.text != string.Empty)
					{
						cText.text = (int.Parse(cText.text) - 1).ToString();
						if (int.Parse(cText.text) == 0)
						{
							if (!checkObj.activeSelf)
							{
								AudioManager.PlayEffect(SoundCommon.GOAL_COMPLETE);
							}

							checkObj.SetActive(true);
							cText.text = string.Empty;
						}
					}
				});
			});
		}
		else if (obstacleType == HexaObjectDefine.ObstacleType.MiddleLayerObstacle)
		{
			// MiddleLayerObstacle waits 0.5 s and keeps the position set through GetPosFXTuto.
			Observable.Timer(System.TimeSpan.FromSeconds(0.5f)).Subscribe(_ => {
				// The flight time is measured from the tile rather than from a block, because
				// block is not read on this path.
				var num = (float)CalculateDistanceDestination(tile.transform.position.x, tile.transform.position.y, str.position.x, str.position.y) / 8f + 0.3f;
				spawn.DOMoveX(str.position.x, num).SetEase(Ease.InSine);
				spawn.DOMoveY(str.position.y, num).SetEase(Ease.Linear).SetEase(anim1).OnComplete(delegate {
					if (PoolManager.Pools["PoolManager_CollectEffect"].IsSpawned(spawn))
					{
						PoolManager.Pools["PoolManager_CollectEffect"].Despawn(spawn);
					}

					spawn2 = PoolManager.Pools["PoolManager_CollectEffect"].Spawn("FX_JackInTheBoxCollet");
					spawn2.position = new Vector3(str.position.x, str.position.y, str.position.z);
					AudioManager.PlayEffect(SoundCommon.COLLECT_UI);
					GamePlay.Instance.ShakeTopUI();
					cText.GetComponent<RectTransform>().DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).OnComplete(() => cText.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f));
					if (cText.text != string.Empty)
					{
						cText.text = (int.Parse(cText.text) - 1).ToString();
						if (int.Parse(cText.text) == 0)
						{
							if (!checkObj.activeSelf)
							{
								AudioManager.PlayEffect(SoundCommon.GOAL_COMPLETE);
							}

							checkObj.SetActive(true);
							cText.text = string.Empty;
						}
					}
				});
			});
		}
		else if (obstacleType == HexaObjectDefine.ObstacleType.Bunny)
		{
			// The collect sound plays at once. The hidden effect is shown only when the 0.7 s wait
			// ends, then it is placed on the block and flies like TeddyBear.
			AudioManager.PlayEffect(SoundCommon.BLOCK_COLLECT);
			Observable.Timer(System.TimeSpan.FromSeconds(0.7f)).Subscribe(_ => {
				spawn.gameObject.SetActive(true);
				var num = (float)CalculateDistanceDestination(block.transform.position.x, block.transform.position.y, str.position.x, str.position.y) / 8f + 0.3f;
				spawn.localPosition = Singleton<ObjectUtils>.Instance.GetPosFXForGoal(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, 0);
				spawn.DOMoveX(str.position.x, num).SetEase(Ease.InSine);
				spawn.DOMoveY(str.position.y, num).SetEase(Ease.Linear).SetEase(anim1).OnComplete(delegate {
					if (PoolManager.Pools["PoolManager_CollectEffect"].IsSpawned(spawn))
					{
						PoolManager.Pools["PoolManager_CollectEffect"].Despawn(spawn);
					}

					spawn2 = PoolManager.Pools["PoolManager_CollectEffect"].Spawn("FX_JackInTheBoxCollet");
					spawn2.position = new Vector3(str.position.x, str.position.y, str.position.z);
					AudioManager.PlayEffect(SoundCommon.COLLECT_UI);
					GamePlay.Instance.ShakeTopUI();
					cText.GetComponent<RectTransform>().DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).OnComplete(() => cText.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f));
					if (cText.text != string.Empty)
					{
						cText.text = (int.Parse(cText.text) - 1).ToString();
						if (int.Parse(cText.text) == 0)
						{
							if (!checkObj.activeSelf)
							{
								AudioManager.PlayEffect(SoundCommon.GOAL_COMPLETE);
							}

							checkObj.SetActive(true);
							cText.text = string.Empty;
						}
					}
				});
			}).AddTo(gameObject);
		}
		else
		{
			// Every other type flies at once from where it was placed, with no wait.
			AudioManager.PlayEffect(SoundCommon.BLOCK_COLLECT);
			var num = (float)CalculateDistanceDestination(block.transform.position.x, block.transform.position.y, str.position.x, str.position.y) / 8f + 0.3f;
			spawn.DOMoveX(str.position.x, num).SetEase(Ease.InSine);
			spawn.DOMoveY(str.position.y, num).SetEase(Ease.Linear).SetEase(anim1).OnComplete(delegate {
				if (PoolManager.Pools["PoolManager_CollectEffect"].IsSpawned(spawn))
				{
					PoolManager.Pools["PoolManager_CollectEffect"].Despawn(spawn);
				}

				spawn2 = PoolManager.Pools["PoolManager_CollectEffect"].Spawn("FX_JackInTheBoxCollet");
				spawn2.position = new Vector3(str.position.x, str.position.y, str.position.z);
				AudioManager.PlayEffect(SoundCommon.COLLECT_UI);
				GamePlay.Instance.ShakeTopUI();
				cText.GetComponent<RectTransform>().DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).OnComplete(() => cText.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f));
				if (cText.text != string.Empty)
				{
					cText.text = (int.Parse(cText.text) - 1).ToString();
					if (int.Parse(cText.text) == 0)
					{
						if (!checkObj.activeSelf)
						{
							AudioManager.PlayEffect(SoundCommon.GOAL_COMPLETE);
						}

						checkObj.SetActive(true);
						cText.text = string.Empty;
					}
				}
			});
		}

		// Two seconds after the call, the burst held in spawn2 is returned to the effect pool if
		// it is still spawned. The closure reads spawn2 when the timer fires, not when it is set
		// up.
		Observable.Timer(System.TimeSpan.FromSeconds(2f)).Subscribe(_ => {
			if (PoolManager.Pools["PoolManager_CollectEffect"].IsSpawned(spawn2))
			{
				PoolManager.Pools["PoolManager_CollectEffect"].Despawn(spawn2);
			}
		}).AddTo(gameObject);
	}

	/// <summary>
	/// Decides whether a reported piece counts for goal slot idx and, if it does, animates it and
	/// lowers colCount[idx] by one, clamped at zero. The goal entry's own fields choose the rule,
	/// tested in order. A Normal block goal matches by colour alone. Otherwise a goal with a
	/// non-zero obstacle type matches that obstacle. Otherwise a goal with colour None matches by
	/// block type. Otherwise a UFO goal matches UFO blocks. The slot widgets come from
	/// collectList.Count and idx.
	/// </summary>
	private void GetCollectCount(int idx, HexaObjectDefine.BlockType blockType, HexaObjectDefine.ColorType colColor, HexaObjectDefine.ObstacleType obstacleType, HexaObject block, TileObject tile = null, int type = 0)
	{
		if (collectList[idx].collectObjectType.blockType == HexaObjectDefine.BlockType.Normal)
		{
			if (collectList[idx].collectObjectType.colorType == colColor)
			{
				// Example: slot 1 of two is a Normal block goal with colCount[1] = 3. A piece of
				// that colour animates toward col2_2 and leaves colCount[1] at 2. Once the slot is
				// at 0, a further match runs no animation and the count stays 0.
				if (colCount[idx] > 0)
				{
					if (collectList.Count == 1)
					{
						if (idx == 0)
						{
							AnimateCollect(block, col1.rectTransform, colT1, check1, obstacleType, idx);
						}
					}
					else if (collectList.Count == 2)
					{
						if (idx == 0)
						{
							AnimateCollect(block, col2_1.rectTransform, colT2_1, check2_1, obstacleType, idx);
						}
						else if (idx == 1)
						{
							AnimateCollect(block, col2_2.rectTransform, colT2_2, check2_2, obstacleType, idx);
						}
					}
					else if (collectList.Count == 3)
					{
						if (idx == 0)
						{
							AnimateCollect(block, col3_1.rectTransform, colT3_1, check3_1, obstacleType, idx);
						}
						else if (idx == 1)
						{
							AnimateCollect(block, col3_2.rectTransform, colT3_2, check3_2, obstacleType, idx);
						}
						else if (idx == 2)
						{
							AnimateCollect(block, col3_3.rectTransform, colT3_3, check3_3, obstacleType, idx);
						}
					}
					else if (collectList.Count == 4)
					{
						if (idx == 0)
						{
							AnimateCollect(block, col4_1.rectTransform, colT4_1, check4_1, obstacleType, idx);
						}
						else if (idx == 1)
						{
							AnimateCollect(block, col4_2.rectTransform, colT4_2, check4_2, obstacleType, idx);
						}
						else if (idx == 2)
						{
							AnimateCollect(block, col4_3.rectTransform, colT4_3, check4_3, obstacleType, idx);
						}
						else if (idx == 3)
						{
							AnimateCollect(block, col4_4.rectTransform, colT4_4, check4_4, obstacleType, idx);
						}
					}
				}

				// The decrement runs for every match, animated or not, and the clamp absorbs extra
				// matches at zero.
				colCount[idx]--;
				if (colCount[idx] < 0)
				{
					colCount[idx] = 0;
				}
			}
		}
		else if (collectList[idx].collectObjectType.obstacleType != 0)
		{
			// The reported obstacle must equal the goal's. For a Normal block goal the obstacle is
			// never compared, only the colour.
			if (collectList[idx].collectObjectType.obstacleType == obstacleType)
			{
				// Only these obstacle types get a flight from this method. Other matching
				// obstacles, such as JackInTheBox, only lower colCount here, and their labels
				// change only through ChangeGoalTextForJack, the TopSpin and PockeBall variants,
				// or ChangeGoalText.
				if (obstacleType == HexaObjectDefine.ObstacleType.TeddyBear || obstacleType == HexaObjectDefine.ObstacleType.WoodBlock || obstacleType == HexaObjectDefine.ObstacleType.Shield || obstacleType == HexaObjectDefine.ObstacleType.Bunny || obstacleType == HexaObjectDefine.ObstacleType.BringDown_1 || obstacleType == HexaObjectDefine.ObstacleType.SplashTile || obstacleType == HexaObjectDefine.ObstacleType.MiddleLayerObstacle)
				{
					if (colCount[idx] >= 0)
					{
						if (collectList.Count == 1)
						{
							if (idx == 0)
							{
								// Only this branch forwards tile and type, which the
								// MiddleLayerObstacle path needs; the other branches leave them at
								// their defaults.
								AnimateCollect(block, col1.rectTransform, colT1, check1, obstacleType, idx, tile, type);
							}
						}
						else if (collectList.Count == 2)
						{
							if (idx == 0)
							{
								AnimateCollect(block, col2_1.rectTransform, colT2_1, check2_1, obstacleType, idx, tile, type);
							}
							else if (idx == 1)
							{
								AnimateCollect(block, col2_2.rectTransform, colT2_2, check2_2, obstacleType, idx, tile, type);
							}
						}
						else if (collectList.Count == 3)
						{
							if (idx == 0)
							{
								AnimateCollect(block, col3_1.rectTransform, colT3_1, check3_1, obstacleType, idx, tile, type);
							}
							else if (idx == 1)
							{
								AnimateCollect(block, col3_2.rectTransform, colT3_2, check3_2, obstacleType, idx, tile, type);
							}
							else if (idx == 2)
							{
								AnimateCollect(block, col3_3.rectTransform, colT3_3, check3_3, obstacleType, idx, tile, type);
							}
						}
						else if (collectList.Count == 4)
						{
							if (idx == 0)
							{
								AnimateCollect(block, col4_1.rectTransform, colT4_1, check4_1, obstacleType, idx, tile, type);
							}
							else if (idx == 1)
							{
								AnimateCollect(block, col4_2.rectTransform, colT4_2, check4_2, obstacleType, idx, tile, type);
							}
							else if (idx == 2)
							{
								AnimateCollect(block, col4_3.rectTransform, colT4_3, check4_3, obstacleType, idx, tile, type);
							}
							else if (idx == 3)
							{
								AnimateCollect(block, col4_4.rectTransform, colT4_4, check4_4, obstacleType, idx, tile, type);
							}
						}
					}
				}

				colCount[idx]--;
				if (colCount[idx] < 0)
				{
					colCount[idx] = 0;
				}
			}
		}
		//color가 none
		else if (collectList[idx].collectObjectType.colorType == HexaObjectDefine.ColorType.None)
		{
			// Any block of the goal's block type matches, whatever its colour.
			if (collectList[idx].collectObjectType.blockType == blockType)
			{
				if (colCount[idx] > 0)
				{
					if (collectList.Count == 1)
					{
						if (idx == 0)
						{
							AnimateCollect(block, col1.rectTransform, colT1, check1, obstacleType, idx);
						}
					}
					else if (collectList.Count == 2)
					{
						if (idx == 0)
						{
							AnimateCollect(block, col2_1.rectTransform, colT2_1, check2_1, obstacleType, idx);
						}
						else if (idx == 1)
						{
							AnimateCollect(block, col2_2.rectTransform, colT2_2, check2_2, obstacleType, idx);
						}
					}
					else if (collectList.Count == 3)
					{
						if (idx == 0)
						{
							AnimateCollect(block, col3_1.rectTransform, colT3_1, check3_1, obstacleType, idx);
						}
						else if (idx == 1)
						{
							AnimateCollect(block, col3_2.rectTransform, colT3_2, check3_2, obstacleType, idx);
						}
						else if (idx == 2)
						{
							AnimateCollect(block, col3_3.rectTransform, colT3_3, check3_3, obstacleType, idx);
						}
					}
					else if (collectList.Count == 4)
					{
						if (idx == 0)
						{
							AnimateCollect(block, col4_1.rectTransform, colT4_1, check4_1, obstacleType, idx);
						}
						else if (idx == 1)
						{
							AnimateCollect(block, col4_2.rectTransform, colT4_2, check4_2, obstacleType, idx);
						}
						else if (idx == 2)
						{
							AnimateCollect(block, col4_3.rectTransform, colT4_3, check4_3, obstacleType, idx);
						}
						else if (idx == 3)
						{
							AnimateCollect(block, col4_4.rectTransform, colT4_4, check4_4, obstacleType, idx);
						}
					}
				}

				colCount[idx]--;
				if (colCount[idx] < 0)
				{
					colCount[idx] = 0;
				}
			}
		}
		else if (collectList[idx].collectObjectType.blockType == HexaObjectDefine.BlockType.UFO && collectList[idx].collectObjectType.blockType == blockType)
		{
			// Reached only when the goal is not a Normal block, has the zero obstacle value and a
			// colour other than None; the piece must then be a UFO block.
			if (colCount[idx] > 0)
			{
				if (collectList.Count == 1)
				{
					if (idx == 0)
					{
						AnimateCollect(block, col1.rectTransform, colT1, check1, obstacleType, idx);
					}
				}
				else if (collectList.Count == 2)
				{
					if (idx == 0)
					{
						AnimateCollect(block, col2_1.rectTransform, colT2_1, check2_1, obstacleType, idx);
					}
					else if (idx == 1)
					{
						AnimateCollect(block, col2_2.rectTransform, colT2_2, check2_2, obstacleType, idx);
					}
				}
				else if (collectList.Count == 3)
				{
					if (idx == 0)
					{
						AnimateCollect(block, col3_1.rectTransform, colT3_1, check3_1, obstacleType, idx);
					}
					else if (idx == 1)
					{
						AnimateCollect(block, col3_2.rectTransform, colT3_2, check3_2, obstacleType, idx);
					}
					else if (idx == 2)
					{
						AnimateCollect(block, col3_3.rectTransform, colT3_3, check3_3, obstacleType, idx);
					}
				}
				else if (collectList.Count == 4)
				{
					if (idx == 0)
					{
						AnimateCollect(block, col4_1.rectTransform, colT4_1, check4_1, obstacleType, idx);
					}
					else if (idx == 1)
					{
						AnimateCollect(block, col4_2.rectTransform, colT4_2, check4_2, obstacleType, idx);
					}
					else if (idx == 2)
					{
						AnimateCollect(block, col4_3.rectTransform, colT4_3, check4_3, obstacleType, idx);
					}
					else if (idx == 3)
					{
						AnimateCollect(block, col4_4.rectTransform, colT4_4, check4_4, obstacleType, idx);
					}
				}
			}

			colCount[idx]--;
			if (colCount[idx] < 0)
			{
				colCount[idx] = 0;
			}
		}
	}

	/// <summary>
	/// Lowers the label of the JackInTheBox slot by one without touching colCount, using the same
	/// pulse, zero and check rules as the landing code. The active panel is the first of Collect_1
	/// to Collect_4 found active, and jackIndex picks the slot within it.
	/// </summary>
	public void ChangeGoalTextForJack()
	{
		if (Collect_1.activeSelf)
		{
			// Nothing changes when the label is empty, is not positive, or jackIndex does not name
			// a slot of the active panel.
			if (jackIndex == 0 && colT1.text != string.Empty && int.Parse(colT1.text) > 0)
			{
				AudioManager.PlayEffect(SoundCommon.COLLECT_UI);
				colT1.GetComponent<RectTransform>().DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).OnComplete(() => colT1.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f));
				colT1.text = (int.Parse(colT1.text) - 1).ToString();
				if (int.Parse(colT1.text) == 0)
				{
					if (!check1.activeSelf)
					{
						AudioManager.PlayEffect(SoundCommon.GOAL_COMPLETE);
					}

					check1.SetActive(true);
					colT1.text = string.Empty;
				}
			}
		}
		else if (Collect_2.activeSelf)
		{
			// From two slots up, each index has its own branch, so a jackIndex of 2 on the
			// two-slot panel matches no branch and does nothing.
			if (jackIndex == 0)
			{
				if (colT2_1.text != string.Empty && int.Parse(colT2_1.text) > 0)
				{
					AudioManager.PlayEffect(SoundCommon.COLLECT_UI);
					colT2_1.GetComponent<RectTransform>().DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).OnComplete(() => colT2_1.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f));
					colT2_1.text = (int.Parse(colT2_1.text) - 1).ToString();
					if (int.Parse(colT2_1.text) == 0)
					{
						if (!check2_1.activeSelf)
						{
							AudioManager.PlayEffect(SoundCommon.GOAL_COMPLETE);
						}

						check2_1.SetActive(true);
						colT2_1.text = string.Empty;
					}
				}
			}
			else if (jackIndex == 1 && colT2_2.text != string.Empty && int.Parse(colT2_2.text) > 0)
			{
				AudioManager.PlayEffect(SoundCommon.COLLECT_UI);
				colT2_2.GetComponent<RectTransform>().DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).OnComplete(() => colT2_2.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f));
				colT2_2.text = (int.Parse(colT2_2.text) - 1).ToString();
				if (int.Parse(colT2_2.text) == 0)
				{
					if (!check2_2.activeSelf)
					{
						AudioManager.PlayEffect(SoundCommon.GOAL_COMPLETE);
					}

					check2_2.SetActive(true);
					colT2_2.text = string.Empty;
				}
			}
		}
		else if (Collect_3.activeSelf)
		{
			if (jackIndex == 0)
			{
				if (colT3_1.text != string.Empty && int.Parse(colT3_1.text) > 0)
				{
					AudioManager.PlayEffect(SoundCommon.COLLECT_UI);
					colT3_1.GetComponent<RectTransform>().DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).OnComplete(() => colT3_1.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f));
					colT3_1.text = (int.Parse(colT3_1.text) - 1).ToString();
					if (int.Parse(colT3_1.text) == 0)
					{
						if (!check3_1.activeSelf)
						{
							AudioManager.PlayEffect(SoundCommon.GOAL_COMPLETE);
						}

						check3_1.SetActive(true);
						colT3_1.text = string.Empty;
					}
				}
			}
			else if (jackIndex == 1)
			{
				if (colT3_2.text != string.Empty && int.Parse(colT3_2.text) > 0)
				{
					AudioManager.PlayEffect(SoundCommon.COLLECT_UI);
					colT3_2.GetComponent<RectTransform>().DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).OnComplete(() => colT3_2.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f));
					colT3_2.text = (int.Parse(colT3_2.text) - 1).ToString();
					if (int.Parse(colT3_2.text) == 0)
					{
						if (!check3_2.activeSelf)
						{
							AudioManager.PlayEffect(SoundCommon.GOAL_COMPLETE);
						}

						check3_2.SetActive(true);
						colT3_2.text = string.Empty;
					}
				}
			}
			else if (jackIndex == 2 && colT3_3.text != string.Empty && int.Parse(colT3_3.text) > 0)
			{
				AudioManager.PlayEffect(SoundCommon.COLLECT_UI);
				colT3_3.GetComponent<RectTransform>().DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).OnComplete(() => colT3_3.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f));
				colT3_3.text = (int.Parse(colT3_3.text) - 1).ToString();
				if (int.Parse(colT3_3.text) == 0)
				{
					if (!check3_3.activeSelf)
					{
						AudioManager.PlayEffect(SoundCommon.GOAL_COMPLETE);
					}

					check3_3.SetActive(true);
					colT3_3.text = string.Empty;
				}
			}
		}
		else if (Collect_4.activeSelf)
		{
			if (jackIndex == 0)
			{
				if (colT4_1.text != string.Empty && int.Parse(colT4_1.text) > 0)
				{
					AudioManager.PlayEffect(SoundCommon.COLLECT_UI);
					colT4_1.GetComponent<RectTransform>().DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).OnComplete(() => colT4_1.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f));
					colT4_1.text = (int.Parse(colT4_1.text) - 1).ToString();
					if (int.Parse(colT4_1.text) == 0)
					{
						if (!check4_1.activeSelf)
						{
							AudioManager.PlayEffect(SoundCommon.GOAL_COMPLETE);
						}

						check4_1.SetActive(true);
						colT4_1.text = string.Empty;
					}
				}
			}
			else if (jackIndex == 1)
			{
				if (colT4_2.text != string.Empty && int.Parse(colT4_2.text) > 0)
				{
					AudioManager.PlayEffect(SoundCommon.COLLECT_UI);
					colT4_2.GetComponent<RectTransform>().DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).OnComplete(() => colT4_2.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f));
					colT4_2.text = (int.Parse(colT4_2.text) - 1).ToString();
					if (int.Parse(colT4_2.text) == 0)
					{
						if (!check4_2.activeSelf)
						{
							AudioManager.PlayEffect(SoundCommon.GOAL_COMPLETE);
						}

						check4_2.SetActive(true);
						colT4_2.text = string.Empty;
					}
				}
			}
			else if (jackIndex == 2)
			{
				if (colT4_3.text != string.Empty && int.Parse(colT4_3.text) > 0)
				{
					AudioManager.PlayEffect(SoundCommon.COLLECT_UI);
					colT4_3.GetComponent<RectTransform>().DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).OnComplete(() => colT4_3.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f));
					colT4_3.text = (int.Parse(colT4_3.text) - 1).ToString();
					if (int.Parse(colT4_3.text) == 0)
					{
						if (!check4_3.activeSelf)
						{
							AudioManager.PlayEffect(SoundCommon.GOAL_COMPLETE);
						}

						check4_3.SetActive(true);
						colT4_3.text = string.Empty;
					}
				}
			}
			else if (jackIndex == 3 && colT4_4.text != string.Empty && int.Parse(colT4_4.text) > 0)
			{
				AudioManager.PlayEffect(SoundCommon.COLLECT_UI);
				colT4_4.GetComponent<RectTransform>().DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).OnComplete(() => colT4_4.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f));
				colT4_4.text = (int.Parse(colT4_4.text) - 1).ToString();
				if (int.Parse(colT4_4.text) == 0)
				{
					if (!check4_4.activeSelf)
					{
						AudioManager.PlayEffect(SoundCommon.GOAL_COMPLETE);
					}

					check4_4.SetActive(true);
					colT4_4.text = string.Empty;
				}
			}
		}
	}

	/// <summary>
	/// Same steps as ChangeGoalTextForJack, with pocketBallIndex choosing the slot. It leaves
	/// colCount unchanged, so only the displayed number moves.
	/// </summary>
	public void ChangeGoalTextForPockeBall()
	{
		if (Collect_1.activeSelf)
		{
			if (pocketBallIndex == 0 && colT1.text != string.Empty && int.Parse(colT1.text) > 0)
			{
				AudioManager.PlayEffect(SoundCommon.COLLECT_UI);
				colT1.GetComponent<RectTransform>().DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).OnComplete(() => colT1.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f));
				colT1.text = (int.Parse(colT1.text) - 1).ToString();
				if (int.Parse(colT1.text) == 0)
				{
					if (!check1.activeSelf)
					{
						AudioManager.PlayEffect(SoundCommon.GOAL_COMPLETE);
					}

					check1.SetActive(true);
					colT1.text = string.Empty;
				}
			}
		}
		else if (Collect_2.activeSelf)
		{
			if (pocketBallIndex == 0)
			{
				if (colT2_1.text != string.Empty && int.Parse(colT2_1.text) > 0)
				{
					AudioManager.PlayEffect(SoundCommon.COLLECT_UI);
					colT2_1.GetComponent<RectTransform>().DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).OnComplete(() => colT2_1.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f));
					colT2_1.text = (int.Parse(colT2_1.text) - 1).ToString();
					if (int.Parse(colT2_1.text) == 0)
					{
						if (!check2_1.activeSelf)
						{
							AudioManager.PlayEffect(SoundCommon.GOAL_COMPLETE);
						}

						check2_1.SetActive(true);
						colT2_1.text = string.Empty;
					}
				}
			}
			else if (pocketBallIndex == 1 && colT2_2.text != string.Empty && int.Parse(colT2_2.text) > 0)
			{
				AudioManager.PlayEffect(SoundCommon.COLLECT_UI);
				colT2_2.GetComponent<RectTransform>().DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).OnComplete(() => colT2_2.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f));
				colT2_2.text = (int.Parse(colT2_2.text) - 1).ToString();
				if (int.Parse(colT2_2.text) == 0)
				{
					if (!check2_2.activeSelf)
					{
						AudioManager.PlayEffect(SoundCommon.GOAL_COMPLETE);
					}

					check2_2.SetActive(true);
					colT2_2.text = string.Empty;
				}
			}
		}
		else if (Collect_3.activeSelf)
		{
			if (pocketBallIndex == 0)
			{
				if (colT3_1.text != string.Empty && int.Parse(colT3_1.text) > 0)
				{
					AudioManager.PlayEffect(SoundCommon.COLLECT_UI);
					colT3_1.GetComponent<RectTransform>().DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).OnComplete(() => colT3_1.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f));
					colT3_1.text = (int.Parse(colT3_1.text) - 1).ToString();
					if (int.Parse(colT3_1.text) == 0)
					{
						if (!check3_1.activeSelf)
						{
							AudioManager.PlayEffect(SoundCommon.GOAL_COMPLETE);
						}

						check3_1.SetActive(true);
						colT3_1.text = string.Empty;
					}
				}
			}
			else if (pocketBallIndex == 1)
			{
				if (colT3_2.text != string.Empty && int.Parse(colT3_2.text) > 0)
				{
					AudioManager.PlayEffect(SoundCommon.COLLECT_UI);
					colT3_2.GetComponent<RectTransform>().DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).OnComplete(() => colT3_2.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f));
					colT3_2.text = (int.Parse(colT3_2.text) - 1).ToString();
					if (int.Parse(colT3_2.text) == 0)
					{
						if (!check3_2.activeSelf)
						{
							AudioManager.PlayEffect(SoundCommon.GOAL_COMPLETE);
						}

						check3_2.SetActive(true);
						colT3_2.text = string.Empty;
					}
				}
			}
			else if (pocketBallIndex == 2 && colT3_3.text != string.Empty && int.Parse(colT3_3.text) > 0)
			{
				AudioManager.PlayEffect(SoundCommon.COLLECT_UI);
				colT3_3.GetComponent<RectTransform>().DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).OnComplete(() => colT3_3.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f));
				colT3_3.text = (int.Parse(colT3_3.text) - 1).ToString();
				if (int.Parse(colT3_3.text) == 0)
				{
					if (!check3_3.activeSelf)
					{
						AudioManager.PlayEffect(SoundCommon.GOAL_COMPLETE);
					}

					check3_3.SetActive(true);
					colT3_3.text = string.Empty;
				}
			}
		}
		else if (Collect_4.activeSelf)
		{
			if (pocketBallIndex == 0)
			{
				if (colT4_1.text != string.Empty && int.Parse(colT4_1.text) > 0)
				{
					AudioManager.PlayEffect(SoundCommon.COLLECT_UI);
					colT4_1.GetComponent<RectTransform>().DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).OnComplete(() => colT4_1.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f));
					colT4_1.text = (int.Parse(colT4_1.text) - 1).ToString();
					if (int.Parse(colT4_1.text) == 0)
					{
						if (!check4_1.activeSelf)
						{
							AudioManager.PlayEffect(SoundCommon.GOAL_COMPLETE);
						}

						check4_1.SetActive(true);
						colT4_1.text = string.Empty;
					}
				}
			}
			else if (pocketBallIndex == 1)
			{
				if (colT4_2.text != string.Empty && int.Parse(colT4_2.text) > 0)
				{
					AudioManager.PlayEffect(SoundCommon.COLLECT_UI);
					colT4_2.GetComponent<RectTransform>().DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).OnComplete(() => colT4_2.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f));
					colT4_2.text = (int.Parse(colT4_2.text) - 1).ToString();
					if (int.Parse(colT4_2.text) == 0)
					{
						if (!check4_2.activeSelf)
						{
							AudioManager.PlayEffect(SoundCommon.GOAL_COMPLETE);
						}

						check4_2.SetActive(true);
						colT4_2.text = string.Empty;
					}
				}
			}
			else if (pocketBallIndex == 2)
			{
				if (colT4_3.text != string.Empty && int.Parse(colT4_3.text) > 0)
				{
					AudioManager.PlayEffect(SoundCommon.COLLECT_UI);
					colT4_3.GetComponent<RectTransform>().DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).OnComplete(() => colT4_3.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f));
					colT4_3.text = (int.Parse(colT4_3.text) - 1).ToString();
					if (int.Parse(colT4_3.text) == 0)
					{
						if (!check4_3.activeSelf)
						{
							AudioManager.PlayEffect(SoundCommon.GOAL_COMPLETE);
						}

						check4_3.SetActive(true);
						colT4_3.text = string.Empty;
					}
				}
			}
			else if (pocketBallIndex == 3 && colT4_4.text != string.Empty && int.Parse(colT4_4.text) > 0)
			{
				AudioManager.PlayEffect(SoundCommon.COLLECT_UI);
				colT4_4.GetComponent<RectTransform>().DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).OnComplete(() => colT4_4.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f));
				colT4_4.text = (int.Parse(colT4_4.text) - 1).ToString();
				if (int.Parse(colT4_4.text) == 0)
				{
					if (!check4_4.activeSelf)
					{
						AudioManager.PlayEffect(SoundCommon.GOAL_COMPLETE);
					}

					check4_4.SetActive(true);
					colT4_4.text = string.Empty;
				}
			}
		}
	}

	/// <summary>
	/// Same steps as ChangeGoalTextForJack, with topSpinIndex choosing the slot. It leaves colCount
	/// unchanged.
	/// </summary>
	public void ChangeGoalTextForTopSpin()
	{
		if (Collect_1.activeSelf)
		{
			if (topSpinIndex == 0 && colT1.text != string.Empty && int.Parse(colT1.text) > 0)
			{
				AudioManager.PlayEffect(SoundCommon.COLLECT_UI);
				colT1.GetComponent<RectTransform>().DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).OnComplete(() => colT1.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f));
				colT1.text = (int.Parse(colT1.text) - 1).ToString();
				if (int.Parse(colT1.text) == 0)
				{
					if (!check1.activeSelf)
					{
						AudioManager.PlayEffect(SoundCommon.GOAL_COMPLETE);
					}

					check1.SetActive(true);
					colT1.text = string.Empty;
				}
			}
		}
		else if (Collect_2.activeSelf)
		{
			if (topSpinIndex == 0)
			{
				if (colT2_1.text != string.Empty && int.Parse(colT2_1.text) > 0)
				{
					AudioManager.PlayEffect(SoundCommon.COLLECT_UI);
					colT2_1.GetComponent<RectTransform>().DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).OnComplete(() => colT2_1.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f));
					colT2_1.text = (int.Parse(colT2_1.text) - 1).ToString();
					if (int.Parse(colT2_1.text) == 0)
					{
						if (!check2_1.activeSelf)
						{
							AudioManager.PlayEffect(SoundCommon.GOAL_COMPLETE);
						}

						check2_1.SetActive(true);
						colT2_1.text = string.Empty;
					}
				}
			}
			else if (topSpinIndex == 1 && colT2_2.text != string.Empty && int.Parse(colT2_2.text) > 0)
			{
				AudioManager.PlayEffect(SoundCommon.COLLECT_UI);
				colT2_2.GetComponent<RectTransform>().DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).OnComplete(() => colT2_2.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f));
				colT2_2.text = (int.Parse(colT2_2.text) - 1).ToString();
				if (int.Parse(colT2_2.text) == 0)
				{
					if (!check2_2.activeSelf)
					{
						AudioManager.PlayEffect(SoundCommon.GOAL_COMPLETE);
					}

					check2_2.SetActive(true);
					colT2_2.text = string.Empty;
				}
			}
		}
		else if (Collect_3.activeSelf)
		{
			if (topSpinIndex == 0)
			{
				if (colT3_1.text != string.Empty && int.Parse(colT3_1.text) > 0)
				{
					AudioManager.PlayEffect(SoundCommon.COLLECT_UI);
					colT3_1.GetComponent<RectTransform>().DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).OnComplete(() => colT3_1.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f));
					colT3_1.text = (int.Parse(colT3_1.text) - 1).ToString();
					if (int.Parse(colT3_1.text) == 0)
					{
						if (!check3_1.activeSelf)
						{
							AudioManager.PlayEffect(SoundCommon.GOAL_COMPLETE);
						}

						check3_1.SetActive(true);
						colT3_1.text = string.Empty;
					}
				}
			}
			else if (topSpinIndex == 1)
			{
				if (colT3_2.text != string.Empty && int.Parse(colT3_2.text) > 0)
				{
					AudioManager.PlayEffect(SoundCommon.COLLECT_UI);
					colT3_2.GetComponent<RectTransform>().DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).OnComplete(() => colT3_2.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f));
					colT3_2.text = (int.Parse(colT3_2.text) - 1).ToString();
					if (int.Parse(colT3_2.text) == 0)
					{
						if (!check3_2.activeSelf)
						{
							AudioManager.PlayEffect(SoundCommon.GOAL_COMPLETE);
						}

						check3_2.SetActive(true);
						colT3_2.text = string.Empty;
					}
				}
			}
			else if (topSpinIndex == 2 && colT3_3.text != string.Empty && int.Parse(colT3_3.text) > 0)
			{
				AudioManager.PlayEffect(SoundCommon.COLLECT_UI);
				colT3_3.GetComponent<RectTransform>().DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).OnComplete(() => colT3_3.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f));
				colT3_3.text = (int.Parse(colT3_3.text) - 1).ToString();
				if (int.Parse(colT3_3.text) == 0)
				{
					if (!check3_3.activeSelf)
					{
						AudioManager.PlayEffect(SoundCommon.GOAL_COMPLETE);
					}

					check3_3.SetActive(true);
					colT3_3.text = string.Empty;
				}
			}
		}
		else if (Collect_4.activeSelf)
		{
			if (topSpinIndex == 0)
			{
				if (colT4_1.text != string.Empty && int.Parse(colT4_1.text) > 0)
				{
					AudioManager.PlayEffect(SoundCommon.COLLECT_UI);
					colT4_1.GetComponent<RectTransform>().DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).OnComplete(() => colT4_1.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f));
					colT4_1.text = (int.Parse(colT4_1.text) - 1).ToString();
					if (int.Parse(colT4_1.text) == 0)
					{
						if (!check4_1.activeSelf)
						{
							AudioManager.PlayEffect(SoundCommon.GOAL_COMPLETE);
						}

						check4_1.SetActive(true);
						colT4_1.text = string.Empty;
					}
				}
			}
			else if (topSpinIndex == 1)
			{
				if (colT4_2.text != string.Empty && int.Parse(colT4_2.text) > 0)
				{
					AudioManager.PlayEffect(SoundCommon.COLLECT_UI);
					colT4_2.GetComponent<RectTransform>().DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).OnComplete(() => colT4_2.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f));
					colT4_2.text = (int.Parse(colT4_2.text) - 1).ToString();
					if (int.Parse(colT4_2.text) == 0)
					{
						if (!check4_2.activeSelf)
						{
							AudioManager.PlayEffect(SoundCommon.GOAL_COMPLETE);
						}

						check4_2.SetActive(true);
						colT4_2.text = string.Empty;
					}
				}
			}
			else if (topSpinIndex == 2)
			{
				if (colT4_3.text != string.Empty && int.Parse(colT4_3.text) > 0)
				{
					AudioManager.PlayEffect(SoundCommon.COLLECT_UI);
					colT4_3.GetComponent<RectTransform>().DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).OnComplete(() => colT4_3.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f));
					colT4_3.text = (int.Parse(colT4_3.text) - 1).ToString();
					if (int.Parse(colT4_3.text) == 0)
					{
						if (!check4_3.activeSelf)
						{
							AudioManager.PlayEffect(SoundCommon.GOAL_COMPLETE);
						}

						check4_3.SetActive(true);
						colT4_3.text = string.Empty;
					}
				}
			}
			else if (topSpinIndex == 3 && colT4_4.text != string.Empty && int.Parse(colT4_4.text) > 0)
			{
				AudioManager.PlayEffect(SoundCommon.COLLECT_UI);
				colT4_4.GetComponent<RectTransform>().DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).OnComplete(() => colT4_4.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f));
				colT4_4.text = (int.Parse(colT4_4.text) - 1).ToString();
				if (int.Parse(colT4_4.text) == 0)
				{
					if (!check4_4.activeSelf)
					{
						AudioManager.PlayEffect(SoundCommon.GOAL_COMPLETE);
					}

					check4_4.SetActive(true);
					colT4_4.text = string.Empty;
				}
			}
		}
	}

	/// <summary>
	/// Resyncs every label of the active panel to colCount, for counts that changed without a
	/// landing. Each label whose shown number differs is pulsed with its own COLLECT_UI sound; then
	/// zero slots get their check mark and an empty label. Example: a label showing 5 with colCount
	/// at 3 is pulsed and becomes 3.
	/// </summary>
	public void ChangeGoalText()
	{
		if (Collect_1.activeSelf)
		{
			// The one-slot panel writes the label only when it differs, so an emptied label is
			// left as it is.
			if (colT1.text != string.Empty && int.Parse(colT1.text) != colCount[0])
			{
				AudioManager.PlayEffect(SoundCommon.COLLECT_UI);
				colT1.GetComponent<RectTransform>().DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).OnComplete(() => colT1.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f));
				colT1.text = colCount[0].ToString();
				if (colCount[0] == 0)
				{
					if (!check1.activeSelf)
					{
						AudioManager.PlayEffect(SoundCommon.GOAL_COMPLETE);
					}

					check1.SetActive(true);
					colT1.text = string.Empty;
				}
			}
		}
		else if (Collect_2.activeSelf)
		{
			// The empty-string test guards int.Parse, so an emptied label is never parsed and is
			// not pulsed.
			if (colT2_1.text != string.Empty && int.Parse(colT2_1.text) != colCount[0])
			{
				AudioManager.PlayEffect(SoundCommon.COLLECT_UI);
				colT2_1.GetComponent<RectTransform>().DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).OnComplete(() => colT2_1.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f));
			}

			if (colT2_2.text != string.Empty && int.Parse(colT2_2.text) != colCount[1])
			{
				AudioManager.PlayEffect(SoundCommon.COLLECT_UI);
				colT2_2.GetComponent<RectTransform>().DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).OnComplete(() => colT2_2.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f));
			}

			// Unlike the one-slot case, every label is rewritten on each call and zero slots are
			// blanked again afterwards. The check-mark test keeps GOAL_COMPLETE from repeating.
			colT2_1.text = colCount[0].ToString();
			colT2_2.text = colCount[1].ToString();
			if (colCount[0] == 0)
			{
				if (!check2_1.activeSelf)
				{
					AudioManager.PlayEffect(SoundCommon.GOAL_COMPLETE);
				}

				check2_1.SetActive(true);
				colT2_1.text = string.Empty;
			}

			if (colCount[1] == 0)
			{
				if (!check2_2.activeSelf)
				{
					AudioManager.PlayEffect(SoundCommon.GOAL_COMPLETE);
				}

				check2_2.SetActive(true);
				colT2_2.text = string.Empty;
			}
		}
		else if (Collect_3.activeSelf)
		{
			if (colT3_1.text != string.Empty && int.Parse(colT3_1.text) != colCount[0])
			{
				AudioManager.PlayEffect(SoundCommon.COLLECT_UI);
				colT3_1.GetComponent<RectTransform>().DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).OnComplete(() => colT3_1.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f));
			}

			if (colT3_2.text != string.Empty && int.Parse(colT3_2.text) != colCount[1])
			{
				AudioManager.PlayEffect(SoundCommon.COLLECT_UI);
				colT3_2.GetComponent<RectTransform>().DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).OnComplete(() => colT3_2.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f));
			}

			if (colT3_3.text != string.Empty && int.Parse(colT3_3.text) != colCount[2])
			{
				AudioManager.PlayEffect(SoundCommon.COLLECT_UI);
				colT3_3.GetComponent<RectTransform>().DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).OnComplete(() => colT3_3.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f));
			}

			colT3_1.text = colCount[0].ToString();
			colT3_2.text = colCount[1].ToString();
			colT3_3.text = colCount[2].ToString();
			if (colCount[0] == 0)
			{
				if (!check3_1.activeSelf)
				{
					AudioManager.PlayEffect(SoundCommon.GOAL_COMPLETE);
				}

				check3_1.SetActive(true);
				colT3_1.text = string.Empty;
			}

			if (colCount[1] == 0)
			{
				if (!check3_2.activeSelf)
				{
					AudioManager.PlayEffect(SoundCommon.GOAL_COMPLETE);
				}

				check3_2.SetActive(true);
				colT3_2.text = string.Empty;
			}

			if (colCount[2] == 0)
			{
				if (!check3_3.activeSelf)
				{
					AudioManager.PlayEffect(SoundCommon.GOAL_COMPLETE);
				}

				check3_3.SetActive(true);
				colT3_3.text = string.Empty;
			}
		}
		else if (Collect_4.activeSelf)
		{
			if (colT4_1.text != string.Empty && int.Parse(colT4_1.text) != colCount[0])
			{
				AudioManager.PlayEffect(SoundCommon.COLLECT_UI);
				colT4_1.GetComponent<RectTransform>().DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).OnComplete(() => colT4_1.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f));
			}

			if (colT4_2.text != string.Empty && int.Parse(colT4_2.text) != colCount[1])
			{
				AudioManager.PlayEffect(SoundCommon.COLLECT_UI);
				colT4_2.GetComponent<RectTransform>().DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).OnComplete(() => colT4_2.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f));
			}

			if (colT4_3.text != string.Empty && int.Parse(colT4_3.text) != colCount[2])
			{
				AudioManager.PlayEffect(SoundCommon.COLLECT_UI);
				colT4_3.GetComponent<RectTransform>().DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).OnComplete(() => colT4_3.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f));
			}

			if (colT4_4.text != string.Empty && int.Parse(colT4_4.text) != colCount[3])
			{
				AudioManager.PlayEffect(SoundCommon.COLLECT_UI);
				colT4_4.GetComponent<RectTransform>().DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).OnComplete(() => colT4_4.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f));
			}

			colT4_1.text = colCount[0].ToString();
			colT4_2.text = colCount[1].ToString();
			colT4_3.text = colCount[2].ToString();
			colT4_4.text = colCount[3].ToString();
			if (colCount[0] == 0)
			{
				if (!check4_1.activeSelf)
				{
					AudioManager.PlayEffect(SoundCommon.GOAL_COMPLETE);
				}

				check4_1.SetActive(true);
				colT4_1.text = string.Empty;
			}

			if (colCount[1] == 0)
			{
				if (!check4_2.activeSelf)
				{
					AudioManager.PlayEffect(SoundCommon.GOAL_COMPLETE);
				}

				check4_2.SetActive(true);
				colT4_2.text = string.Empty;
			}

			if (colCount[2] == 0)
			{
				if (!check4_3.activeSelf)
				{
					AudioManager.PlayEffect(SoundCommon.GOAL_COMPLETE);
				}

				check4_3.SetActive(true);
				colT4_3.text = string.Empty;
			}

			if (colCount[3] == 0)
			{
				if (!check4_4.activeSelf)
				{
					AudioManager.PlayEffect(SoundCommon.GOAL_COMPLETE);
				}

				check4_4.SetActive(true);
				colT4_4.text = string.Empty;
			}
		}
	}

	/// <summary>
	/// Entry point for a collected piece. It runs GetCollectCount for every slot of the active
	/// panel, so one piece can lower several slots when more than one goal matches it. With no
	/// panel active it does nothing. block may be null only for types whose path never reads it, as
	/// in SplashTileCountCheck.
	/// </summary>
	public void CollectCheck(HexaObjectDefine.BlockType blockType, HexaObjectDefine.ColorType colColor, HexaObjectDefine.ObstacleType obstacleType, HexaObject block, TileObject tile = null, int type = 0)
	{
		if (Collect_1.activeSelf)
		{
			GetCollectCount(0, blockType, colColor, obstacleType, block, tile, type);
		}
		else if (Collect_2.activeSelf)
		{
			GetCollectCount(0, blockType, colColor, obstacleType, block, tile, type);
			GetCollectCount(1, blockType, colColor, obstacleType, block, tile, type);
		}
		else if (Collect_3.activeSelf)
		{
			GetCollectCount(0, blockType, colColor, obstacleType, block, tile, type);
			GetCollectCount(1, blockType, colColor, obstacleType, block, tile, type);
			GetCollectCount(2, blockType, colColor, obstacleType, block, tile, type);
		}
		else if (Collect_4.activeSelf)
		{
			GetCollectCount(0, blockType, colColor, obstacleType, block, tile, type);
			GetCollectCount(1, blockType, colColor, obstacleType, block, tile, type);
			GetCollectCount(2, blockType, colColor, obstacleType, block, tile, type);
			GetCollectCount(3, blockType, colColor, obstacleType, block, tile, type);
		}
	}

	/// <summary>
	/// Returns true when all four colCount entries are 0 and, outside treasure levels, the current
	/// score has reached star_point_1.
	/// </summary>
	public bool isMissionSuccess()
	{
		bool value = false;
		bool result = true;
		for (int i = 0; i < colCount.Length; i++)
		{
			if (colCount[i] != 0)
			{
				result = false;
			}
		}

		value = result;

		if (value)
		{
			// Example: every slot is at 0, the score is 900 and star_point_1 is 1000. The method
			// returns false and raises scoringUnsatifiedCount, and only the first such call after
			// Init sends the app event.
			if (Singleton<ScoreManager>.Instance.currentScore < GameGlobalData.star_point_1 && !GameGlobalData.isTreauseLevel)
			{
				value = false;
				scoringUnsatifiedCount++;
				if (scoringUnsatifiedCount == 1)
				{
					Singleton<FacebookManager>.Instance.SendAppEventScoringUnsatisfied(GameGlobalData.star_point_1, scoringUnsatifiedCount, Singleton<ScoreManager>.Instance.currentScore);
				}
			}
		}

		return value;
	}

	/// <summary>
	/// Marks slot 0 of the one-slot panel as done: blank label, colCount[0] set to 0 and check
	/// shown, with no sound. It writes the Collect_1 widgets whichever panel is active.
	/// </summary>
	public void CheckPogoMode()
	{
		colT1.text = string.Empty;
		colCount[0] = 0;
		check1.SetActive(true);
	}

	/// <summary>
	/// Sums the collectCount of every entry in the given list; a null list gives 0.
	/// </summary>
	public int GetRequiredObjectCount(int _gameMode, List<CollectObject> _collectLists)
	{
		int result = 0;
		if (_collectLists != null)
		{
			int i = 0;
			for (int count = _collectLists.Count; i < count; i++)
			{
				result += _collectLists[i].collectCount;
			}
		}

		return result;
	}

	/// <summary>
	/// Sums all four colCount entries in tile and collect modes; any other mode reports 0 left.
	/// </summary>
	public int GetLeftObjectCount(int _gameMode)
	{
		if (_gameMode == GameGlobalData.GAME_TILE || _gameMode == GameGlobalData.GAME_COLLECT)
		{
			int num = 0;
			int i = 0;
			for (int count = colCount.Length; i < count; i++)
			{
				num += colCount[i];
			}

			return num;
		}

		return 0;
	}

	/// <summary>
	/// The cast truncates toward zero, so 66.67 becomes 66.
	/// </summary>
	public int GetProgressRatioPercentile(int _gameMode, List<CollectObject> _collectLists)
	{
		return (int)GetProgressRatioFloat(_gameMode, _collectLists);
	}

	/// <summary>
	/// Percentage of the required pieces already collected, computed as (required - left) * 100 /
	/// required. Example: 30 required and 12 left gives 18 / 30, which is 60. It returns 0 when
	/// nothing is required. In modes where GetLeftObjectCount reports 0, the result is 100 as soon
	/// as any target exists.
	/// </summary>
	public float GetProgressRatioFloat(int _gameMode, List<CollectObject> _collectLists)
	{
		int leftObjectCount = GetLeftObjectCount(_gameMode);
		int requiredObjectCount = GetRequiredObjectCount(_gameMode, _collectLists);
		int num = requiredObjectCount - leftObjectCount;
		if (requiredObjectCount > 0)
		{
			return 100f * num / (float)requiredObjectCount;
		}

		return 0f;
	}

	/// <summary>
	/// Hands out the list reference held since Init, not a copy, so changes made through it alter
	/// the goals this class reads. It returns false and leaves list unchanged when Init was given
	/// null.
	/// </summary>
	public bool TryToGetCollectList(ref List<CollectObject> list) {
		if (collectList == null) {
			return false;
		}
		
		list = collectList;
		return true;
	}
}
