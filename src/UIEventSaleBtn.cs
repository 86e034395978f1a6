/*
 * Wraps an event sale button's serialized parts. It can show or hide the whole object, exposes the
 * Button, swaps the background texture and resizes it to native size, and sets the remaining-time
 * text as given.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIEventSaleBtn : MonoBehaviour
{
    [SerializeField] Button btn;
    [SerializeField] RawImage imgBG;
    [SerializeField] Text txtRemainTime;

    public void SetActive(bool bActive)
    {
        this.gameObject.SetActive(bActive);
    }

    public Button Btn
    {
        get { return btn; }
    }

    public void SetBGImage(Texture newImage)
    {
        imgBG.texture = newImage;
        imgBG.SetNativeSize();
    }

    public void SetRemainTime(string txt)
    {
        txtRemainTime.text = txt;
    }
}
