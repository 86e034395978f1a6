/*
 * Builds and shows a reward preview popup from the NetworkManager's treasure box reward list.
 * InitPopup picks the reward entry with gid 5 when showIndex is 0 and gid 10 otherwise. It counts
 * that entry's nonzero reward slots and lays out that many item views in a fixed pattern, each
 * with an icon from getIconImage and a quantity or minutes label. ShowPopup runs InitPopup before
 * the show tween. StartClose records the treasure level and queues entry 51 in POPUP_DEFINE before
 * closing, while Close only closes; both end in TweenCompClose, which drops the lobby blocker only
 * when POPUP_DEFINE is empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class TreasureRewardInfoPopup : PopupSingleton<TreasureRewardInfoPopup>
{
	public GameObject Switch;
	public GameObject Main;
	/// <summary>
	/// Item views indexed 0 to 4, and ObjImg and ObjText use the same indices. All three arrays
	/// need at least five entries for the five-reward layout. Index 2 is also the single centered
	/// view.
	/// </summary>
	public GameObject[] Objx;
	public Image[] ObjImg;
	public Text[] ObjText;
	
	/// <summary>
	/// True from the start of a show or close tween until its callback runs; ShowPopup, StartClose
	/// and Close return early while it is set.
	/// </summary>
	private bool isTween;
	
	/// <summary>
	/// InitPopup activates ItemShowFx2 only; ItemShowFx1 is not touched in this class.
	/// </summary>
	public GameObject ItemShowFx1;
	public GameObject ItemShowFx2;
	public Image itemImage1;
	public Image itemImage2;
	/// <summary>
	/// Index 0 is used when showIndex is 0, and index 1 for any other showIndex.
	/// </summary>
	public Sprite[] ItemImages;
	/// <summary>
	/// Any value other than 0, including the default 2, takes the gid 10 branch.
	/// </summary>
	public int showIndex = 2;	//0 이면 GID가 5,  1 이면은 GID가 10

	protected TreasureRewardInfoPopup(){}

	/// <summary>
	/// Maps a reward id to an icon. Ids 1 to 11 and 13 read TreasureRewardIconImage[idx - 1], so id
	/// 13 reads index 12. Id 15 reads index 11. Any other id, such as 0, 12 or 14, returns null.
	/// </summary>
	Sprite getIconImage(int idx){
		Sprite myImage = null;
		if (idx == 1) {
			myImage = Singleton<ImageManager>.Instance.TreasureRewardIconImage [idx - 1];
		} else if (idx == 2) {
			myImage = Singleton<ImageManager>.Instance.TreasureRewardIconImage [idx - 1];
		} else if (idx == 3) {
			myImage = Singleton<ImageManager>.Instance.TreasureRewardIconImage [idx - 1];
		} else if (idx == 4) {
			myImage = Singleton<ImageManager>.Instance.TreasureRewardIconImage [idx - 1];
		} else if (idx == 5) {
			myImage = Singleton<ImageManager>.Instance.TreasureRewardIconImage [idx - 1];
		} else if (idx == 6) {
			myImage = Singleton<ImageManager>.Instance.TreasureRewardIconImage [idx - 1];
		} else if (idx == 7) {
			myImage = Singleton<ImageManager>.Instance.TreasureRewardIconImage [idx - 1];
		} else if (idx == 8) {
			myImage = Singleton<ImageManager>.Instance.TreasureRewardIconImage [idx - 1];
		} else if (idx == 9) {
			myImage = Singleton<ImageManager>.Instance.TreasureRewardIconImage [idx - 1];
		} else if (idx == 10) {
			myImage = Singleton<ImageManager>.Instance.TreasureRewardIconImage [idx - 1];
		} else if (idx == 11) {
			myImage = Singleton<ImageManager>.Instance.TreasureRewardIconImage [idx - 1];
		}
		else if(idx == 13){
			myImage = Singleton<ImageManager>.Instance.TreasureRewardIconImage[idx-1];
		}
		else if(idx == 15){
			// Id 15 is the one case not read at idx - 1; it reads index 11, the slot that id 12
			// would use under that rule.
			myImage = Singleton<ImageManager>.Instance.TreasureRewardIconImage[11];
		}
		return myImage;
	}
	
	private void InitPopup(){
		// Every view starts hidden, so views from an earlier, larger layout do not stay on screen.
		// If no matching entry exists or its count is 0, no item view is shown.
		for (int i = 0; i < Objx.Length; i++) {
			Objx [i].SetActive (false);
		}
		// Counts the nonzero slots among reward_1 to reward_5. The layouts below read slots from
		// reward_1 upward, so a count of 3 shows reward_1, reward_2 and reward_3 whichever three
		// slots were nonzero.
		int count = 0;
		TreasureRewardsInfo info = null;
		if (showIndex == 0) {
			// List Find returns the first entry with gid 5, or null when none matches; null skips
			// the whole layout.
			info = Singleton<NetworkManager> .Instance .tBoxRewardList .Find (delegate(TreasureRewardsInfo Item) {
				return Item.gid == 5;
			} );
			if (info != null) {
				if (info.reward_1 != 0) {
					count++;
				}

				if (info.reward_2 != 0) {
					count++;
				}

				if (info.reward_3 != 0) {
					count++;
				}

				if (info.reward_4 != 0) {
					count++;
				}

				if (info.reward_5 != 0) {
					count++;
				}

				// One reward: reward_1 goes in view 2, placed near the center at (-9.9, -120).
				if (count == 1) {
					Objx [2].SetActive (true);
					ObjImg [2].sprite = getIconImage (info.reward_1);
					// Reward ids 11 and 13 are shown as minutes: the amount is divided by 60 with
					// integer division, dropping the remainder, so 150 gives "2min". Any other id
					// shows a count such as "x3".
					if (info.reward_1 == 11 || info.reward_1 == 13) {
						ObjText [2].text = ((int)(info.reward_1_num) / (int)(60)).ToString () + "min";
					} else {
						ObjText [2].text = "x" + info.reward_1_num.ToString ();
					}

					Objx [2].GetComponent<RectTransform> ().anchoredPosition = new Vector2 (-9.9f, -120.0f);
				} else if (count == 2) {
					
					Objx [1].SetActive (true);
					ObjImg [1].sprite = getIconImage (info.reward_1);

					if (info.reward_1 == 11 || info.reward_1 == 13) {
						ObjText [1].text = ((int)(info.reward_1_num) / (int)(60)).ToString () + "min";
					} else {
						ObjText [1].text = "x" + info.reward_1_num.ToString ();
					}

					Objx [3].SetActive (true);
					ObjImg [3].sprite = getIconImage (info.reward_2);

					if (info.reward_2 == 11 || info.reward_2 == 13) {
						ObjText [3].text = ((int)(info.reward_2_num) / (int)(60)).ToString () + "min";
					} else {
						ObjText [3].text = "x" + info.reward_2_num.ToString ();
					}


					Objx [1].GetComponent<RectTransform> ().anchoredPosition = new Vector2 (-76.0f, -121.0f);
					Objx [3].GetComponent<RectTransform> ().anchoredPosition = new Vector2 (54.6f, -121.0f);

				} else if (count == 3) {
					// Three rewards in a row: view 1 holds reward_1 on the left (x -130), view 2
					// holds reward_3 in the middle (x -9) and view 3 holds reward_2 on the right
					// (x 110). This places reward_3 between the first two.
					Objx [1].SetActive (true);
					ObjImg [1].sprite = getIconImage (info.reward_1);
					if (info.reward_1 == 11 || info.reward_1 == 13) {
						ObjText [1].text = ((int)(info.reward_1_num) / (int)(60)).ToString () + "min" ;
					} else {
						ObjText [1].text = "x" + info.reward_1_num.ToString ();
					}

					Objx [2].SetActive (true);
					ObjImg [2].sprite = getIconImage (info.reward_3);
					if (info.reward_3 == 11 || info.reward_3 == 13) {
						ObjText [2].text = ((int)(info.reward_3_num) / (int)(60)).ToString () + "min" ;
					} else {
						ObjText [2].text = "x" + info.reward_3_num.ToString ();
					}

					Objx [3].SetActive (true);
					ObjImg [3].sprite = getIconImage (info.reward_2);
					if (info.reward_2 == 11 || info.reward_2 == 13) {
						ObjText [3].text = ((int)(info.reward_2_num) / (int)(60)).ToString () + "min" ;
					} else {
						ObjText [3].text = "x" + info.reward_2_num.ToString ();
					}


					Objx [1].GetComponent<RectTransform> ().anchoredPosition = new Vector2 (-130.0f, -119.0f);
					Objx [2].GetComponent<RectTransform> ().anchoredPosition = new Vector2 (-9.0f, -119.0f);
					Objx [3].GetComponent<RectTransform> ().anchoredPosition = new Vector2 (110.0f, -119.0f);
				} else if (count == 4) {
					// Four rewards in a 2 by 2 grid with rows at y -77 and -167 and columns at x
					// -60 and 44. Reward_4 is top left in view 0, reward_1 top right in view 1,
					// reward_3 bottom left in view 2 and reward_2 bottom right in view 3.
					Objx [1].SetActive (true);
					ObjImg [1].sprite = getIconImage (info.reward_1);
					if (info.reward_1 == 11 || info.reward_1 == 13) {
						ObjText [1].text = ((int)(info.reward_1_num) / (int)(60)).ToString () + "min" ;
					} else {
						ObjText [1].text = "x" + info.reward_1_num.ToString ();
					}

					Objx [2].SetActive (true);
					ObjImg [2].sprite = getIconImage (info.reward_3);
					if (info.reward_3 == 11 || info.reward_3 == 13) {
						ObjText [2].text = ((int)(info.reward_3_num) / (int)(60)).ToString () + "min" ;
					} else {
						ObjText [2].text = "x" + info.reward_3_num.ToString ();
					}

					Objx [3].SetActive (true);
					ObjImg [3].sprite = getIconImage (info.reward_2);
					if (info.reward_2 == 11 || info.reward_2 == 13) {
						ObjText [3].text = ((int)(info.reward_2_num) / (int)(60)).ToString () + "min" ;
					} else {
						ObjText [3].text = "x" + info.reward_2_num.ToString ();
					}

					Objx [0].SetActive (true);
					ObjImg [0].sprite = getIconImage (info.reward_4);
					if (info.reward_4 == 11 || info.reward_4 == 13) {
						ObjText [0].text = ((int)(info.reward_4_num) / (int)(60)).ToString () + "min" ;
					} else {
						ObjText [0].text = "x" + info.reward_4_num.ToString ();
					}

					Objx [0].GetComponent<RectTransform> ().anchoredPosition = new Vector2 (-60.0f, -77.0f);
					Objx [1].GetComponent<RectTransform> ().anchoredPosition = new Vector2 (44.0f, -77.0f);
					Objx [2].GetComponent<RectTransform> ().anchoredPosition = new Vector2 (-60.0f, -167.0f);
					Objx [3].GetComponent<RectTransform> ().anchoredPosition = new Vector2 (44.0f, -167.0f);
				} else if (count == 5) {

					// Five rewards: a top row at y -77 with reward_4, reward_1 and reward_3 in
					// views 0 to 2 at x -112, -9 and 92. A bottom row at y -167 holds reward_2 in
					// view 3 at x -60 and reward_5 in view 4 at x 44.
					Objx [1].SetActive (true);
					ObjImg [1].sprite = getIconImage (info.reward_1);
					if (info.reward_1 == 11 || info.reward_1 == 13) {
						ObjText [1].text = ((int)(info.reward_1_num) / (int)(60)).ToString () + "min" ;
					} else {
						ObjText [1].text = "x" + info.reward_1_num.ToString ();
					}

					Objx [2].SetActive (true);
					ObjImg [2].sprite = getIconImage (info.reward_3);
					if (info.reward_3 == 11 || info.reward_3 == 13) {
						ObjText [2].text = ((int)(info.reward_3_num) / (int)(60)).ToString () + "min" ;
					} else {
						ObjText [2].text = "x" + info.reward_3_num.ToString ();
					}

					Objx [3].SetActive (true);
					ObjImg [3].sprite = getIconImage (info.reward_2);
					if (info.reward_2 == 11 || info.reward_2 == 13) {
						ObjText [3].text = ((int)(info.reward_2_num) / (int)(60)).ToString () + "min" ;
					} else {
						ObjText [3].text = "x" + info.reward_2_num.ToString ();
					}

					Objx [0].SetActive (true);
					ObjImg [0].sprite = getIconImage (info.reward_4);
					if (info.reward_4 == 11 || info.reward_4 == 13) {
						ObjText [0].text = ((int)(info.reward_4_num) / (int)(60)).ToString () + "min" ;
					} else {
						ObjText [0].text = "x" + info.reward_4_num.ToString ();
					}

					Objx [4].SetActive (true);
					ObjImg [4].sprite = getIconImage (info.reward_5);
					if (info.reward_5 == 11 || info.reward_5 == 13) {
						ObjText [4].text = ((int)(info.reward_5_num) / (int)(60)).ToString () + "min" ;
					} else {
						ObjText [4].text = "x" + info.reward_5_num.ToString ();
					}

					Objx [0].GetComponent<RectTransform> ().anchoredPosition = new Vector2 (-112.0f, -77.0f);
					Objx [1].GetComponent<RectTransform> ().anchoredPosition = new Vector2 (-9.0f, -77.0f);
					Objx [2].GetComponent<RectTransform> ().anchoredPosition = new Vector2 (92.0f, -77.0f);
					Objx [3].GetComponent<RectTransform> ().anchoredPosition = new Vector2 (-60.0f, -167.0f);
					Objx [4].GetComponent<RectTransform> ().anchoredPosition = new Vector2 (44.0f, -167.0f);
			
				}
			}
		}else{
			// Every showIndex other than 0 looks up gid 10. The code from here repeats the gid 5
			// branch step for step, with the same views and positions for each count.
			info = Singleton<NetworkManager> .Instance .tBoxRewardList .Find (delegate(TreasureRewardsInfo Item) {
				return Item.gid == 10;
			} );
			if (info != null) {
				if (info.reward_1 != 0) {
					count++;
				}

				if (info.reward_2 != 0) {
					count++;
				}

				if (info.reward_3 != 0) {
					count++;
				}

				if (info.reward_4 != 0) {
					count++;
				}

				if (info.reward_5 != 0) {
					count++;
				}
				// Logs the slot count in this branch only; the gid 5 branch does not log.
				Debug.Log ("cc : " + count);
				if (count == 1) {
					Objx [2].SetActive (true);
					ObjImg [2].sprite = getIconImage (info.reward_1);
					if (info.reward_1 == 11 || info.reward_1 == 13) {
						ObjText [2].text = ((int)(info.reward_1_num) / (int)(60)).ToString () + "min";
					} else {
						ObjText [2].text = "x" + info.reward_1_num.ToString ();
					}

					Objx [2].GetComponent<RectTransform> ().anchoredPosition = new Vector2 (-9.9f, -120.0f);
				} else if (count == 2) {

					Objx [1].SetActive (true);
					ObjImg [1].sprite = getIconImage (info.reward_1);

					if (info.reward_1 == 11 || info.reward_1 == 13) {
						ObjText [1].text = ((int)(info.reward_1_num) / (int)(60)).ToString () + "min";
					} else {
						ObjText [1].text = "x" + info.reward_1_num.ToString ();
					}

					Objx [3].SetActive (true);
					ObjImg [3].sprite = getIconImage (info.reward_2);

					if (info.reward_2 == 11 || info.reward_2 == 13) {
						ObjText [3].text = ((int)(info.reward_2_num) / (int)(60)).ToString () + "min";
					} else {
						ObjText [3].text = "x" + info.reward_2_num.ToString ();
					}


					Objx [1].GetComponent<RectTransform> ().anchoredPosition = new Vector2 (-76.0f, -121.0f);
					Objx [3].GetComponent<RectTransform> ().anchoredPosition = new Vector2 (54.6f, -121.0f);

				} else if (count == 3) {
					Objx [1].SetActive (true);
					ObjImg [1].sprite = getIconImage (info.reward_1);
					if (info.reward_1 == 11 || info.reward_1 == 13) {
						ObjText [1].text = ((int)(info.reward_1_num) / (int)(60)).ToString () + "min" ;
					} else {
						ObjText [1].text = "x" + info.reward_1_num.ToString ();
					}

					Objx [2].SetActive (true);
					ObjImg [2].sprite = getIconImage (info.reward_3);
					if (info.reward_3 == 11 || info.reward_3 == 13) {
						ObjText [2].text = ((int)(info.reward_3_num) / (int)(60)).ToString () + "min" ;
					} else {
						ObjText [2].text = "x" + info.reward_3_num.ToString ();
					}

					Objx [3].SetActive (true);
					ObjImg [3].sprite = getIconImage (info.reward_2);
					if (info.reward_2 == 11 || info.reward_2 == 13) {
						ObjText [3].text = ((int)(info.reward_2_num) / (int)(60)).ToString () + "min" ;
					} else {
						ObjText [3].text = "x" + info.reward_2_num.ToString ();
					}


					Objx [1].GetComponent<RectTransform> ().anchoredPosition = new Vector2 (-130.0f, -119.0f);
					Objx [2].GetComponent<RectTransform> ().anchoredPosition = new Vector2 (-9.0f, -119.0f);
					Objx [3].GetComponent<RectTransform> ().anchoredPosition = new Vector2 (110.0f, -119.0f);
				} else if (count == 4) {
					Objx [1].SetActive (true);
					ObjImg [1].sprite = getIconImage (info.reward_1);
					if (info.reward_1 == 11 || info.reward_1 == 13) {
						ObjText [1].text = ((int)(info.reward_1_num) / (int)(60)).ToString () + "min" ;
					} else {
						ObjText [1].text = "x" + info.reward_1_num.ToString ();
					}

					Objx [2].SetActive (true);
					ObjImg [2].sprite = getIconImage (info.reward_3);
					if (info.reward_3 == 11 || info.reward_3 == 13) {
						ObjText [2].text = ((int)(info.reward_3_num) / (int)(60)).ToString () + "min" ;
					} else {
						ObjText [2].text = "x" + info.reward_3_num.ToString ();
					}

					Objx [3].SetActive (true);
					ObjImg [3].sprite = getIconImage (info.reward_2);
					if (info.reward_2 == 11 || info.reward_2 == 13) {
						ObjText [3].text = ((int)(info.reward_2_num) / (int)(60)).ToString () + "min" ;
					} else {
						ObjText [3].text = "x" + info.reward_2_num.ToString ();
					}

					Objx [0].SetActive (true);
					ObjImg [0].sprite = getIconImage (info.reward_4);
					if (info.reward_4 == 11 || info.reward_4 == 13) {
						ObjText [0].text = ((int)(info.reward_4_num) / (int)(60)).ToString () + "min" ;
					} else {
						ObjText [0].text = "x" + info.reward_4_num.ToString ();
					}

					Objx [0].GetComponent<RectTransform> ().anchoredPosition = new Vector2 (-60.0f, -77.0f);
					Objx [1].GetComponent<RectTransform> ().anchoredPosition = new Vector2 (44.0f, -77.0f);
					Objx [2].GetComponent<RectTransform> ().anchoredPosition = new Vector2 (-60.0f, -167.0f);
					Objx [3].GetComponent<RectTransform> ().anchoredPosition = new Vector2 (44.0f, -167.0f);
				} else if (count == 5) {

					Objx [1].SetActive (true);
					ObjImg [1].sprite = getIconImage (info.reward_1);
					if (info.reward_1 == 11 || info.reward_1 == 13) {
						ObjText [1].text = ((int)(info.reward_1_num) / (int)(60)).ToString () + "min" ;
					} else {
						ObjText [1].text = "x" + info.reward_1_num.ToString ();
					}

					Objx [2].SetActive (true);
					ObjImg [2].sprite = getIconImage (info.reward_3);
					if (info.reward_3 == 11 || info.reward_3 == 13) {
						ObjText [2].text = ((int)(info.reward_3_num) / (int)(60)).ToString () + "min" ;
					} else {
						ObjText [2].text = "x" + info.reward_3_num.ToString ();
					}

					Objx [3].SetActive (true);
					ObjImg [3].sprite = getIconImage (info.reward_2);
					if (info.reward_2 == 11 || info.reward_2 == 13) {
						ObjText [3].text = ((int)(info.reward_2_num) / (int)(60)).ToString () + "min" ;
					} else {
						ObjText [3].text = "x" + info.reward_2_num.ToString ();
					}

					Objx [0].SetActive (true);
					ObjImg [0].sprite = getIconImage (info.reward_4);
					if (info.reward_4 == 11 || info.reward_4 == 13) {
						ObjText [0].text = ((int)(info.reward_4_num) / (int)(60)).ToString () + "min" ;
					} else {
						ObjText [0].text = "x" + info.reward_4_num.ToString ();
					}

					Objx [4].SetActive (true);
					ObjImg [4].sprite = getIconImage (info.reward_5);
					if (info.reward_5 == 11 || info.reward_5 == 13) {
						ObjText [4].text = ((int)(info.reward_5_num) / (int)(60)).ToString () + "min" ;
					} else {
						ObjText [4].text = "x" + info.reward_5_num.ToString ();
					}

					Objx [0].GetComponent<RectTransform> ().anchoredPosition = new Vector2 (-112.0f, -77.0f);
					Objx [1].GetComponent<RectTransform> ().anchoredPosition = new Vector2 (-9.0f, -77.0f);
					Objx [2].GetComponent<RectTransform> ().anchoredPosition = new Vector2 (92.0f, -77.0f);
					Objx [3].GetComponent<RectTransform> ().anchoredPosition = new Vector2 (-60.0f, -167.0f);
					Objx [4].GetComponent<RectTransform> ().anchoredPosition = new Vector2 (44.0f, -167.0f);

				}
			}
		}



		// Both item images get the same sprite, chosen by the same showIndex test as the reward
		// lookup.
		if (showIndex == 0) {
			itemImage1.sprite = ItemImages [0];
			itemImage2.sprite = ItemImages [0];
		} else {
			itemImage1.sprite = ItemImages [1];
			itemImage2.sprite = ItemImages [1];
		}
		ItemShowFx2.SetActive (true);
	}
	
	public void ShowPopup()
	{
		// Ignored while a tween runs. InitPopup runs before Switch is activated, so the layout is
		// set when the popup appears.
		if(isTween)
			return;
		
		Lobby main = Singleton<Lobby>.Instance;
		main.PopupBlocker.SetActive(true);
	
		InitPopup();
		
		isTween = true;
		Switch.SetActive(true);
		// Set before the tween starts; TweenCompClose resets it to 0.
		POPUP_DEFINE.POPUP_STATE = 55;
		GetComponent<PopupTween>().ShowPopup(TweenComp);
	}
	
	/// <summary>
	/// Callback for the show tween; clearing isTween lets StartClose or Close run.
	/// </summary>
	public void TweenComp()
	{
		isTween = false;
		
	}
	/// <summary>
	/// Stores the user's game_level_tbox as NowPlayTreasureLevel and queues entry 51 in
	/// POPUP_DEFINE before tweening out. The entry is therefore already queued when TweenCompClose
	/// checks IsEmpty. Both steps are skipped while a tween runs.
	/// </summary>
	public void StartClose()
	{
		if(isTween)
			return;
		GameGlobalData.NowPlayTreasureLevel = Singleton<NetworkManager>.Instance.userInfo.game_level_tbox;
		POPUP_DEFINE.Add (51);
		isTween = true;
		GetComponent<PopupTween>().ClosePopup(TweenCompClose);
	
	}
	/// <summary>
	/// Same close path, without touching the level or the queue.
	/// </summary>
	public void Close()
	{
		if(isTween)
			return;
		
		isTween = true;
		GetComponent<PopupTween>().ClosePopup(TweenCompClose);
	}
	
	/// <summary>
	/// Shared by StartClose and Close. The lobby blocker stays up while POPUP_DEFINE holds any
	/// entry.
	/// </summary>
	public void TweenCompClose()
	{
		isTween = false;
		Switch.SetActive(false);
		POPUP_DEFINE.POPUP_STATE = 0;
		
		if(POPUP_DEFINE.IsEmpty())
		{
			Lobby main = Singleton<Lobby>.Instance;
			main.PopupBlocker.SetActive(false);
		}
	}
	
}
