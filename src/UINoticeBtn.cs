/*
 * Exposes the notice Button and shows or hides the whole object that holds it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UINoticeBtn : MonoBehaviour
{
    [SerializeField] Button btnNotice;

    public Button BtnNotice { get { return btnNotice; } }

    public void SetActiveButton(bool bActive)
    {
        this.gameObject.SetActive(bActive);
    }

}
