/*
 * Shows one minimap row: the stage number, the gold and crystal counts out of 15, and frames for
 * the current, locked and complete states. Clicking it passes the stored stage to
 * MiniMap.OnSlotMoveToClick.
 */
using UnityEngine;
using UnityEngine.UI;

public class MiniMapSlot : MonoBehaviour
{
    int stage;
    public Text txtStage;
    public Text txtGold;
    public Text txtCrystal;

    [SerializeField]
    private GameObject goCurrentFrame;
    [SerializeField]
    private GameObject goLockFrame;
    [SerializeField]
    private GameObject goCompleteIcon;

    public void Initialize(int _stage, int gold, int cristal, int playerLastStage)
    {
        stage = _stage;
        txtStage.text = string.Format("{0}", _stage);
        txtGold.text = string.Format("{0}/15", gold);
        txtCrystal.text = string.Format("{0}/15", cristal);

        // A slot is locked when its stage is above the player's stage. With the player on stage 3,
        // stage 4 is locked and stage 3 gets the current frame.
        bool isLock = playerLastStage < _stage;
        goCurrentFrame.SetActive(_stage == playerLastStage);
        goLockFrame.SetActive(isLock);
        // Complete only when both counts are exactly 15.
        goCompleteIcon.SetActive((gold == 15) && (cristal == 15));
    }

    public void UpdateLocked(int playerLastStage)
    {
        // Refreshes only the lock frame. The current frame and completion icon keep the values set
        // by Initialize.
        bool isLock = playerLastStage < stage;
        goLockFrame.SetActive(isLock);
    }

    public void OnMoveToClick()
    {
        Singleton<MiniMap>.Instance.OnSlotMoveToClick(stage);
    }
}
