/*
 * Pairs an icon with a count string, both set together through Init.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIImageTextPair : MonoBehaviour
{
    public Image imgIcon;

    public Text txtCount;


    public void Init(Sprite newSprite, string count)
    {
        this.imgIcon.sprite = newSprite;
        this.txtCount.text  = count;
    }
}
