/*
 * Builds the lobby map view for one stage number, reusing pooled objects. Refresh is the entry
 * point. It first returns everything the previous build left behind to the pools: landmarks, the
 * player picture, the idle and coming-soon effects, friend pictures and level balls. It then picks
 * one of five layout presets from the stage number, which sets the backgrounds, the label
 * position, the landmark pivots and the ball coordinates. Each level ball comes from
 * SpawnLevelball for a real level or from SpawnLevelball_Soon for a slot past the last level. The
 * stage one past the last playable stage shows a coming-soon effect instead of balls, and spawned
 * objects are kept in fields so the next Refresh can despawn them.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using System.Collections.Generic;
using PathologicalGames;
using System;

public class Stage : MonoBehaviour
{
/// <summary>
/// Landmark parents indexed by SpawnLandMark as 2 * preset + landmark slot, so with five presets
/// the list needs ten entries.
/// </summary>
[Header ("FX Pivots")]
	public List<Transform>		listPivots;

	/// <summary>
	/// -1 marks a stage with no number assigned; Refresh clears the landmarks and returns before
	/// rebuilding anything while the number is below 1.
	/// </summary>
	public int currentStageNumber = -1;		// 현재 만들어진 스테이지 넘버
	public Transform myPicture;
	public List<Transform> levelBallList;			// 스테이지에 사용된 레벨볼 리스트
	/// <summary>
	/// Friend pictures spawned by SpawnLevelball during the current build, kept so the next Refresh
	/// can despawn them.
	/// </summary>
	private List<Transform> friendPicture=new List<Transform>();  // 친구 데이터 (사진)
	public Image BackFroundImage;
	public Image BackFroundImage_1;
	public Canvas canvasForLevelBallText;
	public Text stageText; // 스테이지 번호를 나타내는 텍스트
	public GameObject TutorialArrowObject;

	public RectTransform secondBackGroundImageRect;
	
	/// <summary>
	/// Stays non-null while the coming-soon effect is spawned, so Refresh spawns it only once;
	/// Refresh resets it to null when it despawns it.
	/// </summary>
	private Transform CloudCommingFx;
	private Transform CommingSoonText;

	/// <summary>
	/// SpawnLandMark wraps stage numbers above this back into range before it builds a landmark
	/// prefab name.
	/// </summary>
	private static readonly int		LAST_LANDMARK_STAGE = 24;
	/// <summary>
	/// Number of layout presets; a stage uses preset (stage - 1) % 5, so stage 7 uses preset 1, the
	/// same as stage 2.
	/// </summary>
	private static readonly int		STAGE_PRESET_COUNT  = 5;

	/// <summary>
	/// Local X of each level ball, one row per preset and one column per ball slot; Refresh reads
	/// row (stage - 1) % STAGE_PRESET_COUNT and the column of the ball's index.
	/// </summary>
	private int[,] levelBallX =
	{
		{ 159,  211, 204,  157,  68, -39, -139, -206, -227, -211, -138, -50,  18, -12, -77},
		{  89,  169, 187,  127,  13,-101, -172, -155,  -98,    6,  118, 102,-14, -58, -20},
		{  52,  141, 224,  137,  51,  -37, -125, -142,  -56,  36,  125, 134,  46, -40,  11},
		{ 152,  218, 221,  187,  64,  -59, -120,  -93,   -7, 112,  182, 111,   4, -80,-101},
		{ 114,  121,  13,  -80, -96,  -59,   24, 135,  204, 158,   55, -44, -89, -90,-129},
		{ 158,  200, 196,  126,   3,  -82,  -95,  -21,  92,   172, 146,  65, -19, -99,-113},
		{ 108,  134,  28,  -72, -96,  -55,   31, 139,  216, 218,  177,  59, -44, -83, -93},
		{ 112,  134,  33,  -85,-112,  -80,    7, 118,  200, 170,   83, -8, -66,-103,-157},
		{ 102,  114,  55,  -48, -75,   37,  152, 209,  171,  53,   -59, -90,  -5, 18, -44},
		{ 134,  210, 123,    5,-115,  -40,   41, 112,   19, -92, -187, -120, -35, -55, -81}
	};
 
	/// <summary>
	/// Pairs with levelBallX at the same indices: ball 0 of stage 2 reads row 1, column 0 of both
	/// and lands at (89, -116).
	/// </summary>
	private int[,] levelBallY =
	{
		{ -87, 4,  105, 201, 261,  293,  334,  418,  516, 617,   698,  760, 841, 944, 1031},
		{-116,-29,  82, 184, 237,  290,  381,  495,  602, 658,   695,  789, 844, 961, 1077},
		{-118,-45,  32, 107, 180,  253,  328,  424,  495, 572,   646,  747, 822, 900, 1001},
		{-167,-41, 109, 240, 297,  361,  473,  608,  715, 794,   916, 1038,1128,1229, 1362},
		{ -65, 60, 131, 216, 334,  451,  539,  598,  697, 806,   864,  924,1034, 1157, 1290},
		{ -59, 58, 185, 285, 330,  413,  534,  628,  689, 782,   896,  980,1061, 1153, 1271},
		{-127, -8,  75, 158, 296,  414,  499,  557,  657, 790,   907,  984,1059, 1172, 1296},
		{-205,-71,  13, 77,  213,  348,  446,  517,  613, 738,   827,  924,1037, 1155, 1292},
		{ -78, 23, 116, 186, 278,  319,  360,  466,  578, 673,   756,  890,1007, 1157, 1296},
		{ -68, 46, 126, 178, 241,  329,  425,  522,  611, 677,   761,  841, 936,1072, 1187}
	};

	/// <summary>
	/// Stage label X per preset, read together with StageTextY: stage 3 uses index 2 and places the
	/// label at (-149, -172).
	/// </summary>
	private int[] StageTextX = new int[10]
	{
		-37, -131, -149, -143, -148, -117, -156, -156, -175, -72
	};
	
	private int[] StageTextY = new int[10]
	{
		-103, -146, -172,-177, -89, -76, -148, -252, -154, -145
	};

	/// <summary>
	/// One slot per landmark of the stage; SpawnLandMark fills the slots and ClearLandMark despawns
	/// and nulls them.
	/// </summary>
	private Transform[]			arySpawnedLandmarks			= new Transform[2];


	// --만렙리그--
	[Header ("--만렙리그--")]
	Transform idleFX;
	// 스테이지 내용물을 정리한다.
	public void Refresh()
	{
		Debug.LogFormat("[Stage] Refresh {0} - stageNum:{1}", gameObject.name, currentStageNumber);

		// Landmarks are cleared before the stage-number check, so even an unnumbered stage loses
		// landmarks from an earlier build.
		ClearLandMark();

		// 스테이지 이미지 초기화
		if (currentStageNumber < 1)
		{
			// 스테이지 숫자를 부여해주지 않았을때는 초기화 해주지 않고 넘어간다.
			return;
		}

		// Puts the second background back at its default: one 1024-unit square directly above the
		// first.
		secondBackGroundImageRect.anchoredPosition = new Vector2(0f, 1024f);
		secondBackGroundImageRect.sizeDelta = new Vector2(1024f, 1024f);

		isMaxStage = false;

		SpawnLandMark();

		// Each leftover is despawned only while the pool still counts it as spawned, so a repeated
		// Refresh does not despawn it twice.
		if (myPicture != null && PoolManager.Pools["PoolManager_Stage"].IsSpawned(myPicture))
			PoolManager.Pools["PoolManager_Stage"].Despawn(myPicture, PoolManager.Pools["PoolManager_Stage"].transform);
		
		if (idleFX != null && PoolManager.Pools["PoolManager_Stage"].IsSpawned(idleFX))
			PoolManager.Pools["PoolManager_Stage"].Despawn(idleFX);

		if (CloudCommingFx != null && PoolManager.Pools["PoolManager_Stage"].IsSpawned(CloudCommingFx))
		{
			PoolManager.Pools["PoolManager_Stage"].Despawn(CloudCommingFx);
			CloudCommingFx = null;
		}

		// The reference is kept after despawning; it is overwritten by a fresh spawn when the
		// coming-soon stage is built again.
		if(CommingSoonText != null && PoolManager.Pools["PoolManager_Stage"].IsSpawned(CommingSoonText))
		{
			PoolManager.Pools["PoolManager_Stage"].Despawn(CommingSoonText);
		}
		
		if (friendPicture != null)
		{
			for (int i = 0; i < friendPicture.Count; i++)
			{
				if (friendPicture[i] != null && PoolManager.Pools["PoolManager_Stage"].IsSpawned(friendPicture[i]))
					PoolManager.Pools["PoolManager_Stage"].Despawn(friendPicture[i], PoolManager.Pools["PoolManager_Stage"].transform);
					
			}
			friendPicture.Clear ();
		}
		else
		{
			friendPicture = new List<Transform>();
		}

		Transform myChair = transform;
		Transform ObjLevelBallsParent = null;

		stageText.text = (currentStageNumber).ToString();
		
		// The label position comes from the preset tables, so stages 1, 6 and 11 put their label
		// at the same spot.
		stageText.GetComponent<RectTransform>().anchoredPosition
			= new Vector2(StageTextX[(currentStageNumber - 1) % STAGE_PRESET_COUNT],
			              StageTextY[(currentStageNumber - 1) % STAGE_PRESET_COUNT]);
		
		stageText.gameObject.SetActive (true);
		
		// Finds the ball container by name. If several children share the name, the last one wins;
		// without one, the loops below would throw, so the prefab needs it.
		foreach (Transform child in myChair)
		{
			if (child.name.Equals("LevelBalls"))
				ObjLevelBallsParent = child;
		}
		
		BackFroundImage.GetComponent<RectTransform>().anchoredPosition =
			new Vector2(0, 0);

		BackFroundImage_1.GetComponent<RectTransform>().anchoredPosition =
			new Vector2(0, 1024f);

		// Each preset owns two consecutive background sprites, lower then upper: stage 7 gives
		// preset 1 and sprites 2 and 3.
		BackFroundImage.sprite = Singleton<ImageManager>.Instance.LobbYBackGroundImage[((currentStageNumber-1) % STAGE_PRESET_COUNT)*2];
		BackFroundImage_1.sprite = Singleton<ImageManager>.Instance.LobbYBackGroundImage[((currentStageNumber-1) % STAGE_PRESET_COUNT)*2 + 1];
		
		if (levelBallList == null)
			levelBallList = new List<Transform>();

		RectTransform rectTrans = null;
		
		// The first Refresh that finds the shared list empty copies the anchored positions of its
		// existing ball children into it. Its count then sets how many balls each later build
		// spawns. This runs before those children are removed below.
		if (Singleton<StageManager>.Instance.levelballPositionList == null || Singleton<StageManager>.Instance.levelballPositionList.Count == 0)
		{
			for (int i = 0; i < ObjLevelBallsParent.childCount; i ++)
			{
				rectTrans = ObjLevelBallsParent.GetChild (i).GetComponent<RectTransform> ();
				Singleton<StageManager>.Instance.levelballPositionList.Add (rectTrans.anchoredPosition);
			}
		}

		// Children are copied to a list first because despawning or destroying them changes the
		// child list being walked.
		List<Transform> destroyLevelBall = new List<Transform>();

		for (int i = 0; i < ObjLevelBallsParent.childCount; i ++)
			destroyLevelBall.Add (ObjLevelBallsParent.GetChild (i));
		
		for (int i = 0; i < destroyLevelBall.Count; i ++)
		{
			// 생성되어 있는 레벨볼은 모두 지워준다.
			if(PoolManager.Pools["PoolManager_Stage"].IsSpawned(destroyLevelBall[i])) // Pool 대상 object
			{
				LevelBall levelball = destroyLevelBall[i].GetComponent<LevelBall>();
				if(levelball != null)
				{
					levelball.OnDespawn();
				}
				PoolManager.Pools["PoolManager_Stage"].Despawn(destroyLevelBall[i]);
			}
			else
			{
				Destroy(destroyLevelBall[i].gameObject); // Pool 이외의 object
			}
		}

		levelBallList.Clear ();
		
		rectTrans = null;
		
		// The stage one past the last playable stage gets the coming-soon effect and text instead
		// of level balls.
		if (currentStageNumber == GameGlobalData.GameMaxStage + 1)
		{
			if(CloudCommingFx == null)
			{
				CloudCommingFx = PoolManager.Pools["PoolManager_Stage"].Spawn("FX_ComingSoon");
				CloudCommingFx.SetParent(transform);
				CloudCommingFx.GetComponent<RectTransform>().anchoredPosition = new Vector2 (0f, 400f);
			}
			
			// Started every time this stage is built, even when the effect was already spawned, so
			// the Idle trigger is sent again.
			StartCoroutine(showIdle ());

			CommingSoonText = PoolManager.Pools["PoolManager_Stage"].Spawn("Text_Comingsoon");
			CommingSoonText.SetParent(transform);
			CommingSoonText.GetComponent<RectTransform>().anchoredPosition = new Vector2 (0f, 279f);
		}
		else
		{
			try
			{
				//레벨볼 생성
				for(int i = 0; i < Singleton<StageManager>.Instance.levelballPositionList.Count; i ++)
				{
				
					// Levels are numbered 15 per stage from zero: stage 3, slot 4 gives index 34,
					// which reads levelInfoList[34].
					int levelIndex = (currentStageNumber-1) * 15 + i; // 레벨볼을 잇는 PlayerPrefs의 인덱스 값
				
					// Slots at index GameMaxLevel and above get a locked placeholder, so a partly
					// filled last stage still shows all its slots.
					if (levelIndex > GameGlobalData.GameMaxLevel-1)
					{
						rectTrans = SpawnLevelball_Soon(levelIndex);
					}
					else
					{
						rectTrans = SpawnLevelball(Singleton<NetworkManager>.Instance.levelInfoList[levelIndex]);
					}
					
					rectTrans.SetParent(ObjLevelBallsParent);
			
					// The ball sits at the preset row and slot column of the tables; a position
					// count above 15 would run past the columns and end in the catch below.
					rectTrans.anchoredPosition
						= new Vector2(levelBallX[(currentStageNumber - 1)%STAGE_PRESET_COUNT, i],
						              levelBallY[(currentStageNumber - 1)%STAGE_PRESET_COUNT, i]);

					rectTrans.localScale = Vector3.one;

					levelBallList.Add(rectTrans.transform);
					
					//Stage 텍스트의 렌더모드가 오버레이이기 때문에 렌더모드를 변경해줌!
					Text txt = rectTrans.GetComponentInChildren<Text>();
					txt.rectTransform.SetParent(canvasForLevelBallText.transform);
				}

			}
			catch(Exception e)
			{
				// Any exception stops the ball loop and is only logged. Balls spawned before it
				// stay, and Refresh goes on to load the pictures.
				Debug.Log(string.Format("{0} {1} {2}", e.Message, e.Source, e.StackTrace));
			}


			Singleton<StageManager>.Instance.LoadUserPictures(currentStageNumber); // 내 사진을 동적으로 설정해줌
			ObjLevelBallsParent.gameObject.SetActive(true);
			canvasForLevelBallText.gameObject.SetActive(true);
		
			if (GameGlobalData.GameMaxStage + 1 == currentStageNumber)
			{
				ObjLevelBallsParent.gameObject.SetActive(false);
				canvasForLevelBallText.gameObject.SetActive(false);
				ClearLandMark();
				isMaxStage = true;
			}
		}
	}

	bool isMaxStage = false;
	bool isShowNowFX = false;

	IEnumerator showIdle()
	{
		// After the delay, the null check covers a Refresh that despawned and nulled the effect in
		// the meantime.
		yield return new WaitForSeconds(0.3f);
		if(CloudCommingFx != null)
			CloudCommingFx.GetComponent<Animator>().SetTrigger("Idle");
	}

	private bool isText = false;
	
	void OnDestroy ()
	{
		if (Singleton<LocaleManager>.Instance != null)
			return;
	}

	RectTransform SpawnLevelball(GameInfo_Json levelInfo)
	{
		// Every visual state this method relies on is set again, because a pooled ball can carry
		// state from its last use.
		Transform spawnedTrans = PoolManager.Pools["PoolManager_Stage"].Spawn("Levelball");

		LevelBall levelball = spawnedTrans.gameObject.GetComponent<LevelBall>(); // 레벨볼 이미지를 스테이지의 배경으로 사용
		
		UnityEngine.UI.Button 	levelballButton = levelball.btnLevelBall;
		RectTransform rect = levelball.rectTransform;
		Text txt = levelball.txt;
		BetterOutline outline = levelball.outline;
		Animator animator = levelball.animator;

		// Hidden here and turned back on only for a starred hard level below.
		levelball.SetActiveHardLevelBottom(false);
		
		txt.text = (levelInfo.gid).ToString ();

		bool isHardLevel = Singleton<HardLevelManager>.Instance.IsHardLevel(levelInfo.gid);

		// The stage holding the user's level is (game_level - 1) / 15 + 1 in integer division:
		// level 31 gives 30 / 15 + 1 = 3. That level's ball gets the idle effect unless it has
		// just been cleared; a single field holds the effect so Refresh can despawn it.
		if (currentStageNumber == (Singleton<NetworkManager>.Instance.userInfo.game_level - 1) / 15 + 1
			&& ((Singleton<NetworkManager>.Instance.userInfo.game_level) == levelInfo.gid)
			&& GameGlobalData.isClearLevel == false)
		{
			idleFX = PoolManager.Pools["PoolManager_Stage"].Spawn("FX_LevelBallIdle");
			idleFX.SetParent(spawnedTrans);
			idleFX.localPosition = new Vector3(0, 0, 0);
		}

		// A ball is playable once the user's level has reached it and it lies within the game's
		// last level.
		if (Singleton<NetworkManager>.Instance.userInfo.game_level >= levelInfo.gid &&
		    levelInfo.gid <= GameGlobalData.GameMaxLevel)
		{
			// 이미지 세팅 + 클리어 레벨볼에서 별점 구해서 해당 별 이미지를 꽂아줌
			levelballButton.interactable = true;

			int starPoint = Singleton<GameDataManager>.Instance.GetStarPoint(levelInfo.gid);

			// A negative star point is treated like an unplayed level: plain NORMAL or HARD sprite
			// and no outline.
			if (starPoint >= 0)
			{
				// The current level, when just cleared, keeps the plain unplayed look instead of
				// showing stars.
				if (Singleton<NetworkManager>.Instance.userInfo.game_level.Equals(levelInfo.gid) && GameGlobalData.isClearLevel == true)
				{
					LevelBallType ballType = isHardLevel ? LevelBallType.HARD : LevelBallType.NORMAL;
					
					Vector2 vecOffset = ballType == LevelBallType.HARD ? new Vector2(0.0f, -6.5f) : Vector2.zero;
					
					levelball.SetLevelBallImage(Singleton<StageManager>.Instance.levelballSpriteList[(int)ballType], vecOffset);
					outline.enabled = false;
					outline.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
					outline.GetComponent<RectTransform>().offsetMax = new Vector2(outline.GetComponent<RectTransform>().offsetMax.x, -5f);
				}
				else
				{
					levelball.SetActiveHardLevelBottom(isHardLevel);
					
					// Star sprites start at list index 2, so a star point of 0 uses sprite 2 and 4
					// uses sprite 6; the outline is shifted and enlarged to frame them.
					levelball.SetLevelBallImage(Singleton<StageManager>.Instance.levelballSpriteList[starPoint+2], new Vector2(0.0f, 6.1f));
					outline.enabled = true;
					outline.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -15.2f);
					outline.GetComponent<RectTransform>().offsetMax = new Vector2(outline.GetComponent<RectTransform>().offsetMax.x, 17.2f);
					
					if (starPoint == 4)
						animator.gameObject.SetActive(true);	// 최대의 경우 외곽 아이들 시작
					else
						animator.gameObject.SetActive(false);
				}
			}
			else
			{
				LevelBallType ballType = isHardLevel ? LevelBallType.HARD : LevelBallType.NORMAL;
				
				Vector2 vecOffset = ballType == LevelBallType.HARD ? new Vector2(0.0f, -6.5f) : Vector2.zero;
				
				levelball.SetLevelBallImage(Singleton<StageManager>.Instance.levelballSpriteList[(int)ballType], vecOffset);
				outline.enabled = false;
				outline.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
				outline.GetComponent<RectTransform>().offsetMax = new Vector2(outline.GetComponent<RectTransform>().offsetMax.x, -5f);
			}
			
			// 버튼 이벤트 추가
			levelballButton.onClick.RemoveAllListeners();
			
			// Old listeners were removed just before this, because a reused ball would otherwise
			// start several levels per click. The lambda captures levelInfo, so each ball starts
			// its own level.
			levelballButton.onClick.AddListener(() =>
			                                    {
				Singleton<Lobby>.Instance.GameStart(levelInfo.gid, false, false);
				
				Singleton<NetworkManager>.Instance.GetLevelCollectData(levelInfo.gid);
			}
			                                    );
		}
		else
		{
			// A locked ball shows the HARD sprite for hard levels, otherwise LOCK, and its button
			// is disabled.
			LevelBallType ballType = Singleton<HardLevelManager>.Instance.IsHardLevel(levelInfo.gid) ? LevelBallType.HARD : LevelBallType.LOCK;
			
			Vector2 vecOffset = ballType == LevelBallType.HARD ? new Vector2(0.0f, -6.5f) : Vector2.zero;
			
			levelball.SetLevelBallImage(Singleton<StageManager>.Instance.levelballSpriteList[(int)ballType], vecOffset);
			outline.enabled = false;
			outline.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
			outline.GetComponent<RectTransform>().offsetMax = new Vector2(outline.GetComponent<RectTransform>().offsetMax.x, -5f);
			animator.gameObject.SetActive(false);
			levelballButton.interactable = false;
		}
		
		// 사진을 달아줌
		if (Singleton<FacebookManager>.Instance.isFBLogin)
		{
			if (Singleton<NetworkManager>.Instance.friendsList != null)
			{
				List<UserInfo_Jons> friendsInfoList = new List<UserInfo_Jons>();
				
				for (int i  = 0; i < Singleton<NetworkManager>.Instance.friendsList.Count; i ++)
				{
					// The friends shown at a ball are those, other than the user, whose current
					// level equals this ball's level.
					if (Singleton<NetworkManager>.Instance.friendsList[i].fb_uid != Singleton<NetworkManager>.Instance.userInfo.fb_uid)
					{
						if (Singleton<NetworkManager>.Instance.friendsList[i].game_level == levelInfo.gid)
						{
							friendsInfoList.Add(Singleton<NetworkManager>.Instance.friendsList[i]);
						}
					}
				}
				
				if (friendsInfoList.Count > 0)
				{
					for (int z = 0; z < friendsInfoList.Count; z ++)
					{
						if (friendsInfoList[z] != null)
						{
							Transform tempFriendsPicture = PoolManager.Pools["PoolManager_Stage"].Spawn("FriendPicture");
							
							// A friend with an empty or null id gets a default picture at the
							// centre, and the method returns at once, so friends after it get no
							// picture.
							if (friendsInfoList[z].fb_uid == string.Empty || friendsInfoList[z].fb_uid == null)
							{
								tempFriendsPicture.SetParent(spawnedTrans, false);
								tempFriendsPicture.localPosition = Vector3.zero;
								tempFriendsPicture.SetAsLastSibling();
								friendPicture.Add(tempFriendsPicture);
								return rect;
							}
							
							tempFriendsPicture.GetComponent<FriendsPicture>().uidString = friendsInfoList[z].fb_uid;
							tempFriendsPicture.GetComponent<FriendsPicture>().leagIdx = friendsInfoList[z].league_type;

							tempFriendsPicture.GetComponent<FriendsPicture>().SetUserImage();

							tempFriendsPicture.SetParent(spawnedTrans, false);
							// Pictures step 7 units diagonally per index, so the third friend (z =
							// 2) sits at (14, 14), and each new one is drawn on top.
							tempFriendsPicture.localPosition = new Vector3(7 * z, 7 * z, 0);
							tempFriendsPicture.SetAsLastSibling();

							// Tracked in friendPicture so the next Refresh returns it to the pool.
							friendPicture.Add(tempFriendsPicture);
						}
					}
				}
			}
		}

		return rect;
	}
	
	Transform CreateNPCPicture(Transform parent, int npcIndex)
	{
		// Unlike SpawnLevelball, this does not add the picture to friendPicture, so Refresh does
		// not despawn it.
		Transform tempFriendsPicture = PoolManager.Pools["PoolManager_Stage"].Spawn("FriendPicture");
		
		tempFriendsPicture.GetComponent<FriendsPicture>().SetNPCImage(npcIndex);
		tempFriendsPicture.SetParent(parent, false);
		
		tempFriendsPicture.localPosition = new Vector3(0f, 0f,0);
		tempFriendsPicture.SetAsLastSibling();

		return tempFriendsPicture;
	}
	
	/// <summary>
	/// 공백 레벨볼을 생성합니다.
	/// </summary>
	/// <param name="levelInfo">Level index.</param>
	RectTransform SpawnLevelball_Soon(int levelInfo)
	{
		Transform spawnedTrans = PoolManager.Pools["PoolManager_Stage"].Spawn("Levelball");
		
		LevelBall levelball = spawnedTrans.gameObject.GetComponent<LevelBall>(); // 레벨볼 이미지를 스테이지의 배경으로 사용
		
		UnityEngine.UI.Button 	levelballButton = levelball.btnLevelBall;
		RectTransform rect		= levelball.rectTransform;
		Text txt 				= levelball.txt;
		BetterOutline outline 	= levelball.outline;
		Animator animator		= levelball.animator;

		// The label shows the zero-based index plus one, so index 34 shows 35.
		txt.text = (levelInfo + 1).ToString ();
		levelball.SetLevelBallImage(Singleton<StageManager>.Instance.levelballSpriteList[0], Vector2.zero);
		outline.enabled = false;
		outline.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		outline.GetComponent<RectTransform>().offsetMax = new Vector2(outline.GetComponent<RectTransform>().offsetMax.x, -5f);
		animator.gameObject.SetActive(false);
		// The button is disabled but its listeners are not cleared, so no click handler runs on
		// this ball.
		levelballButton.interactable = false;

		return rect;
	}

	void ClearLandMark()
	{
		for ( int i = 0; i < 2; i++ )
		{
			if ( arySpawnedLandmarks[i] != null )
			{
				// After despawning, the landmark is put back under the pool's transform so it no
				// longer sits under a stage pivot; nulling the slot keeps a second call from
				// despawning it again.
				PoolManager.Pools["PoolManager_LandMark"].Despawn(arySpawnedLandmarks[i]);
				arySpawnedLandmarks[i].parent = PoolManager.Pools["PoolManager_LandMark"].transform;
				arySpawnedLandmarks[i] = null;
			}
		}
	}

	void SpawnLandMark()
	{
		int stagePosIndex = 0;

		int workStageNum = currentStageNumber;

		// The coming-soon stage has no landmarks.
		if ( currentStageNumber == GameGlobalData.GameMaxStage + 1 ) // 마지막 Stage
			return;

		// With integer division, offset is 24 / 5 * 5 = 20. Stages above 24 step back by 20 until
		// they reach 24 or below: stage 30 becomes 10, and stage 47 becomes 27, then 7. Because 20
		// is a multiple of 5, the wrapped stage keeps the same preset.
		while ( workStageNum > LAST_LANDMARK_STAGE )
		{
			int offset = LAST_LANDMARK_STAGE / STAGE_PRESET_COUNT * STAGE_PRESET_COUNT;

			workStageNum = workStageNum - offset;
		}
		
		for ( int i = 0; i < 2; i++ )
		{
			// Prefabs are named by wrapped stage and landmark number 1 or 2. A missing prefab is
			// skipped and its slot stays null, so a stage can have zero, one or two landmarks.
			string prefabName = string.Format ("FX_Stage{0}_Landmark{1}", workStageNum, i + 1);

			if ( PoolManager.Pools["PoolManager_LandMark"].prefabs.ContainsKey (prefabName) == false )
				continue;

			Transform tempLandMark = PoolManager.Pools["PoolManager_LandMark"].Spawn (prefabName);
			
			// The pivot index uses the real stage number: stage 7, landmark slot 1 gives 2 * 1 + 1
			// = 3.
			stagePosIndex = 2 * ((currentStageNumber - 1) % STAGE_PRESET_COUNT) + i;
			
			tempLandMark.transform.parent        = listPivots[stagePosIndex];
			tempLandMark.transform.localScale    = Vector3.one;
			tempLandMark.transform.localPosition = Vector3.zero; 

			arySpawnedLandmarks[i] = tempLandMark;
		}
	}
}
