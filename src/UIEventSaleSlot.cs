/*
 * Fills one sale slot with an item icon and a count label, both chosen by pid.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIEventSaleSlot : MonoBehaviour
{
    // ------------------------------------------------------------------
    #region Field
    // ------------------------------------------------------------------
    [SerializeField] private Image imgIcon;
    [SerializeField] private Text txtCount;
    #endregion
    
    // ------------------------------------------------------------------
    #region Function
    // ------------------------------------------------------------------
    public void Setup(int pid, int count)
    {
        // pid is 1-based here: pid 1 reads PackageItemImage[0], and a pid of 0 or less would index
        // before the start.
        imgIcon.sprite = Singleton<ImageManager>.Instance.PackageItemImage[pid - 1];
        
        // pid 9 shows the bare number, pid 11 passes count to GameUtils.SecToHour, and any other
        // pid gets an x prefix; for example, pid 3 with count 5 shows "x5".
        if(pid == 9)
        {
            txtCount.text = $"{count}";
        }
        else if(pid == 11)
        {
            txtCount.text = GameUtils.SecToHour(count);
        }
        else
        {
            txtCount.text = $"x{count}";
        }
    }
    #endregion
}
