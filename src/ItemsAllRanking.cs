/*
 * Fills one ranking row from a single entry. SetItem resets the row and checks whether the entry
 * is the local player by comparing ca_uid with the network user. It then sets the medal, league
 * icon, name, frame sprite and either the world or the friends frame with level, champion or
 * trophy values. Pictures come from NetworkManager's userPictureDictionary cache or are fetched
 * through CheckCorrectPhoto, whose callback checks that the row still shows the same fb_uid,
 * because the scroll view reuses rows. A successful send-life request switches the button to the
 * check mark and reports to RankingPopup.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemsAllRanking : MonoBehaviour
{
	[Header("WORLD")]
	public GameObject frameWorld;
	public Text txtName_world;
	public Text txtLevel_world;
	public Text txtTrophy_world;
	public Text txtChamp_world;
	public Text txtChampLevel_world;
	public GameObject worldTrophy;
	public GameObject worldLevel;
	public GameObject worldIconGold;
	public GameObject worldIconCrystal;
	public GameObject worldChampLeague;
	
	[Header("Friends")]
	public GameObject frameFriends;
	public Text txtName_friends;
	public Text txtLevel_friends;
	public Text txtTrophy_friends;
	public GameObject friendsTrophy;
	public GameObject friendsLevel;
	public GameObject friendsIconGold;
	public GameObject friendsIconCrystal;
	
	[Header("Common")]
	public Text TextRankNo;
	public RawImage imageProfile;
	public GameObject buttonSend;
	public Color playerNameColor;
	public Color othersNameColor;
	public GameObject CheckObj;
	public Image userFrameImage;

	[HideInInspector] public int ranking;
	/// <summary>
	/// Identifies the shown entry: ViewRankingTab matches it against the player and in
	/// UpdateLifeButton, and the send-life request sends it.
	/// </summary>
	[HideInInspector] public string ca_uid;
	/// <summary>
	/// Kept so a late picture download can tell whether this row has since been filled with another
	/// user.
	/// </summary>
	[HideInInspector] public string fb_uid;

	// medal icon
	public GameObject[] ObjsMedalIcons = new GameObject[3];
	
	// League Icon
	public GameObject[] ObjLeagueIcons = new GameObject[4];
	
	public void SetItem(RankingPopup.MainState mainState, RankingPopup.SubState subState, int rank, string _fbUID, string name, int point,
		int sendAble, string _caUID, int champPoint)
	{
		ranking = rank;
		imageProfile.texture = Singleton<ImageManager>.Instance.textureDefaultPic;
		
		if(buttonSend)
			buttonSend.SetActive(false);
		
		if(CheckObj)
			CheckObj.SetActive(false);
		
		fb_uid = _fbUID;
		ca_uid = _caUID;

		bool isMyInfo = false;
		// The player's own row gets the highlight colour and frame sprite 1; every other row gets
		// frame sprite 0 and a send or check state.
		if (ca_uid == Singleton<NetworkManager>.Instance.userInfo.ca_uid)
		{
			if(buttonSend)
				buttonSend.SetActive(false);

			txtName_friends.color = playerNameColor;
			txtName_world.color = playerNameColor;
			userFrameImage.sprite = Singleton<ImageManager>.Instance.userFrameImage[1];
			isMyInfo = true;
		}
		else
		{
			// ViewRankingTab passes life_remain_time here, so a value of 0 shows the send button
			// and any other value shows the check mark.
			if (sendAble == 0)
			{
				buttonSend.SetActive(true);
				CheckObj.SetActive(false);
			}
			else
			{
				buttonSend.SetActive(false);
				CheckObj.SetActive(true);
			}
			
			txtName_friends.color = othersNameColor;
			txtName_world.color = othersNameColor;
			userFrameImage.sprite = Singleton<ImageManager>.Instance.userFrameImage[0];
		}

		// ranking no
		TextRankNo.text = rank.ToString();
		
		// medalType : 0 = gold, 1 = silver, 2 = bronze
		if (rank <= 3)
		{
			// Ranks 1 to 3 light exactly one medal at index rank - 1 (rank 2 lights index 1); a
			// rank of 0 or below also enters this branch and leaves every medal off.
			for (int i=0; i<ObjsMedalIcons.Length; i++)
			{
				if (rank - 1 == i)
					ObjsMedalIcons[i].SetActive(true);
				else
					ObjsMedalIcons[i].SetActive(false);
			}
		}
		else
		{
			for (int i = 0; i < ObjsMedalIcons.Length; i++)
				ObjsMedalIcons[i].SetActive(false);
		}
		
		// League type
		ObjLeagueIcons[0].SetActive(false);
		// All four icons are cleared before the check below, so a reused row never keeps the
		// previous entry's league icon.
		ObjLeagueIcons[1].SetActive(false);
		ObjLeagueIcons[2].SetActive(false);
		ObjLeagueIcons[3].SetActive(false);
		
		// An icon shows only when the device is online, leagues are included, the player has
		// reached leagueStartLevel and this ca_uid is in friendsList with league_type above 0;
		// types 1 to 4 map to icons 0 to 3, and any other value shows none.
		if (Application.internetReachability != NetworkReachability.NotReachable && Singleton<NetworkManager>.Instance.includeLeague && 
		    Singleton<NetworkManager>.Instance.userInfo.game_level >= GameGlobalData.leagueStartLevel &&
		    Singleton<NetworkManager>.Instance.friendsList.Find(Item => Item.ca_uid == ca_uid) != null&&
		    Singleton<NetworkManager>.Instance.friendsList.Find(Item => Item.ca_uid == ca_uid).league_type > 0)
		{
			switch (Singleton<NetworkManager>.Instance.friendsList.Find(Item => Item.ca_uid == ca_uid).league_type)
			{
				case 1:	ObjLeagueIcons[0].SetActive(true);				break;
				case 2:	ObjLeagueIcons[1].SetActive(true);				break;
				case 3:	ObjLeagueIcons[2].SetActive(true);				break;
				case 4:	ObjLeagueIcons[3].SetActive(true);				break;
			}
		}
		
		// userName
		var name_ = name;
		
		// An empty name falls back to a fixed prefix followed by ca_uid.
		if (string.IsNullOrEmpty(name_))
			name_ = string.Format("milo{0}", ca_uid);

		// The player's own row uses the same generated name whenever Facebook is not logged in,
		// even if a name was passed.
		if (isMyInfo && !Singleton<FacebookManager>.Instance.isFBLogin)
			name_ = string.Format("milo{0}", ca_uid);
		
		txtName_world.text = name_;
		txtName_friends.text = name_;
		
		// Exactly one frame is active: WORLD shows frameWorld, and any other main state shows
		// frameFriends.
		frameWorld.SetActive(mainState == RankingPopup.MainState.WORLD);
		frameFriends.SetActive(mainState != RankingPopup.MainState.WORLD);

		// For LEVEL, point is a level; for any other sub-state it is a trophy value, and the gold
		// or crystal icon is chosen to match.
		if (subState == RankingPopup.SubState.LEVEL)
		{
			if (mainState == RankingPopup.MainState.WORLD)
			{
				txtLevel_world.text = point.ToString();
				worldTrophy.SetActive(false);
				// A champPoint of -1 shows the plain level box. Any other value shows the champion
				// box instead: champPoint 5 and point 300 put 5 in txtChamp_world and 300 in
				// txtChampLevel_world.
				worldChampLeague.SetActive(champPoint != -1);
				worldLevel.SetActive(champPoint == -1);
				
				if (champPoint != -1)
				{
					txtChamp_world.text = champPoint.ToString();
					txtChampLevel_world.text = point.ToString();
				}
			}
			else
			{
				friendsLevel.SetActive(true);
				friendsTrophy.SetActive(false);
				txtLevel_friends.text = point.ToString();
			}
		}
		else
		{
			if (mainState == RankingPopup.MainState.WORLD)
			{
				worldLevel.SetActive(false);
				worldChampLeague.SetActive(false);
				worldTrophy.SetActive(true);
				worldIconGold.SetActive(subState == RankingPopup.SubState.GOLD);
				worldIconCrystal.SetActive(subState == RankingPopup.SubState.CRYSTAL);
				txtTrophy_world.text = point.ToString();
			}
			else
			{
				friendsLevel.SetActive(false);
				friendsTrophy.SetActive(true);
                friendsIconGold.SetActive(subState == RankingPopup.SubState.GOLD);
                friendsIconCrystal.SetActive(subState == RankingPopup.SubState.CRYSTAL);
				txtTrophy_friends.text = point.ToString();
			}
		}

		// The player's own picture loads only while logged in to Facebook; other entries load
		// whenever they have an fb_uid. A cached texture is used at once; otherwise the default
		// picture set at the top stays until the download returns.
		if (isMyInfo)
		{
			if (!string.IsNullOrEmpty(fb_uid) && Singleton<FacebookManager>.Instance.isFBLogin)
			{
				if (Singleton<NetworkManager>.Instance.userPictureDictionary.ContainsKey(fb_uid))
				{
					imageProfile.texture = Singleton<NetworkManager>.Instance.userPictureDictionary[fb_uid];
				}
				else
				{
					CheckCorrectPhoto(fb_uid);
				}
			}
		}
		else
		{
			if (!string.IsNullOrEmpty(fb_uid))
			{
				if (Singleton<NetworkManager>.Instance.userPictureDictionary.ContainsKey(fb_uid))
				{
					imageProfile.texture = Singleton<NetworkManager>.Instance.userPictureDictionary[fb_uid];
				}
				else
				{
					CheckCorrectPhoto(fb_uid);
				}
			}
		}
	}

	/// <summary>
	/// The callback applies and caches the texture through SetPhoto only if the row still holds
	/// reqFB_UID. Otherwise it only caches the texture under reqFB_UID, so a late download never
	/// replaces another user's picture.
	/// </summary>
	private void CheckCorrectPhoto(string reqFB_UID)
	{
		Singleton<NetworkManager>.Instance.GetImage(fb_uid, (texture) =>
		{
			if (fb_uid == reqFB_UID)
			{
				SetPhoto(texture);
			}
			else
			{
				if (!Singleton<NetworkManager>.Instance.userPictureDictionary.ContainsKey(reqFB_UID))
				{
					Singleton<NetworkManager>.Instance.userPictureDictionary.Add(reqFB_UID, texture);
				}
			}
		});
	}

	/// <summary>
	/// Returns early if the RawImage is gone. The ContainsKey check keeps Dictionary.Add from
	/// throwing when two rows download the same picture.
	/// </summary>
	private void SetPhoto(Texture2D texture)
	{
		if(imageProfile == null)
			return;
		
		imageProfile.texture = texture;
		
		if (!Singleton<NetworkManager>.Instance.userPictureDictionary.ContainsKey(fb_uid))
		{
			Singleton<NetworkManager>.Instance.userPictureDictionary.Add(fb_uid, texture);
		}
	}

	/// <summary>
	/// The result goes to SuccessSendLife, which runs only as the success callback.
	/// </summary>
	public void OnPressSendLifeButton()
	{
		Singleton<NetworkManager>.Instance.LifeSendNetwork(ca_uid, SuccessSendLife);
	}

	/// <summary>
	/// Shows the sent state, writes 12000 into the cached friend's life_remain_time when that
	/// friend is found, and passes ca_uid and the same 12000 to RankingPopup.OnSendLifeSuccess.
	/// </summary>
	private void SuccessSendLife()
	{
		buttonSend.SetActive(false);
		CheckObj.SetActive(true);
		
		var friend = Singleton<NetworkManager>.Instance.friendsList.Find(Item => Item.ca_uid == ca_uid);
		if (friend != null)
			friend.life_remain_time = 12000;
		PopupSingleton<RankingPopup>.Instance.OnSendLifeSuccess(ca_uid, 12000);
	}

	/// <summary>
	/// ViewRankingTab.UpdateLifeButton calls this to show the sent state without a network call.
	/// </summary>
	public void SetLifeSended()
	{
		buttonSend.SetActive(false);
		CheckObj.SetActive(true);
	}
}
