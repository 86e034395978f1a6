using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Look of a level ball on the stage map; the value indexes StageManager.levelballSpriteList
/// (indices 2..6 hold the cleared balls with 0..4 stars).
/// </summary>
public enum LevelBallType
{
    LOCK = 0,
    NORMAL = 1,
    /// <summary>
    /// HARD is 7, past the cleared-ball sprites at 2..6, so it indexes its own sprite.
    /// </summary>
    HARD = 7,
}

/// <summary>
/// One level ball of the stage map (pooled "Levelball" prefab): the button, the ball image, the level number,
/// the outline and idle animation of a fully starred ball, and the hard-level base.
/// </summary>
public class LevelBall : MonoBehaviour
{
    public Button btnLevelBall;
    public Image imgLevelBall;
    public Text txt;
    public BetterOutline outline;
    public Animator animator;
    public GameObject goHardLevelBottom;

    private Vector3 textLocalPosition;

    public RectTransform rectTransform
    {
        // The cast works only on a UI object. On a plain Transform it throws InvalidCastException.
        get { return (RectTransform)transform; }
    }

    private void Awake()
    {
        if (txt != null)
        {
            // Keeps the text's prefab position so OnDespawn can put it back after the stage moves
            // the text to its text canvas.
            textLocalPosition = txt.transform.localPosition;
        }
    }

    /// <summary>
    /// Shows the ball sprite, moved by offset (hard and starred balls are drawn off centre).
    /// </summary>
    public void SetLevelBallImage(Sprite sprite, Vector2 offset)
    {
        if (imgLevelBall == null)
        {
            return;
        }

        imgLevelBall.sprite = sprite;
        // Sprites differ in size, so the image takes each sprite's own size before the offset is
        // applied.
        imgLevelBall.SetNativeSize();
        imgLevelBall.rectTransform.anchoredPosition = offset;
    }

    public void SetActiveHardLevelBottom(bool isActive)
    {
        if (goHardLevelBottom != null)
        {
            goHardLevelBottom.SetActive(isActive);
        }
    }

    /// <summary>
    /// Called before the ball goes back to the pool: takes back its number text (the stage moves it to its text canvas)
    /// and clears the button.
    /// </summary>
    public void OnDespawn()
    {
        // The text is reparented only when it was moved away. worldPositionStays false keeps the
        // stored local position meaningful under this ball.
        if (txt != null && txt.transform.parent != transform)
        {
            txt.transform.SetParent(transform, false);
            txt.transform.localPosition = textLocalPosition;
        }

        if (btnLevelBall != null)
        {
            // A pooled ball is reused for other levels, so old click handlers and a disabled
            // button must not carry over.
            btnLevelBall.onClick.RemoveAllListeners();
            btnLevelBall.interactable = true;
        }

        if (animator != null)
        {
            // Hidden so a reused ball does not keep the starred idle animation.
            animator.gameObject.SetActive(false);
        }

        SetActiveHardLevelBottom(false);
    }
}
