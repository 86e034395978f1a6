/*
 * Inspector-assigned UI references for a reward box: a list of entries, each grouping an icon, a
 * count text, a lock icon and a level text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class ImageTextPair
{
	public Image imgIcon;

	public Text txtCount;

	public GameObject goLockIcon;

	public Text txtUnlockLV;
}

public class FXWelcomebackRewardBox : MonoBehaviour
{
	public List<ImageTextPair> listImgTxtPair = new List<ImageTextPair>();
}
