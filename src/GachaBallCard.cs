/*
 * Shows one gacha result card with the costume icon, the amount won, the ball's upper and lower
 * sprites, and a progress gauge that tweens from the count before this draw to the count after it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GachaBallCard : MonoBehaviour
{
	[SerializeField] public GameObject CardRoot;

	[SerializeField] public Image CostumeImage;
	[SerializeField] public Image GradeImage;
	[SerializeField] public Text CostumeText;

	[SerializeField] public Text GuageText;
	[SerializeField] public Slider GuageSlider;

	[SerializeField] public Image UpBallImage;
	[SerializeField] public Image DownBallImage;

	public void SetActiveCard(bool bActive)
	{
		CardRoot.SetActive(bActive);
	}

	public void SetCard(int id, int itemCount, string grade, int nowCount, int maxCount,int ballIDX, bool isOpenAni = false, int dupleCardCount = 0)
	{
		if (!CardRoot.activeSelf)
			SetActiveCard(true);

		CostumeImage.sprite = ImageManager.Instance.GetIconImage(id);

		CostumeText.text = "x" + itemCount.ToString();

		// With nowCount 7, dupleCardCount 2, itemCount 3 and maxCount 10, the tween ends at 0.5,
		// starts at 0.2, and the label reads "5/10".
		float fPrevVlaue = ((float)(nowCount-dupleCardCount) / (float)maxCount);
		float value = ((float)((nowCount-dupleCardCount) - (itemCount)) / (float)maxCount);

		// At or past the maximum, the label shows max/max and the tween end is clamped to 1.
		if (fPrevVlaue >= 1.0f)
		{
			GuageText.text = maxCount.ToString() + "/" + maxCount.ToString();
			fPrevVlaue = 1;
		}
		else
		{
			GuageText.text = (nowCount-dupleCardCount).ToString() + "/" + maxCount.ToString();
		}

		// Kills any running tween so a reused card doesn't keep animating toward its previous
		// value.
		GuageSlider.DOKill();
		GuageSlider.value = value;

		// With isOpenAni true, the slider stays at the pre-draw value and no tween starts.
		if(isOpenAni == false)
		GuageSlider.DOValue(fPrevVlaue, 1.0f);

		if (UpBallImage != null && DownBallImage != null)
		{
			UpBallImage.sprite = ImageManager.Instance.GachaBallUpImage[ballIDX];
			DownBallImage.sprite = ImageManager.Instance.GachaBallDownImage[ballIDX];
		}

	}

}
