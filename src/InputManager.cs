/*
 * Turns pointer input on the hex board into block swaps and in-game item uses, and plays the timed
 * effects for each item. Update runs every frame. In tutorial mode it accepts presses only on the
 * tutorial's positions. Otherwise it sends the pointer to the punch gun, net gun or dart
 * drag-and-release handlers when that item's button flag is set, or to the press-then-drag swap
 * check. The Use*Item methods raise isItemActive, spawn pooled effects and schedule UniRx timers
 * that change the board and later clear the item flags, so input stays blocked until the last
 * timer of an item has run. Selection state lives in the two-slot arrays downUpAttrs,
 * tutorialObject and shovelObject, which are cleared after each swap or cancel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using PathologicalGames;
using UniRx;
using UnityEngine;

/// <summary>
/// Singleton&lt;InputManager&gt; supplies the shared Instance; ResetShovelObject and
/// ResetItemFingerEffect are the public entry points for clearing state held here.
/// </summary>
public class InputManager : Singleton<InputManager>
{
	/// <summary>
	/// Read only as the delay of a timer in UseSissorItem.
	/// </summary>
	public static readonly float SCISSORS_SOUND_DELAY = 0.5f;

	/// <summary>
	/// Set when a press starts in the punch gun, net gun or dart branch and cleared on release.
	/// Those branches handle a release only while this is true, so a release whose press they did
	/// not see is ignored.
	/// </summary>
	public bool isItemTouchDown;

	/// <summary>
	/// Blocks highlighted with ItemMoveCheck while the net gun or dart is dragged. Each one gets
	/// ItemMoveChecInit before the list is replaced or emptied, so no highlight is left behind.
	/// </summary>
	private List<HexaObject> MoveListBlock = new List<HexaObject>();

	/// <summary>
	/// The usable block under the pointer during an item drag, or null when the pointer is over
	/// nothing usable.
	/// </summary>
	private HexaObject ItemMoveBlock;

	/// <summary>
	/// Pooled effect that follows the pointer while an item is held. It is despawned before a new
	/// one is spawned and again on release.
	/// </summary>
	private Transform ItemFingerAniObject;

	/// <summary>
	/// True from the start of an item's effect until that item's last timer runs. Every input
	/// branch in Update checks it, so no swap and no second item can start while an effect plays.
	/// </summary>
	public bool isItemActive;

	/// <summary>
	/// Swap selection. Slot 0 is the pressed block and slot 1 is the block the pointer is dragged
	/// onto. The item release paths also put the released block in slot 0.
	/// </summary>
	private HexaObject[] downUpAttrs = new HexaObject[2];

	/// <summary>
	/// Sand shovel picks. Slot 0 is the first tapped block and slot 1 is the second. The swap
	/// animation starts only when slot 1 is filled.
	/// </summary>
	private HexaObject[] shovelObject = new HexaObject[2];

	/// <summary>
	/// Two-slot swap selection used only in tutorial mode, limited to the TutorialManager's movePos
	/// cells.
	/// </summary>
	private HexaObject[] tutorialObject = new HexaObject[2];

	/// <summary>
	/// Protected, so code outside the class hierarchy cannot create a second instance with new.
	/// </summary>
	protected InputManager()
	{
	}

	private void Awake()
	{
		// Starts with both slots empty, so the first press is read as a new selection.
		ResetDownUpAttrs();
	}

	/// <summary>
	/// Per-frame input router. The branches are tried in a fixed order: tutorial, punch gun, net
	/// gun, dart, plain press. Each item branch returns, so at most one of them handles a frame.
	/// After a plain press the drag check and the release reset run on the same frame.
	/// </summary>
	private void Update()
	{
		// These three calls run on every frame before any input handling, including frames that
		// return early below.
		Singleton<HintManager>.Instance.initHintManager();
		Singleton<GameManager>.Instance.ShowJackIdle();
		Singleton<GameManager>.Instance.ShowBallRoadFX();
		// Tutorial mode keeps its own selection and returns at the end of this block, so the item
		// drag branches and the swap check further down never run during a tutorial.
		if (GameGlobalData.isTutorial)
		{
			// First tutorial pick. It is made only while the button is held, no pick is stored
			// yet, the timeline waits for input, no popup is open and the game is in play.
			if (!GameGlobalData.isCheckingTurn && Input.GetMouseButton(0) && Singleton<TimelineManager>.Instance.currentEventTypeRxProp.Value == TimelineManager.EventType.ReadyInput && !isItemActive && POPUP_DEFINE.POPUP_STATE == POPUP_DEFINE.PopupStates.None && !(tutorialObject[0] != null) && GameGlobalData.INGAME_STATE == GameGlobalData.GAME_PLAY)
			{
				// A zero-length ray at the pointer's world position returns the 2D colliders under
				// it; only the first hit is used.
				RaycastHit2D[] array = Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
				if (array.Length > 0)
				{
					HexaObject hexaObject = array[0].collider.gameObject.GetComponent<HexaObject>();
					bool flag = false;
					// A block is kept only when its x and y match one of the movePos cells. A
					// press anywhere else leaves tutorialObject[0] empty, so the next held frame
					// tries again.
					if (Singleton<TutorialManager>.Instance.movePos != null)
					{
						for (int i = 0; i < Singleton<TutorialManager>.Instance.movePos.Count; i++)
						{
							if (hexaObject.hexaObjectAttribute.x == Singleton<TutorialManager>.Instance.movePos[i].x && hexaObject.hexaObjectAttribute.y == Singleton<TutorialManager>.Instance.movePos[i].y && tutorialObject[0] == null)
							{
								tutorialObject[0] = hexaObject;
								flag = true;
							}
						}
					}
					// No matching cell: end the frame here, which also skips the second-pick
					// check.
					if (!flag)
					{
						return;
					}
					// With an item button set, the picked cell gets the item at once. If the block
					// cannot take the item, the pick is dropped so the player can choose again.
					if (Singleton<GlobalDataManager>.Instance.isPunchGunButton)
					{
						if (IsAbleToUseItem(tutorialObject[0]))
						{
							UsePunchGunItem(tutorialObject[0], true);
						}
						else
						{
							tutorialObject[0] = null;
						}
					}
					// Scissors need a removable block with no obstacle layer. Otherwise nothing
					// happens and the pick stays stored.
					if (Singleton<GlobalDataManager>.Instance.isScssorsButton && tutorialObject[0].hexaObjectAttribute.isRemoveAble && tutorialObject[0].hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.None)
					{
						UseSissorItem(tutorialObject[0], true);
					}
					if (Singleton<GlobalDataManager>.Instance.isNetButton)
					{
						if (IsAbleToUseItem(tutorialObject[0]))
						{
							UseNetGunItem(tutorialObject[0], true);
						}
						else
						{
							tutorialObject[0] = null;
						}
					}
					if (Singleton<GlobalDataManager>.Instance.isDartButton)
					{
						if (IsAbleToUseItem(tutorialObject[0]))
						{
							UseDartItem(tutorialObject[0], true);
						}
						else
						{
							tutorialObject[0] = null;
						}
					}
					// In the tutorial the sand shovel accepts a removable or Shield block with no
					// obstacle layer; any other block clears the pick.
					if (Singleton<GlobalDataManager>.Instance.isSapButton)
					{
						UnityEngine.Debug.Log("tuto");
						if ((tutorialObject[0].hexaObjectAttribute.isRemoveAble || tutorialObject[0].hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.Shield) && tutorialObject[0].hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.None)
						{
							UseSapItem(tutorialObject[0], true);
						}
						else
						{
							tutorialObject[0] = null;
						}
					}
				}
			}
			// Second tutorial pick. While the button is held, a block on a movePos cell that is
			// not tutorialObject[0] completes the pair and triggers the swap.
			if (!GameGlobalData.isCheckingTurn && Input.GetMouseButton(0) && Singleton<TimelineManager>.Instance.currentEventTypeRxProp.Value == TimelineManager.EventType.ReadyInput && !isItemActive && tutorialObject[0] != null && !(tutorialObject[1] != null) && GameGlobalData.INGAME_STATE == GameGlobalData.GAME_PLAY)
			{
				RaycastHit2D[] array2 = Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
				// No swap is taken while an in-game item is in use.
				if (array2.Length > 0 && !GameGlobalData.isUseInGameItem)
				{
					HexaObject hexaObject2 = array2[0].collider.gameObject.GetComponent<HexaObject>();
					bool flag2 = false;
					for (int j = 0; j < Singleton<TutorialManager>.Instance.movePos.Count; j++)
					{
						if (hexaObject2.hexaObjectAttribute.x == Singleton<TutorialManager>.Instance.movePos[j].x && hexaObject2.hexaObjectAttribute.y == Singleton<TutorialManager>.Instance.movePos[j].y && tutorialObject[1] == null && hexaObject2 != tutorialObject[0])
						{
							tutorialObject[1] = hexaObject2;
							flag2 = true;
						}
					}
					// The tutorial is closed and the timeline set to Swap_Start before SwapBlock
					// runs. Both slots are then cleared so the next tutorial step starts from an
					// empty pair.
					if (flag2)
					{
						Singleton<TutorialManager>.Instance.CloseTutorial();
						Singleton<TimelineManager>.Instance.SetEventType(TimelineManager.EventType.Swap_Start);
						Singleton<HintManager>.Instance.StopHint();
						Singleton<MoveManager>.Instance.SwapBlock(tutorialObject[0], tutorialObject[1]);
						tutorialObject[0] = null;
						tutorialObject[1] = null;
					}
				}
			}
			return;
		}
		// Punch gun drag. A press spawns the finger effect, holding moves it and highlights the
		// usable block under it, and release fires the item or cancels. The branch returns, so the
		// swap check does not run while this button is set.
		if (Singleton<GlobalDataManager>.Instance.isPunchGunButton && Singleton<TimelineManager>.Instance.currentEventTypeRxProp.Value == TimelineManager.EventType.ReadyInput && !isItemActive && POPUP_DEFINE.POPUP_STATE == POPUP_DEFINE.PopupStates.None)
		{
			if (Input.GetMouseButtonDown(0))
			{
				isItemTouchDown = true;
				// An effect left over from an earlier press is despawned before a new one spawns,
				// so only one follows the pointer.
				if (PoolManager.Pools["PoolManager_GameUI"].IsSpawned(ItemFingerAniObject))
				{
					PoolManager.Pools["PoolManager_GameUI"].Despawn(ItemFingerAniObject);
					ItemFingerAniObject = null;
				}
				ItemFingerAniObject = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_PunchGun");
				ItemFingerAniObject.GetComponent<Animator>().SetTrigger("PunchGunIdle");
				// The effect takes the pointer's world x and y, with z fixed at -1900.
				ItemFingerAniObject.position = new Vector3(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, Camera.main.ScreenToWorldPoint(Input.mousePosition).y, -1900f);
			}
			else if (Input.GetMouseButton(0))
			{
				RaycastHit2D[] array3 = Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
				if (ItemFingerAniObject != null)
				{
					ItemFingerAniObject.position = new Vector3(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, Camera.main.ScreenToWorldPoint(Input.mousePosition).y, -1900f);
				}
				if (array3.Length > 0)
				{
					HexaObject hexaObject3 = array3[0].collider.gameObject.GetComponent<HexaObject>();
					if (IsAbleToUseItem(hexaObject3))
					{
						// The highlight follows the pointer. The old block is reset with
						// ItemMoveChecInit before the new block gets ItemMoveCheck, so at most one
						// block stays highlighted.
						if (ItemMoveBlock == null)
						{
							ItemMoveBlock = hexaObject3;
							ItemMoveBlock.ItemMoveCheck();
							UnityEngine.Debug.Log("tuto");
						}
						else if (hexaObject3 != ItemMoveBlock)
						{
							ItemMoveBlock.ItemMoveChecInit();
							ItemMoveBlock = hexaObject3;
							ItemMoveBlock.ItemMoveCheck();
						}
					}
					else if (ItemMoveBlock != null)
					{
						// Pointer over an unusable block or over empty space: the highlight is
						// cleared and nothing is tracked.
						ItemMoveBlock.ItemMoveChecInit();
						ItemMoveBlock = null;
					}
				}
				else if (ItemMoveBlock != null)
				{
					ItemMoveBlock.ItemMoveChecInit();
					ItemMoveBlock = null;
				}
			}
			else if (Input.GetMouseButtonUp(0) && isItemTouchDown)
			{
				// Release: the highlight and the finger effect are cleared first. The item is then
				// used on the block under the pointer; releasing over nothing or over a block
				// IsAbleToUseItem rejects cancels the item.
				if (ItemMoveBlock != null)
				{
					ItemMoveBlock.ItemMoveChecInit();
					ItemMoveBlock = null;
				}
				if (PoolManager.Pools["PoolManager_GameUI"].IsSpawned(ItemFingerAniObject))
				{
					PoolManager.Pools["PoolManager_GameUI"].Despawn(ItemFingerAniObject);
					ItemFingerAniObject = null;
				}
				ItemMoveBlock = null;
				isItemTouchDown = false;
				RaycastHit2D[] array4 = Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
				if (array4.Length > 0)
				{
					HexaObject hexaObject4 = array4[0].collider.gameObject.GetComponent<HexaObject>();
					downUpAttrs[0] = hexaObject4;
					if (IsAbleToUseItem(downUpAttrs[0]))
					{
						UsePunchGunItem(downUpAttrs[0]);
					}
					else
					{
						CancelItem();
					}
				}
				else
				{
					CancelItem();
				}
			}
			return;
		}
		else if (Singleton<GlobalDataManager>.Instance.isNetButton && Singleton<TimelineManager>.Instance.currentEventTypeRxProp.Value == TimelineManager.EventType.ReadyInput && !isItemActive && POPUP_DEFINE.POPUP_STATE == POPUP_DEFINE.PopupStates.None)
		{
			// Net gun drag follows the same flow as the punch gun. The highlight covers the block
			// under the pointer plus the blocks that DestroyManager.GetTriangleOnlyBlocks returns
			// for it.
			if (Input.GetMouseButtonDown(0))
			{
				isItemTouchDown = true;
				if (PoolManager.Pools["PoolManager_GameUI"].IsSpawned(ItemFingerAniObject))
				{
					PoolManager.Pools["PoolManager_GameUI"].Despawn(ItemFingerAniObject);
					ItemFingerAniObject = null;
				}
				ItemFingerAniObject = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_NetGun");
				ItemFingerAniObject.GetComponent<Animator>().SetTrigger("NetGunIdle");
				ItemFingerAniObject.position = new Vector3(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, Camera.main.ScreenToWorldPoint(Input.mousePosition).y, -1900f);
			}
			else if (Input.GetMouseButton(0))
			{
				RaycastHit2D[] array5 = Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
				if (ItemFingerAniObject != null)
				{
					ItemFingerAniObject.position = new Vector3(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, Camera.main.ScreenToWorldPoint(Input.mousePosition).y, -1900f);
				}
				if (array5.Length > 0)
				{
					HexaObject hexaObject5 = array5[0].collider.gameObject.GetComponent<HexaObject>();
					if (IsAbleToUseItem(hexaObject5))
					{
						if (ItemMoveBlock == null)
						{
							ItemMoveBlock = hexaObject5;
							// The list is replaced by the one GetTriangleOnlyBlocks returns, and
							// the target is appended so that it is highlighted too.
							MoveListBlock.Clear();
							MoveListBlock = Singleton<DestroyManager>.Instance.GetTriangleOnlyBlocks(ItemMoveBlock);
							MoveListBlock.Add(ItemMoveBlock);
							for (int i2 = 0; i2 < MoveListBlock.Count; i2++)
							{
								MoveListBlock[i2].ItemMoveCheck();
							}
						}
						else if (hexaObject5 != ItemMoveBlock)
						{
							// Every block highlighted for the old target is reset before the list
							// for the new target is built.
							for (int num = 0; num < MoveListBlock.Count; num++)
							{
								MoveListBlock[num].ItemMoveChecInit();
							}
							ItemMoveBlock = hexaObject5;
							MoveListBlock.Clear();
							MoveListBlock = Singleton<DestroyManager>.Instance.GetTriangleOnlyBlocks(ItemMoveBlock);
							MoveListBlock.Add(ItemMoveBlock);
							for (int j2 = 0; j2 < MoveListBlock.Count; j2++)
							{
								MoveListBlock[j2].ItemMoveCheck();
							}
						}
					}
					else if (ItemMoveBlock != null)
					{
						for (int k = 0; k < MoveListBlock.Count; k++)
						{
							MoveListBlock[k].ItemMoveChecInit();
						}
						MoveListBlock.Clear();
						ItemMoveBlock = null;
					}
				}
				else if (ItemMoveBlock != null)
				{
					for (int l = 0; l < MoveListBlock.Count; l++)
					{
						MoveListBlock[l].ItemMoveChecInit();
					}
					MoveListBlock.Clear();
					ItemMoveBlock = null;
				}
			}
			else if (Input.GetMouseButtonUp(0) && isItemTouchDown)
			{
				// Release: the tracked target and the touch flag are dropped and the effect is
				// despawned. The net gun then fires on the block under the pointer; an unusable
				// block or empty space cancels it.
				ItemMoveBlock = null;
				isItemTouchDown = false;
				if (PoolManager.Pools["PoolManager_GameUI"].IsSpawned(ItemFingerAniObject))
				{
					PoolManager.Pools["PoolManager_GameUI"].Despawn(ItemFingerAniObject);
					ItemFingerAniObject = null;
				}
				RaycastHit2D[] array6 = Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
				if (array6.Length > 0)
				{
					HexaObject hexaObject6 = array6[0].collider.gameObject.GetComponent<HexaObject>();
					downUpAttrs[0] = hexaObject6;
					if (IsAbleToUseItem(downUpAttrs[0]))
					{
						UseNetGunItem(downUpAttrs[0]);
					}
					else
					{
						CancelItem();
					}
				}
				else
				{
					CancelItem();
				}
			}
			return;
		}
		else if (Singleton<GlobalDataManager>.Instance.isDartButton && Singleton<TimelineManager>.Instance.currentEventTypeRxProp.Value == TimelineManager.EventType.ReadyInput && !isItemActive && POPUP_DEFINE.POPUP_STATE == POPUP_DEFINE.PopupStates.None)
		{
			// Dart drag follows the same flow. The highlight is the cross of blocks that
			// GetDartBlocks finds from the target.
			if (Input.GetMouseButtonDown(0))
			{
				isItemTouchDown = true;
				if (PoolManager.Pools["PoolManager_GameUI"].IsSpawned(ItemFingerAniObject))
				{
					PoolManager.Pools["PoolManager_GameUI"].Despawn(ItemFingerAniObject);
					ItemFingerAniObject = null;
				}
				ItemFingerAniObject = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_Dart");
				ItemFingerAniObject.GetComponent<Animator>().SetTrigger("DartIdle");
				ItemFingerAniObject.position = new Vector3(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, Camera.main.ScreenToWorldPoint(Input.mousePosition).y, -1900f);
			}
			else if (Input.GetMouseButton(0))
			{
				RaycastHit2D[] array7 = Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
				if (ItemFingerAniObject != null)
				{
					ItemFingerAniObject.position = new Vector3(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, Camera.main.ScreenToWorldPoint(Input.mousePosition).y, -1900f);
				}
				if (array7.Length > 0)
				{
					HexaObject hexaObject7 = array7[0].collider.gameObject.GetComponent<HexaObject>();
					if (IsAbleToUseItem(hexaObject7))
					{
						if (ItemMoveBlock == null)
						{
							ItemMoveBlock = hexaObject7;
							MoveListBlock.Clear();
							// The cross from GetDartBlocks is highlighted together with the target
							// block.
							MoveListBlock = GetDartBlocks(ItemMoveBlock);
							MoveListBlock.Add(ItemMoveBlock);
							for (int i3 = 0; i3 < MoveListBlock.Count; i3++)
							{
								MoveListBlock[i3].ItemMoveCheck();
							}
						}
						else if (hexaObject7 != ItemMoveBlock)
						{
							for (int num2 = 0; num2 < MoveListBlock.Count; num2++)
							{
								MoveListBlock[num2].ItemMoveChecInit();
							}
							ItemMoveBlock = hexaObject7;
							MoveListBlock.Clear();
							MoveListBlock = GetDartBlocks(ItemMoveBlock);
							MoveListBlock.Add(ItemMoveBlock);
							for (int j3 = 0; j3 < MoveListBlock.Count; j3++)
							{
								MoveListBlock[j3].ItemMoveCheck();
							}
						}
					}
					else if (ItemMoveBlock != null)
					{
						for (int k2 = 0; k2 < MoveListBlock.Count; k2++)
						{
							MoveListBlock[k2].ItemMoveChecInit();
						}
						MoveListBlock.Clear();
						ItemMoveBlock = null;
					}
				}
				else if (ItemMoveBlock != null)
				{
					for (int l2 = 0; l2 < MoveListBlock.Count; l2++)
					{
						MoveListBlock[l2].ItemMoveChecInit();
					}
					MoveListBlock.Clear();
					ItemMoveBlock = null;
				}
			}
			else if (Input.GetMouseButtonUp(0) && isItemTouchDown)
			{
				ItemMoveBlock = null;
				isItemTouchDown = false;
				if (PoolManager.Pools["PoolManager_GameUI"].IsSpawned(ItemFingerAniObject))
				{
					PoolManager.Pools["PoolManager_GameUI"].Despawn(ItemFingerAniObject);
					ItemFingerAniObject = null;
				}
				RaycastHit2D[] array8 = Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
				if (array8.Length > 0)
				{
					HexaObject hexaObject8 = array8[0].collider.gameObject.GetComponent<HexaObject>();
					downUpAttrs[0] = hexaObject8;
					if (IsAbleToUseItem(downUpAttrs[0]))
					{
						UseDartItem(downUpAttrs[0]);
					}
					else
					{
						CancelItem();
					}
				}
				else
				{
					CancelItem();
				}
			}
			return;
		}
		else if (Input.GetMouseButtonDown(0) && Singleton<TimelineManager>.Instance.currentEventTypeRxProp.Value == TimelineManager.EventType.ReadyInput && !isItemActive && POPUP_DEFINE.POPUP_STATE == POPUP_DEFINE.PopupStates.None)
		{
			// Plain press. The block under the pointer becomes the start of a swap unless a forced
			// hint or the tutorial limits the choice. This branch does not return at its end, so
			// the drag check below also runs on the press frame.
			RaycastHit2D[] array9 = Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
			if (array9.Length > 0)
			{
				HexaObject hexaObject9 = array9[0].collider.gameObject.GetComponent<HexaObject>();
				downUpAttrs[0] = hexaObject9;
				// While a forced hint is shown, only the hint's moveBlock or targetBlock may start
				// a swap, and any other press clears slot 0. The early return means the item
				// buttons are not checked on this frame.
				if (Singleton<HintManager>.Instance.isForceHint && Singleton<HintManager>.Instance.nowHintList != null)
				{
					bool flag2 = false;
					if (downUpAttrs[0].hexaObjectAttribute.x == Singleton<HintManager>.Instance.nowHintList.moveBlock.hexaObjectAttribute.x && downUpAttrs[0].hexaObjectAttribute.y == Singleton<HintManager>.Instance.nowHintList.moveBlock.hexaObjectAttribute.y)
					{
						flag2 = true;
					}
					if (downUpAttrs[0].hexaObjectAttribute.x == Singleton<HintManager>.Instance.nowHintList.targetBlock.hexaObjectAttribute.x && downUpAttrs[0].hexaObjectAttribute.y == Singleton<HintManager>.Instance.nowHintList.targetBlock.hexaObjectAttribute.y)
					{
						flag2 = true;
					}
					if (!flag2)
					{
						downUpAttrs[0] = null;
					}
					return;
				}
				else if (GameGlobalData.isTutorial)
				{
					// Tutorial swap steps accept only movePos cells; any other press clears the
					// selection.
					if (Singleton<TutorialManager>.Instance.isSwapAction)
					{
						bool flag3 = false;
						for (int i4 = 0; i4 < Singleton<TutorialManager>.Instance.movePos.Count; i4++)
						{
							if (downUpAttrs[0].hexaObjectAttribute.x == Singleton<TutorialManager>.Instance.movePos[i4].x && downUpAttrs[0].hexaObjectAttribute.y == Singleton<TutorialManager>.Instance.movePos[i4].y)
							{
								flag3 = true;
							}
						}
						if (!flag3)
						{
							downUpAttrs[0] = null;
						}
					}
					return;
				}
				else
				{
					// The item buttons are checked in turn against the pressed block. Scissors and
					// sand shovel have no drag branch above, so they are applied here on press.
					if (Singleton<GlobalDataManager>.Instance.isPunchGunButton)
					{
						if (IsAbleToUseItem(downUpAttrs[0]))
						{
							UsePunchGunItem(downUpAttrs[0]);
						}
						else
						{
							downUpAttrs[0] = null;
						}
					}
					// Scissors need a removable block with no obstacle layer. Otherwise the press
					// stays a normal swap selection.
					if (Singleton<GlobalDataManager>.Instance.isScssorsButton && downUpAttrs[0].hexaObjectAttribute.isRemoveAble && downUpAttrs[0].hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.None)
					{
						UseSissorItem(downUpAttrs[0]);
					}
					if (Singleton<GlobalDataManager>.Instance.isNetButton)
					{
						if (IsAbleToUseItem(downUpAttrs[0]))
						{
							UseNetGunItem(downUpAttrs[0]);
						}
						else
						{
							downUpAttrs[0] = null;
						}
					}
					if (Singleton<GlobalDataManager>.Instance.isDartButton)
					{
						if (IsAbleToUseItem(downUpAttrs[0]))
						{
							UseDartItem(downUpAttrs[0]);
						}
						else
						{
							downUpAttrs[0] = null;
						}
					}
					// Outside the tutorial the sand shovel also accepts BringDown_1 obstacles. In
					// every case the block must have no obstacle layer, or slot 0 is cleared.
					if (Singleton<GlobalDataManager>.Instance.isSapButton)
					{
						if ((downUpAttrs[0].hexaObjectAttribute.isRemoveAble || downUpAttrs[0].hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.BringDown_1 || downUpAttrs[0].hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.Shield) && downUpAttrs[0].hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.None)
						{
							UseSapItem(downUpAttrs[0]);
						}
						else
						{
							downUpAttrs[0] = null;
						}
					}
				}
			}
		}
		// Drag check. While the button is held with slot 0 set and slot 1 empty, the block under
		// the pointer becomes slot 1. On the press frame the pointer is still over slot 0's block,
		// so slot 1 is cleared and the check repeats each frame until the pointer reaches another
		// block.
		if (!GameGlobalData.isCheckingTurn && Input.GetMouseButton(0) && Singleton<TimelineManager>.Instance.currentEventTypeRxProp.Value == TimelineManager.EventType.ReadyInput && !isItemActive && downUpAttrs[0] != null && !(downUpAttrs[1] != null) && GameGlobalData.INGAME_STATE == GameGlobalData.GAME_PLAY)
		{
			RaycastHit2D[] array10 = Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
			if (array10.Length > 0 && !GameGlobalData.isUseInGameItem)
			{
				HexaObject hexaObject10 = array10[0].collider.gameObject.GetComponent<HexaObject>();
				downUpAttrs[1] = hexaObject10;
				// The two blocks must differ and both must be swappable. Otherwise only slot 1 is
				// cleared, and the drag keeps going.
				if (downUpAttrs[1] != downUpAttrs[0] && downUpAttrs[0].hexaObjectAttribute.isSwapAble && downUpAttrs[1].hexaObjectAttribute.isSwapAble)
				{
					// Only neighbouring cells, as judged by IsAroundPosition, can swap. Dragging
					// onto a cell that is not a neighbour clears both slots, which ends the
					// gesture until the next press.
					if (Singleton<ObjectUtils>.Instance.IsAroundPosition(downUpAttrs[0].hexaObjectAttribute.x, downUpAttrs[0].hexaObjectAttribute.y, downUpAttrs[1].hexaObjectAttribute.x, downUpAttrs[1].hexaObjectAttribute.y))
					{
						// In the tutorial the drop cell must also be one of the movePos cells, or
						// the selection is dropped.
						if (GameGlobalData.isTutorial)
						{
							bool flag4 = false;
							if (Singleton<TutorialManager>.Instance.movePos != null)
							{
								for (int i5 = 0; i5 < Singleton<TutorialManager>.Instance.movePos.Count; i5++)
								{
									if (downUpAttrs[1].hexaObjectAttribute.x == Singleton<TutorialManager>.Instance.movePos[i5].x && downUpAttrs[1].hexaObjectAttribute.y == Singleton<TutorialManager>.Instance.movePos[i5].y)
									{
										flag4 = true;
									}
								}
							}
							if (!flag4)
							{
								ResetDownUpAttrs();
							}
							else
							{
								Singleton<TutorialManager>.Instance.CloseTutorial();
								Singleton<TimelineManager>.Instance.SetEventType(TimelineManager.EventType.Swap_Start);
								Singleton<HintManager>.Instance.StopHint();
								Singleton<MoveManager>.Instance.SwapBlock(downUpAttrs[0], downUpAttrs[1]);
								ResetDownUpAttrs();
							}
						}
						else if (Singleton<HintManager>.Instance.isForceHint)
						{
							// With a forced hint, slot 1 must be the hint's moveBlock or
							// targetBlock. A match also sends an app event marked "MATCH" before
							// the swap.
							bool flag5 = false;
							if (downUpAttrs[1].hexaObjectAttribute.x == Singleton<HintManager>.Instance.nowHintList.moveBlock.hexaObjectAttribute.x && downUpAttrs[1].hexaObjectAttribute.y == Singleton<HintManager>.Instance.nowHintList.moveBlock.hexaObjectAttribute.y)
							{
								flag5 = true;
							}
							if (downUpAttrs[1].hexaObjectAttribute.x == Singleton<HintManager>.Instance.nowHintList.targetBlock.hexaObjectAttribute.x && downUpAttrs[1].hexaObjectAttribute.y == Singleton<HintManager>.Instance.nowHintList.targetBlock.hexaObjectAttribute.y)
							{
								flag5 = true;
							}
							if (!flag5)
							{
								ResetDownUpAttrs();
							}
							else
							{
								Singleton<FacebookManager>.Instance.SendAppEventMissmatchShow("MATCH");
								Singleton<TimelineManager>.Instance.SetEventType(TimelineManager.EventType.Swap_Start);
								Singleton<HintManager>.Instance.StopHint();
								Singleton<MoveManager>.Instance.SwapBlock(downUpAttrs[0], downUpAttrs[1]);
								ResetDownUpAttrs();
							}
						}
						else
						{
							// Normal swap: set Swap_Start, stop the hint, hand both blocks to
							// MoveManager, then clear the selection for the next turn.
							Singleton<TimelineManager>.Instance.SetEventType(TimelineManager.EventType.Swap_Start);
							Singleton<HintManager>.Instance.StopHint();
							Singleton<MoveManager>.Instance.SwapBlock(downUpAttrs[0], downUpAttrs[1]);
							ResetDownUpAttrs();
						}
					}
					else
					{
						ResetDownUpAttrs();
					}
				}
				else
				{
					downUpAttrs[1] = null;
				}
			}
		}
		// Releasing while the timeline waits for input drops any half-made selection, so the next
		// press starts a new swap.
		if (Input.GetMouseButtonUp(0) && Singleton<TimelineManager>.Instance.currentEventTypeRxProp.Value == TimelineManager.EventType.ReadyInput && !isItemActive)
		{
			ResetDownUpAttrs();
		}
	}

	/// <summary>
	/// Calls InitBlock on the first shovel pick if one is stored, then empties both slots.
	/// CancelItem calls it, and so does the last step of the shovel swap.
	/// </summary>
	public void ResetShovelObject()
	{
		if (shovelObject[0] != null)
		{
			shovelObject[0].InitBlock();
		}
		shovelObject[0] = null;
		shovelObject[1] = null;
	}

	/// <summary>
	/// Empties both swap slots. Update and the shovel swap call it after a swap, a rejected drag or
	/// a release.
	/// </summary>
	private void ResetDownUpAttrs()
	{
		downUpAttrs[0] = null;
		downUpAttrs[1] = null;
	}

	/// <summary>
	/// Despawns the pointer-following effect if the pool still holds it spawned, and forgets it.
	/// </summary>
	public void ResetItemFingerEffect()
	{
		if (PoolManager.Pools["PoolManager_GameUI"].IsSpawned(ItemFingerAniObject))
		{
			PoolManager.Pools["PoolManager_GameUI"].Despawn(ItemFingerAniObject);
			ItemFingerAniObject = null;
		}
	}

	/// <summary>
	/// Each QuestIncrease method adds one to its item's use counter in GameGlobalData and records
	/// the use for the level being played, passing its own fixed item index.
	/// </summary>
	private void QuestIncreasePunchGun()
	{
		GameGlobalData.quest_punchgun_use++;
		Singleton<LocalDataManager>.Instance.UpdateInGameItemUseHistory(GameGlobalData.NowPlayLevel, 0);
	}

	private void QuestIncreaseShovel()
	{
		GameGlobalData.quest_sandshovel_use++;
		Singleton<LocalDataManager>.Instance.UpdateInGameItemUseHistory(GameGlobalData.NowPlayLevel, 1);
	}

	private void QuestIncreaseDart()
	{
		GameGlobalData.quest_crossdart_use++;
		Singleton<LocalDataManager>.Instance.UpdateInGameItemUseHistory(GameGlobalData.NowPlayLevel, 2);
	}

	private void QuestIncreaseNetGun()
	{
		GameGlobalData.quest_netgun_use++;
		Singleton<LocalDataManager>.Instance.UpdateInGameItemUseHistory(GameGlobalData.NowPlayLevel, 3);
	}

	private void QuestIncreaseScissors()
	{
		GameGlobalData.quest_scissors_use++;
		Singleton<LocalDataManager>.Instance.UpdateInGameItemUseHistory(GameGlobalData.NowPlayLevel, 4);
	}

	/// <summary>
	/// A block can take the punch gun, net gun or dart when it is removable, when its obstacle type
	/// is JackInTheBox, WoodBlock, Shield or ButtonBlock, or when its obstacle layer is one of the
	/// listed Pack, Clay or Jandi levels. For example, a block that is not removable but has layer
	/// Clay_2 returns true; any other combination returns false.
	/// </summary>
	private bool IsAbleToUseItem(HexaObject block)
	{
		bool result = false;
		if (block.hexaObjectAttribute.isRemoveAble || block.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.JackInTheBox || block.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.WoodBlock || block.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.Shield || block.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.ButtonBlock || block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Pack_1 || block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Pack_2 || block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Pack_3 || block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Pack_4 || block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Pack_5 || block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Clay_1 || block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Clay_2 || block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Clay_3 || block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Clay_4 || block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_1 || block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_2 || block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_3 || block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_4 || block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_5)
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Fires the punch gun on one block. The effect starts at once, the block is handled after 0.4
	/// s, and the item state is cleared after 1.0 s. isItemActive stays true across that gap, so
	/// Update ignores input until the second timer runs.
	/// </summary>
	private void UsePunchGunItem(HexaObject block, bool isTutorial = false)
	{
		Singleton<TimelineManager>.Instance.SetEventType(TimelineManager.EventType.Item_Use);
		AudioManager.PlayEffect(SoundCommon.INGAME_ITEM_PUNCH);
		isItemActive = true;
		Transform item = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_PunchGun");
		item.GetComponent<Animator>().SetTrigger("PunchGunIdle");
		item.GetComponent<Animator>().SetTrigger("PunchGunBoom");
		// GetPosFX gives the effect's board position; its z is then set to -1400.
		item.localPosition = Singleton<ObjectUtils>.Instance.GetPosFX(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);
		item.localPosition = new Vector3(item.localPosition.x, item.localPosition.y, -1400f);
		Singleton<HintManager>.Instance.ResetHintList();
		bool isFake = false;
		// Whether the block is Fake is read now, before the timers, and at 0.4 s it decides
		// between changing the tile and destroying the block.
		if (block.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.Fake)
		{
			isFake = true;
		}
		Observable.Timer(TimeSpan.FromSeconds(0.40000000596046448)).Subscribe(delegate
		{
			// During the item tutorial step for this item only a funnel event is sent; otherwise
			// NetworkManager.ItemUse is called. The event's level label is NowPlayLevel plus 3,
			// zero-padded below 10: level 4 gives "07" and level 12 gives "15".
			if (GameGlobalData.NowPlayLevel == Singleton<TutorialManager>.Instance.itemTutorialLevel && 2 == Singleton<TutorialManager>.Instance.itemTutoIndex)
			{
				string text = string.Empty;
				text = ((GameGlobalData.NowPlayLevel + 3 < 10) ? ("0" + (GameGlobalData.NowPlayLevel + 3)) : string.Empty + (GameGlobalData.NowPlayLevel + 3));
				Singleton<FacebookManager>.Instance.SendAppEventInitialLaunchFunnel(text + "-1. Tutorial: Punch Gun Used");
			}
			else
			{
				Singleton<NetworkManager>.Instance.ItemUse(2);
			}
			QuestIncreasePunchGun();
			if (isTutorial)
			{
				Singleton<TutorialManager>.Instance.CLoseNextStep();
			}
			Singleton<ItemUsePopup>.Instance.Close();
			// A Fake block is not destroyed; SetSandTile runs on its tile instead. A real block is
			// destroyed, and 20 points are added only when it is a Normal block with no obstacle
			// layer.
			if (isFake)
			{
				TileObject tileObject = Singleton<CreateManager>.Instance.SelectTileData(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);
				tileObject.SetSandTile();
			}
			else
			{
				Singleton<DestroyManager>.Instance.DestroBlockOne(block);
				if (block.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.Normal && block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.None)
				{
					Singleton<ScoreManager>.Instance.AddScore(20, block);
				}
			}
			Singleton<GameManager>.Instance.SetItemUse();
		});
		// Cleanup at 1.0 s: despawn the effect, clear isItemActive, isUseInGameItem and the punch
		// gun button. A JackInTheBox target also makes GameManager.initGames run.
		Observable.Timer(TimeSpan.FromSeconds(1.0)).Subscribe(delegate
		{
			if (PoolManager.Pools["PoolManager_GameUI"].IsSpawned(item))
			{
				PoolManager.Pools["PoolManager_GameUI"].Despawn(item);
			}
			isItemActive = false;
			GameGlobalData.isUseInGameItem = false;
			Singleton<GlobalDataManager>.Instance.isPunchGunButton = false;
			if (block.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.JackInTheBox)
			{
				Singleton<GameManager>.Instance.initGames();
			}
			if (isTutorial)
			{
				block = null;
			}
		});
	}

	/// <summary>
	/// Scissors act only on a paper tile. On any other tile the method returns before changing any
	/// state, so the scissors button stays set for another try. Otherwise the popup closes at once,
	/// the tile step runs at 1.917 s and the item flags clear at 2.333 s.
	/// </summary>
	private void UseSissorItem(HexaObject block, bool isTutorial = false)
	{
		TileObject tileObject = Singleton<CreateManager>.Instance.SelectTileData(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);
		if (!tileObject.isPaperTile)
		{
			return;
		}
		Singleton<TimelineManager>.Instance.SetEventType(TimelineManager.EventType.Item_Use);
		// isDeleteColor is set on the tile at once, before any timer fires.
		tileObject.isDeleteColor = true;
		Observable.Timer(TimeSpan.FromSeconds(SCISSORS_SOUND_DELAY)).Subscribe(delegate
		{
		});
		isItemActive = true;
		Singleton<HintManager>.Instance.ResetHintList();
		Singleton<ItemUsePopup>.Instance.Close();
		Singleton<GameManager>.Instance.SetItemUse();
		Transform scissorsFX = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_Scissors");
		scissorsFX.localPosition = Singleton<ObjectUtils>.Instance.GetPosFX(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);
		Transform transform = scissorsFX;
		Vector3 localPosition = scissorsFX.localPosition;
		float x = localPosition.x;
		Vector3 localPosition2 = scissorsFX.localPosition;
		// The effect keeps its board x and y and gets z -1200.
		transform.localPosition = new Vector3(x, localPosition2.y, -1200f);
		Singleton<HintManager>.Instance.ResetHintList();
		List<HexaObject> list = new List<HexaObject>();
		bool isFake = false;
		if (block.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.Fake)
		{
			isFake = true;
		}
		else
		{
			list.Add(block);
		}
		// Both paths turn a Fake block's tile to sand and count the quest use. Only the path
		// outside the tutorial step calls NetworkManager.ItemUse, and only the tutorial step sends
		// the funnel event.
		Observable.Timer(TimeSpan.FromSeconds(1.9170000553131104)).Subscribe(delegate
		{
			if (isTutorial)
			{
				Singleton<TutorialManager>.Instance.CloseTutorial();
			}
			if (GameGlobalData.NowPlayLevel == Singleton<TutorialManager>.Instance.itemTutorialLevel && 15 == Singleton<TutorialManager>.Instance.itemTutoIndex)
			{
				string text = string.Empty;
				text = ((GameGlobalData.NowPlayLevel + 3 < 10) ? ("0" + (GameGlobalData.NowPlayLevel + 3)) : string.Empty + (GameGlobalData.NowPlayLevel + 3));
				Singleton<FacebookManager>.Instance.SendAppEventInitialLaunchFunnel(text + "-1. Tutorial: Scissors Used");
				if (isFake)
				{
					tileObject.SetSandTile();
				}
				QuestIncreaseScissors();
			}
			else
			{
				if (isFake)
				{
					tileObject.SetSandTile();
				}
				QuestIncreaseScissors();
				Singleton<NetworkManager>.Instance.ItemUse(15);
			}
		});
		// Cleanup after the 1.917 s step: despawn the effect, clear isItemActive and
		// isUseInGameItem, and reset the scissors button.
		Observable.Timer(TimeSpan.FromSeconds(2.3329999446868896)).Subscribe(delegate
		{
			if (PoolManager.Pools["PoolManager_GameUI"].IsSpawned(scissorsFX))
			{
				PoolManager.Pools["PoolManager_GameUI"].Despawn(scissorsFX);
			}
			isItemActive = false;
			GameGlobalData.isUseInGameItem = false;
			Singleton<GlobalDataManager>.Instance.isScssorsButton = false;
			block = null;
		});
	}

	/// <summary>
	/// Fires the net gun. The popup and tutorial step close and the item is marked used before the
	/// effect starts. The target is flagged for deletion and scored at once, the area clear runs at
	/// 0.8 s, and the item state clears at 2.0 s.
	/// </summary>
	private void UseNetGunItem(HexaObject block, bool isTutorial = false)
	{
		Singleton<TimelineManager>.Instance.SetEventType(TimelineManager.EventType.Item_Use);
		AudioManager.PlayEffect(SoundCommon.INGAME_ITEM_NETGUN);
		Singleton<HintManager>.Instance.ResetHintList();
		Singleton<ItemUsePopup>.Instance.Close();
		if (isTutorial)
		{
			Singleton<TutorialManager>.Instance.CLoseNextStep();
		}
		Singleton<GameManager>.Instance.SetItemUse();
		isItemActive = true;
		Transform item = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_NetGun");
		item.GetComponent<Animator>().SetTrigger("NetGunIdle");
		item.GetComponent<Animator>().SetTrigger("NetGunAction");
		item.localPosition = Singleton<ObjectUtils>.Instance.GetPosFX(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);
		Transform transform = item;
		Vector3 localPosition = item.localPosition;
		float x = localPosition.x;
		Vector3 localPosition2 = item.localPosition;
		transform.localPosition = new Vector3(x, localPosition2.y, -1200f);
		List<HexaObject> list = new List<HexaObject>();
		bool isFake = false;
		// For a Fake block the tile becomes an item tile now and is turned to sand and reset at
		// 0.8 s. A real block goes into the deletion list instead.
		TileObject tile = Singleton<CreateManager>.Instance.SelectTileData(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);
		if (block.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.Fake)
		{
			isFake = true;
			tile.SetItemTile();
		}
		else
		{
			list.Add(block);
		}
		Singleton<DestroyManager>.Instance.BlockBlocker.SetActive(true);
		bool flag = false;
		int num = 0;
		// Score is 20 for each listed block with no obstacle layer, and none is added when any
		// listed block is special. A plain target gives 20 * 1 = 20; a Fake target leaves the list
		// empty, so 20 * 0 = 0.
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].hexaObjectAttribute.isSpecialBlock)
			{
				flag = true;
			}
			if (list[i].hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.None)
			{
				num++;
			}
			list[i].SetDeleteBlock();
		}
		if (!flag)
		{
			Singleton<ScoreManager>.Instance.AddScore(20 * num, block);
		}
		Observable.Timer(TimeSpan.FromSeconds(0.80000001192092896)).Subscribe(delegate
		{
			if (GameGlobalData.NowPlayLevel == Singleton<TutorialManager>.Instance.itemTutorialLevel && 5 == Singleton<TutorialManager>.Instance.itemTutoIndex)
			{
				string text = string.Empty;
				text = ((GameGlobalData.NowPlayLevel + 3 < 10) ? ("0" + (GameGlobalData.NowPlayLevel + 3)) : string.Empty + (GameGlobalData.NowPlayLevel + 3));
				Singleton<FacebookManager>.Instance.SendAppEventInitialLaunchFunnel(text + "-1. Tutorial: Net Gun Used");
			}
			else
			{
				Singleton<NetworkManager>.Instance.ItemUse(5);
			}
			QuestIncreaseNetGun();
			if (isFake)
			{
				tile.SetSandTile();
				tile.initItemTile();
			}
			// GetTriangleBlocks is called on the target after the quest count and the Fake tile
			// reset.
			Singleton<DestroyManager>.Instance.GetTriangleBlocks(block);
		});
		Observable.Timer(TimeSpan.FromSeconds(2.0)).Subscribe(delegate
		{
			if (PoolManager.Pools["PoolManager_GameUI"].IsSpawned(item))
			{
				PoolManager.Pools["PoolManager_GameUI"].Despawn(item);
			}
			GameGlobalData.isUseInGameItem = false;
			Singleton<GlobalDataManager>.Instance.isNetButton = false;
			isItemActive = false;
			if (isTutorial)
			{
				block = null;
			}
		});
	}

	/// <summary>
	/// Waits 0.6 s and then clears DropManager.isStopToLint at index pos, which UseDartItem passes
	/// as the target's x. This undoes the flag that UseDartItem sets before its sweep.
	/// </summary>
	private IEnumerator StartDrop(int pos)
	{
		yield return new WaitForSeconds(0.6f);
		Singleton<DropManager>.Instance.isStopToLint[pos] = false;
	}

	/// <summary>
	/// Fires the cross dart. At 0.4 s it sweeps up, down, left and right from the target, sends
	/// each direction's blocks to DestroyManager in its own coroutine, and then destroys the target
	/// itself. The item state clears at 1.333 s.
	/// </summary>
	private void UseDartItem(HexaObject block, bool isTutorial = false)
	{
		Singleton<TimelineManager>.Instance.SetEventType(TimelineManager.EventType.Item_Use);
		AudioManager.PlayEffect(SoundCommon.INGAME_ITEM_DART);
		Singleton<ItemUsePopup>.Instance.Close();
		Singleton<GameManager>.Instance.SetItemUse();
		Singleton<HintManager>.Instance.ResetHintList();
		isItemActive = true;
		if (isTutorial)
		{
			Singleton<TutorialManager>.Instance.CLoseNextStep();
		}
		bool isFake = false;
		TileObject tile = Singleton<CreateManager>.Instance.SelectTileData(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);
		Transform spawn = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_Dart");
		spawn.GetComponent<Animator>().SetTrigger("DartAction");
		spawn.localPosition = Singleton<ObjectUtils>.Instance.GetPosFX(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);
		Transform transform = spawn;
		Vector3 localPosition = spawn.localPosition;
		float x = localPosition.x;
		Vector3 localPosition2 = spawn.localPosition;
		transform.localPosition = new Vector3(x, localPosition2.y, -1200f);
		HexaObject temp = null;
		// For a Fake target the tile becomes an item tile now and is turned to sand and reset
		// after the sweep.
		if (block.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.Fake)
		{
			isFake = true;
			tile.SetItemTile();
		}
		bool hasSpecialBlock = false;
		Singleton<DestroyManager>.Instance.BlockBlocker.SetActive(true);
		int num2 = 0;
		if (!hasSpecialBlock)
		{
			Singleton<ScoreManager>.Instance.AddScore(20 * num2, block);
		}
		// isStopToLint is set for the target's x before the sweep. StartDrop clears it at 0.6 s,
		// after the 0.4 s sweep has run.
		Singleton<DropManager>.Instance.isStopToLint[block.hexaObjectAttribute.x] = true;
		StartCoroutine(StartDrop(block.hexaObjectAttribute.x));
		Observable.Timer(TimeSpan.FromSeconds(0.40000000596046448)).Subscribe(delegate
		{
			if (GameGlobalData.NowPlayLevel == Singleton<TutorialManager>.Instance.itemTutorialLevel && 4 == Singleton<TutorialManager>.Instance.itemTutoIndex)
			{
				string text = string.Empty;
				text = ((GameGlobalData.NowPlayLevel + 3 < 10) ? ("0" + (GameGlobalData.NowPlayLevel + 3)) : string.Empty + (GameGlobalData.NowPlayLevel + 3));
				Singleton<FacebookManager>.Instance.SendAppEventInitialLaunchFunnel(text + "-1. Tutorial: Cross Dart Used");
			}
			else
			{
				Singleton<NetworkManager>.Instance.ItemUse(4);
			}
			List<DataPos> list = new List<DataPos>();
			List<HexaObject> list2 = new List<HexaObject>();
			List<HexaObject> list3 = new List<HexaObject>();
			List<HexaObject> list4 = new List<HexaObject>();
			List<HexaObject> list5 = new List<HexaObject>();
			// Up sweep. flag tracks splash spreading along the line; it starts as whether the
			// target stands on a splash tile in splash mode.
			Singleton<ObjectUtils>.Instance.GetPositionsOfDirection(block, ObjectUtils.PositionType.Top, ref list, HexaObjectDefine.BlockType.Normal);
			bool flag = IsSplashTile(block);
			for (int i = 0; i < list.Count; i++)
			{
				temp = Singleton<CreateManager>.Instance.SelectBlockData(list[i].x, list[i].y);
				if (temp != null)
				{
					// UFO blocks without an obstacle layer are skipped, and the sweep continues
					// past them.
					if (temp.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.UFO && temp.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.None)
					{
						continue;
					}
					// A block that is already in this list or already being deleted is not handled
					// twice.
					if (!list2.Contains(temp) && !temp.isDeleting)
					{
						list2.Add(temp);
						// Horizontal rockets met on the up and down sweeps become vertical ones
						// before GotoDelete; the left and right sweeps do the reverse.
						if (temp.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.HorizontalRocket)
						{
							temp.hexaObjectAttribute.blockType = HexaObjectDefine.BlockType.VerticalRocket;
							temp.GetComponent<SpecialBlockSelector>().ChangeBlockType();
						}
						temp.GotoDelete();
						// An obstacle stops splash from spreading past it. An unlayered Shield is
						// still queued and sent to GotoDelete, but it ends the sweep in this
						// direction.
						if (temp.hexaObjectAttribute.isObstacle)
						{
							flag = false;
						}
						if (temp.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.Shield && temp.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.None)
						{
							break;
						}
						// While flag is set, each later block is marked isRemoveSplashTile;
						// otherwise flag takes whether this block's own tile is splash. Example:
						// the target is on a normal tile, the next block sits on a splash tile,
						// and two plain blocks follow. The second block turns flag on, and the
						// last two are marked.
						if (flag)
						{
							temp.isRemoveSplashTile = true;
						}
						else
						{
							flag = IsSplashTile(temp);
						}
					}
				}
				else
				{
					if (!(temp == null))
					{
						continue;
					}
					// An empty cell changes its tile. Sand tiles get SetSandTile, a splash tile
					// turns flag on, and a normal tile becomes a splash tile while flag is on.
					TileObject tileObject = Singleton<CreateManager>.Instance.SelectTileData(list[i].x, list[i].y);
					if (!(tileObject != null))
					{
						continue;
					}
					if (tileObject.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv1 || tileObject.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv2 || tileObject.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv3 || tileObject.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv4)
					{
						tileObject.SetSandTile();
					}
					else if (tileObject.tileObjectAttribute.tileType == TileObjectDefine.TileType.Splash_Tile)
					{
						flag = true;
					}
					else if (tileObject.tileObjectAttribute.tileType == TileObjectDefine.TileType.Tile_Normal && flag)
					{
						tileObject.ChangeSplashTile();
					}
				}
			}
			// Each direction gets its own list and its own coroutine, so the four lines are
			// removed separately.
			StartCoroutine(Singleton<DestroyManager>.Instance.DestroyBlocks_Coroutine(list2, 0.5f, 0.01f));
			list.Clear();
			// flag starts again from the target for each direction, so splash met on one line does
			// not carry over to the next.
			flag = IsSplashTile(block);
			// The down sweep repeats the up sweep's steps on the cells below the target.
			Singleton<ObjectUtils>.Instance.GetPositionsOfDirection(block, ObjectUtils.PositionType.Down, ref list, HexaObjectDefine.BlockType.Normal);
			for (int j = 0; j < list.Count; j++)
			{
				temp = Singleton<CreateManager>.Instance.SelectBlockData(list[j].x, list[j].y);
				if (temp != null)
				{
					if (temp.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.UFO && temp.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.None)
					{
						continue;
					}
					if (!list3.Contains(temp) && !temp.isDeleting)
					{
						list3.Add(temp);
						if (temp.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.HorizontalRocket)
						{
							temp.hexaObjectAttribute.blockType = HexaObjectDefine.BlockType.VerticalRocket;
							temp.GetComponent<SpecialBlockSelector>().ChangeBlockType();
						}
						temp.GotoDelete();
						if (temp.hexaObjectAttribute.isObstacle)
						{
							flag = false;
						}
						if (temp.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.Shield && temp.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.None)
						{
							break;
						}
						if (flag)
						{
							temp.isRemoveSplashTile = true;
						}
						else
						{
							flag = IsSplashTile(temp);
						}
					}
				}
				else
				{
					if (!(temp == null))
					{
						continue;
					}
					TileObject tileObject2 = Singleton<CreateManager>.Instance.SelectTileData(list[j].x, list[j].y);
					if (!(tileObject2 != null))
					{
						continue;
					}
					if (tileObject2.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv1 || tileObject2.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv2 || tileObject2.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv3 || tileObject2.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv4)
					{
						tileObject2.SetSandTile();
					}
					else if (tileObject2.tileObjectAttribute.tileType == TileObjectDefine.TileType.Splash_Tile)
					{
						flag = true;
					}
					else if (tileObject2.tileObjectAttribute.tileType == TileObjectDefine.TileType.Tile_Normal && flag)
					{
						tileObject2.ChangeSplashTile();
					}
				}
			}
			StartCoroutine(Singleton<DestroyManager>.Instance.DestroyBlocks_Coroutine(list3, 0.5f, 0.01f));
			list.Clear();
			flag = IsSplashTile(block);
			// The left and right sweeps repeat the same steps, but turn vertical rockets into
			// horizontal ones.
			Singleton<ObjectUtils>.Instance.GetPositionsOfDirection(block, ObjectUtils.PositionType.Left, ref list, HexaObjectDefine.BlockType.Normal);
			for (int k = 0; k < list.Count; k++)
			{
				temp = Singleton<CreateManager>.Instance.SelectBlockData(list[k].x, list[k].y);
				if (temp != null)
				{
					if (temp.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.UFO && temp.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.None)
					{
						continue;
					}
					if (!list4.Contains(temp) && !temp.isDeleting)
					{
						list4.Add(temp);
						if (temp.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.VerticalRocket)
						{
							temp.hexaObjectAttribute.blockType = HexaObjectDefine.BlockType.HorizontalRocket;
							temp.GetComponent<SpecialBlockSelector>().ChangeBlockType();
						}
						temp.GotoDelete();
						if (temp.hexaObjectAttribute.isObstacle)
						{
							flag = false;
						}
						if (temp.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.Shield && temp.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.None)
						{
							break;
						}
						if (flag)
						{
							temp.isRemoveSplashTile = true;
						}
						else
						{
							flag = IsSplashTile(temp);
						}
					}
				}
				else
				{
					if (!(temp == null))
					{
						continue;
					}
					TileObject tileObject3 = Singleton<CreateManager>.Instance.SelectTileData(list[k].x, list[k].y);
					if (!(tileObject3 != null))
					{
						continue;
					}
					if (tileObject3.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv1 || tileObject3.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv2 || tileObject3.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv3 || tileObject3.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv4)
					{
						tileObject3.SetSandTile();
					}
					else if (tileObject3.tileObjectAttribute.tileType == TileObjectDefine.TileType.Splash_Tile)
					{
						flag = true;
					}
					else if (tileObject3.tileObjectAttribute.tileType == TileObjectDefine.TileType.Tile_Normal && flag)
					{
						tileObject3.ChangeSplashTile();
					}
				}
			}
			StartCoroutine(Singleton<DestroyManager>.Instance.DestroyBlocks_Coroutine(list4, 0.5f, 0.01f));
			list.Clear();
			flag = IsSplashTile(block);
			Singleton<ObjectUtils>.Instance.GetPositionsOfDirection(block, ObjectUtils.PositionType.Right, ref list, HexaObjectDefine.BlockType.Normal);
			for (int l = 0; l < list.Count; l++)
			{
				temp = Singleton<CreateManager>.Instance.SelectBlockData(list[l].x, list[l].y);
				if (temp != null)
				{
					if (temp.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.UFO && temp.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.None)
					{
						continue;
					}
					if (!list5.Contains(temp) && !temp.isDeleting)
					{
						list5.Add(temp);
						if (temp.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.VerticalRocket)
						{
							temp.hexaObjectAttribute.blockType = HexaObjectDefine.BlockType.HorizontalRocket;
							temp.GetComponent<SpecialBlockSelector>().ChangeBlockType();
						}
						temp.GotoDelete();
						if (temp.hexaObjectAttribute.isObstacle)
						{
							flag = false;
						}
						if (temp.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.Shield && temp.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.None)
						{
							break;
						}
						if (flag)
						{
							temp.isRemoveSplashTile = true;
						}
						else
						{
							flag = IsSplashTile(temp);
						}
					}
				}
				else
				{
					if (!(temp == null))
					{
						continue;
					}
					TileObject tileObject4 = Singleton<CreateManager>.Instance.SelectTileData(list[l].x, list[l].y);
					if (!(tileObject4 != null))
					{
						continue;
					}
					if (tileObject4.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv1 || tileObject4.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv2 || tileObject4.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv3 || tileObject4.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv4)
					{
						tileObject4.SetSandTile();
					}
					else if (tileObject4.tileObjectAttribute.tileType == TileObjectDefine.TileType.Splash_Tile)
					{
						flag = true;
					}
					else if (tileObject4.tileObjectAttribute.tileType == TileObjectDefine.TileType.Tile_Normal && flag)
					{
						tileObject4.ChangeSplashTile();
					}
				}
			}
			StartCoroutine(Singleton<DestroyManager>.Instance.DestroyBlocks_Coroutine(list5, 0.5f, 0.01f));
			list.Clear();
			// The target is destroyed last, after all four sweeps are queued. The quest count and
			// the Fake tile reset follow it.
			Singleton<DestroyManager>.Instance.DestroBlockOne(block);
			AudioManager.PlayEffect(SoundCommon.ROCKET_ACTION);
			QuestIncreaseDart();
			if (isFake)
			{
				tile.SetSandTile();
				tile.initItemTile();
			}
		});
		// Cleanup at 1.333 s: despawn the effect, clear isUseInGameItem and the dart button, and
		// release isItemActive.
		Observable.Timer(TimeSpan.FromSeconds(1.3329999446868896)).Subscribe(delegate
		{
			if (PoolManager.Pools["PoolManager_GameUI"].IsSpawned(spawn))
			{
				PoolManager.Pools["PoolManager_GameUI"].Despawn(spawn);
			}
			GameGlobalData.isUseInGameItem = false;
			Singleton<GlobalDataManager>.Instance.isDartButton = false;
			isItemActive = false;
			if (isTutorial)
			{
				block = null;
			}
		});
	}

	/// <summary>
	/// The sand shovel works in two taps. The first tap stores the block in shovelObject[0], shows
	/// its tile hint (except in the tutorial) and starts its animation. A second tap on a different
	/// block starts a 1.534 s timed swap of the two. A tap on the same block, or any tap while both
	/// slots are set, does nothing.
	/// </summary>
	private void UseSapItem(HexaObject block, bool isTutorial = false)
	{
		UnityEngine.Debug.Log("cdc sap");
		if (shovelObject[0] == null)
		{
			shovelObject[0] = block;
			TileObject tileObject = Singleton<CreateManager>.Instance.SelectTileData(shovelObject[0].hexaObjectAttribute.x, shovelObject[0].hexaObjectAttribute.y);
			if (tileObject != null)
			{
				if (!isTutorial)
				{
					tileObject.HintObjectSetActive(true);
				}
				shovelObject[0].StartWildAni();
			}
			if (GameGlobalData.NowPlayLevel == Singleton<TutorialManager>.Instance.itemTutorialLevel && 3 == Singleton<TutorialManager>.Instance.itemTutoIndex)
			{
				string text = string.Empty;
				text = ((GameGlobalData.NowPlayLevel + 3 < 10) ? ("0" + (GameGlobalData.NowPlayLevel + 3)) : string.Empty + (GameGlobalData.NowPlayLevel + 3));
				Singleton<FacebookManager>.Instance.SendAppEventInitialLaunchFunnel(text + "-1. Tutorial: Sand Shovel Used-1");
			}
			// In the tutorial the picked block gets SetTutorialBlock and tutorialObject[0] is
			// cleared, so the tutorial's next press can make a fresh pick.
			if (isTutorial)
			{
				Singleton<TutorialManager>.Instance.CLoseNextStep();
				if (block != null)
				{
					block.SetTutorialBlock();
				}
				tutorialObject[0] = null;
			}
			block = null;
		}
		else if (shovelObject[0] != null && shovelObject[1] == null && shovelObject[0] != block)
		{
			// Second pick: the timeline moves to Item_Use and isItemActive is raised at once, so
			// Update takes no input until the final timer.
			Singleton<TimelineManager>.Instance.SetEventType(TimelineManager.EventType.Item_Use);
			shovelObject[0].InitBlock();
			shovelObject[1] = block;
			if (isTutorial)
			{
				Singleton<TutorialManager>.Instance.CLoseNextStep();
			}
			block = null;
			isItemActive = true;
			TileObject tileObject2 = Singleton<CreateManager>.Instance.SelectTileData(shovelObject[0].hexaObjectAttribute.x, shovelObject[0].hexaObjectAttribute.y);
			if (tileObject2 != null)
			{
				tileObject2.HintObjectSetActive(false);
			}
			Singleton<HintManager>.Instance.ResetHintList();
			Transform item = null;
			Transform item2 = null;
			// Each picked block is hidden and stood in for by a pooled FX_ToyShove copy that shows
			// its sprite with the layer image cleared. The second copy appears 0.2 s after the
			// first.
			item = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_ToyShove");
			item.GetComponent<Animator>().SetTrigger("ToyShove1");
			item.Find("Block").GetComponent<SpriteRenderer>().sprite = shovelObject[0].objImg.sprite;
			item.Find("Block").Find("LayerImage").GetComponent<SpriteRenderer>()
				.sprite = null;
			item.localPosition = Singleton<ObjectUtils>.Instance.GetPosFX(shovelObject[0].hexaObjectAttribute.x, shovelObject[0].hexaObjectAttribute.y);
			shovelObject[0].SetActive(false);
			AudioManager.PlayEffect(SoundCommon.INGAME_ITEM_SHOVEL_UP);
			// Timeline: at 0.2 s the second copy appears; at 0.417 s the first copy moves to the
			// second block and the use is counted; at 0.617 s the second copy moves to the first;
			// at 0.917 s and 1.117 s each copy plays its drop trigger.
			Observable.Timer(TimeSpan.FromSeconds(0.20000000298023224)).Subscribe(delegate
			{
				AudioManager.PlayEffect(SoundCommon.INGAME_ITEM_SHOVEL_UP);
				item2 = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_ToyShove");
				item2.GetComponent<Animator>().SetTrigger("ToyShove1");
				item2.Find("Block").GetComponent<SpriteRenderer>().sprite = shovelObject[1].objImg.sprite;
				item2.Find("Block").Find("LayerImage").GetComponent<SpriteRenderer>()
					.sprite = null;
				item2.localPosition = Singleton<ObjectUtils>.Instance.GetPosFX(shovelObject[1].hexaObjectAttribute.x, shovelObject[1].hexaObjectAttribute.y);
				shovelObject[1].SetActive(false);
			});
			Observable.Timer(TimeSpan.FromSeconds(0.4169999957084656)).Subscribe(delegate
			{
				item.DOLocalMove(new Vector3(shovelObject[1].transform.localPosition.x, shovelObject[1].transform.localPosition.y, item.localPosition.z), 0.5f);
				if (GameGlobalData.NowPlayLevel == Singleton<TutorialManager>.Instance.itemTutorialLevel && 3 == Singleton<TutorialManager>.Instance.itemTutoIndex)
				{
					string text2 = string.Empty;
					text2 = ((GameGlobalData.NowPlayLevel + 3 < 10) ? ("0" + (GameGlobalData.NowPlayLevel + 3)) : string.Empty + (GameGlobalData.NowPlayLevel + 3));
					Singleton<FacebookManager>.Instance.SendAppEventInitialLaunchFunnel(text2 + "-1. Tutorial: Sand Shovel Used-2");
				}
				else
				{
					Singleton<NetworkManager>.Instance.ItemUse(3);
				}
				QuestIncreaseShovel();
			});
			Observable.Timer(TimeSpan.FromSeconds(0.6169999837875366)).Subscribe(delegate
			{
				item2.DOLocalMove(new Vector3(shovelObject[0].transform.localPosition.x, shovelObject[0].transform.localPosition.y, item2.localPosition.z), 0.5f);
			});
			Observable.Timer(TimeSpan.FromSeconds(0.9169999957084656)).Subscribe(delegate
			{
				AudioManager.PlayEffect(SoundCommon.INGAME_ITEM_SHOVEL_DOWN);
				item.GetComponent<Animator>().SetTrigger("ToyShove2");
			});
			Observable.Timer(TimeSpan.FromSeconds(1.1169999837875366)).Subscribe(delegate
			{
				AudioManager.PlayEffect(SoundCommon.INGAME_ITEM_SHOVEL_DOWN);
				item2.GetComponent<Animator>().SetTrigger("ToyShove2");
				// ConvertBlockData gets both positions at 1.117 s. The blocks are shown again only
				// at 1.334 s and 1.534 s, each placed at GetPos of its own stored x and y.
				Singleton<CreateManager>.Instance.ConvertBlockData(shovelObject[0].hexaObjectAttribute.x, shovelObject[0].hexaObjectAttribute.y, shovelObject[1].hexaObjectAttribute.x, shovelObject[1].hexaObjectAttribute.y);
			});
			// The first copy is despawned and the first block reappears; its cell is passed to
			// MatchManager.AddChangedPosition after the popup closes.
			Observable.Timer(TimeSpan.FromSeconds(1.3339999914169312)).Subscribe(delegate
			{
				if (PoolManager.Pools["PoolManager_GameUI"].IsSpawned(item))
				{
					PoolManager.Pools["PoolManager_GameUI"].Despawn(item);
				}
				Singleton<ItemUsePopup>.Instance.Close();
				Singleton<GameManager>.Instance.SetItemUse();
				shovelObject[0].SetActive(true);
				shovelObject[0].transform.localPosition = Singleton<ObjectUtils>.Instance.GetPos(shovelObject[0].hexaObjectAttribute.x, shovelObject[0].hexaObjectAttribute.y);
				Singleton<MatchManager>.Instance.AddChangedPosition(shovelObject[0].hexaObjectAttribute.x, shovelObject[0].hexaObjectAttribute.y);
			});
			// Final step: the second block reappears and is registered, the button flags clear,
			// CheckBringDown runs on both blocks, tiles and selections reset, isItemActive drops
			// and the timeline moves to Sap_End. The shovel slots are cleared only here because
			// every earlier timer reads both of them.
			Observable.Timer(TimeSpan.FromSeconds(1.534000039100647)).Subscribe(delegate
			{
				if (PoolManager.Pools["PoolManager_GameUI"].IsSpawned(item2))
				{
					PoolManager.Pools["PoolManager_GameUI"].Despawn(item2);
				}
				shovelObject[1].SetActive(true);
				shovelObject[1].transform.localPosition = Singleton<ObjectUtils>.Instance.GetPos(shovelObject[1].hexaObjectAttribute.x, shovelObject[1].hexaObjectAttribute.y);
				Singleton<MatchManager>.Instance.AddChangedPosition(shovelObject[1].hexaObjectAttribute.x, shovelObject[1].hexaObjectAttribute.y);
				Singleton<GlobalDataManager>.Instance.isSapButton = false;
				GameGlobalData.isUseInGameItem = false;
				Singleton<MatchManager>.Instance.CheckBringDown(shovelObject[1]);
				Singleton<MatchManager>.Instance.CheckBringDown(shovelObject[0]);
				Singleton<GameManager>.Instance.InitTile();
				ResetDownUpAttrs();
				ResetShovelObject();
				isItemActive = false;
				Singleton<TimelineManager>.Instance.SetEventType(TimelineManager.EventType.Sap_End);
			});
		}
	}

	/// <summary>
	/// Does nothing while an item effect is running. Otherwise it plays the click sound, undoes a
	/// pending shovel pick, clears every item button flag and the item-use globals, and closes the
	/// item popup.
	/// </summary>
	private void CancelItem()
	{
		if (!isItemActive)
		{
			AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
			if (Singleton<GlobalDataManager>.Instance.isSapButton)
			{
				Singleton<GameManager>.Instance.InitTile();
				ResetShovelObject();
			}
			Singleton<GlobalDataManager>.Instance.isPunchGunButton = false;
			Singleton<GlobalDataManager>.Instance.isNetButton = false;
			Singleton<GlobalDataManager>.Instance.isDartButton = false;
			Singleton<GlobalDataManager>.Instance.isSapButton = false;
			Singleton<GlobalDataManager>.Instance.isScssorsButton = false;
			Singleton<GameManager>.Instance.SetItemUse();
			GameGlobalData.isUseInGameItem = false;
			GameGlobalData.isCheckItemTurn = false;
			Singleton<ItemUsePopup>.Instance.Close();
		}
	}

	/// <summary>
	/// Collects the blocks on the four lines from the target, each at most once, and then appends
	/// the target. Update uses the result only to highlight the dart's reach while the dart is
	/// dragged. Empty cells add nothing.
	/// </summary>
	private List<HexaObject> GetDartBlocks(HexaObject block)
	{
		List<HexaObject> list = new List<HexaObject>();
		List<DataPos> list2 = new List<DataPos>();
		HexaObject item = null;
		Singleton<ObjectUtils>.Instance.GetPositionsOfDirection(block, ObjectUtils.PositionType.Top, ref list2, HexaObjectDefine.BlockType.Normal);
		for (int i = 0; i < list2.Count; i++)
		{
			item = Singleton<CreateManager>.Instance.SelectBlockData(list2[i].x, list2[i].y);
			if (item != null && !list.Contains(item))
			{
				list.Add(item);
			}
		}
		list2.Clear();
		Singleton<ObjectUtils>.Instance.GetPositionsOfDirection(block, ObjectUtils.PositionType.Down, ref list2, HexaObjectDefine.BlockType.Normal);
		for (int j = 0; j < list2.Count; j++)
		{
			item = Singleton<CreateManager>.Instance.SelectBlockData(list2[j].x, list2[j].y);
			if (item != null && !list.Contains(item))
			{
				list.Add(item);
			}
		}
		list2.Clear();
		Singleton<ObjectUtils>.Instance.GetPositionsOfDirection(block, ObjectUtils.PositionType.Left, ref list2, HexaObjectDefine.BlockType.Normal);
		for (int k = 0; k < list2.Count; k++)
		{
			item = Singleton<CreateManager>.Instance.SelectBlockData(list2[k].x, list2[k].y);
			if (item != null && !list.Contains(item))
			{
				list.Add(item);
			}
		}
		list2.Clear();
		Singleton<ObjectUtils>.Instance.GetPositionsOfDirection(block, ObjectUtils.PositionType.Right, ref list2, HexaObjectDefine.BlockType.Normal);
		for (int l = 0; l < list2.Count; l++)
		{
			item = Singleton<CreateManager>.Instance.SelectBlockData(list2[l].x, list2[l].y);
			if (item != null && !list.Contains(item))
			{
				list.Add(item);
			}
		}
		list2.Clear();
		list.Add(block);
		return list;
	}

	/// <summary>
	/// True only in splash mode and only for a non-null block whose tile is a Splash_Tile. A null
	/// block or any other game mode gives false.
	/// </summary>
	private bool IsSplashTile(HexaObject block)
	{
		if (GameGlobalData.GAME_MODE == GameGlobalData.GAME_SPLASH && block != null)
		{
			TileObject tileObject = Singleton<CreateManager>.Instance.SelectTileData(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);
			if (tileObject.tileObjectAttribute.tileType == TileObjectDefine.TileType.Splash_Tile)
			{
				return true;
			}
		}
		return false;
	}
}
