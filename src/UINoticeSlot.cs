/*
 * Shows one notice reward as an icon and a count, or hides itself when there is no reward.
 */
using UnityEngine;
using UnityEngine.UI;

public class UINoticeSlot : MonoBehaviour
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
        // Visibility is set before the early return, so a pid 0 slot ends up hidden and skips the
        // image lookup below, which would read index -1.
        this.gameObject.SetActive(pid != 0);

        if (pid == 0)
        {
            return;
        }

        imgIcon.sprite = Singleton<ImageManager>.Instance.PackageItemImage[pid - 1];

        // pid 11 and pid 13 format count with GameUtils.SecToHM; any other pid shows x and the
        // number. For example, pid 4 with count 2 gives "x2" and the icon PackageItemImage[3].
        if (pid == 11 || pid == 13)
        {
            txtCount.text = GameUtils.SecToHM(count);
        }
        else
        {
            txtCount.text = string.Format("x{0}", count.ToString());
        }
    }

    /// <summary>
    /// Maps pid 0 through 8 to the same index and pid 15 to 9; any other value, such as 12 or -1,
    /// gives 0.
    /// </summary>
    private int pidToImageIndex(int pid)
    {
        int index = 0;

        if (0 <= pid && pid <= 8)
        {
            index = pid;
        }
        else if (pid == 15)
        {
            index = 9;
        }

        return index;
    }
    #endregion
}
