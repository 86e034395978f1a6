/*
 * Fills one gacha prize slot with its icon, an amount label and the ball sprites for ballIDX.
 */
using UnityEngine;
using UnityEngine.UI;

public class GachaBallItem : MonoBehaviour
{
	[SerializeField] public Image ItemImage;
	[SerializeField] public Text ItemText;

	[SerializeField] public Image UpBallImage;
	[SerializeField] public Image DownBallImage;

	public void SetBallItem(int id, int num, int ballIDX)
	{
		ItemImage.sprite = ImageManager.Instance.GetIconImage(id);

		// Below 1800, num is shown as a count; otherwise it is shown as whole minutes or hours by
		// truncating division. So 2700 gives "45min", 5400 gives "1hr" and 7200 gives "2hr".
		if (num < 1800)
		{
			ItemText.text = "x" + num.ToString();
		}
		else if (num < 3600)
		{
			ItemText.text = (num / 60).ToString() + "min";
		}
		else
		{
			ItemText.text = (num / 60 / 60).ToString() + "hr";
		}


		// The ball sprites change only when both images are assigned.
		if (UpBallImage != null && DownBallImage != null)
		{
			UpBallImage.sprite = ImageManager.Instance.GachaBallUpImage[ballIDX];
			DownBallImage.sprite = ImageManager.Instance.GachaBallDownImage[ballIDX];
		}

	}

}
