/*
 * Drives the level-info popup's view: three title texts and pivots for the normal, hard and crown
 * variants, goal and booster slots, three buff timers, a tutorial overlay, an ad booster slot, and
 * a play button whose pulse animation and hat effect depend on challenge mode and
 * GameGlobalData.oneClearInfo. Callers are expected to call SetChallengeMode first, since it
 * stores isChallengeMode, and SetOneClearBooster then reads that flag. From it and oneClearInfo,
 * SetOneClearBooster decides whether to start the button pulse at once or show the hat effect for
 * the current step first. Clicks reach the owner through the three click handlers, which forward
 * to optional Action fields. The booster, ad and goal classes below are per-slot views the popup
 * references, and a booster's own locked state blocks its badge and talk bubble.
 */
using System.Collections.Generic;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace ToyParty.UI
{
    /// <summary>
    /// Serialized fields are wired in the inspector; the setters below dereference them directly,
    /// so each reference must be assigned before the method that uses it is called.
    /// </summary>
    public class UILevelInfo : MonoBehaviour
    {
        [SerializeField]
        private Text txtTitle;

        [SerializeField]
        private Text txtTitleHardLevel;

        [SerializeField]
        private Text txtTitleChampLevel;


        [Header("Normal Level")]
        [SerializeField]
        private GameObject goNormalLevelPivot;

        /// <summary>
        /// The three variant pivots are exposed read-only so the owner can toggle which layout is
        /// visible; nothing in this class activates or hides them.
        /// </summary>
        public GameObject NormalLevelPivot
        {
            get
            {
                return goNormalLevelPivot;
            }

        }

        [Header("Hard Level")]
        [SerializeField]
        private GameObject goHardLevelPivot;

        public GameObject HardLevelPivot
        {
            get
            {
                return goHardLevelPivot;
            }

        }

        [Header("Crown Level")]
        [SerializeField]
        private GameObject goCrownLevelPivot;

        public GameObject CrownLevelPivot
        {
            get
            {
                return goCrownLevelPivot;
            }

        }

        /// <summary>
        /// Filled and driven by the owner; this class never reads the list, so the number of goal
        /// slots and their order are decided outside it.
        /// </summary>
        [Header("Goal")]
        public List<UILevelInfoGoal> listGoals = new List<UILevelInfoGoal>();

        public Text txtGoalScore;


        /// <summary>
        /// Each booster slot's locked flag suppresses its best-item badge and talk bubble, as
        /// UILevelInfoBooster shows.
        /// </summary>
        [Header("Boosters")]
        public UILevelInfoBooster uiBoosterMove3;

        public UILevelInfoBooster uiBoosterUFO;

        public UILevelInfoBooster uiBoosterTurtle;


        [Header("Turtle Buff")]
        [SerializeField]
        private GameObject goTurtleBuff;
        public GameObject TurtleBuff
        {
            get
            {
                return goTurtleBuff;
            }
        }

        [SerializeField]
        private Text txtTurtleBuffReaminTime;

        /// <summary>
        /// The time string arrives already formatted. The font is refreshed through LocaleManager
        /// before the text is written, so it renders in the current locale's font. The UFO and
        /// rocket setters below do the same in the same order.
        /// </summary>
        public void SetTurtleBuffTime(string time)
        {
            Singleton<LocaleManager>.Instance.UpdateFont(txtTurtleBuffReaminTime);
            txtTurtleBuffReaminTime.text = time;
        }


        [Header("UFO Buff")]
        [SerializeField]
        private GameObject goUFOBuff;
        public GameObject UFOBuff
        {
            get
            {
                return goUFOBuff;
            }
        }


        [SerializeField]
        private Text txtUFOBuffReaminTime;

        public void SetUFOBuffTime(string time)
        {
            Singleton<LocaleManager>.Instance.UpdateFont(txtUFOBuffReaminTime);
            txtUFOBuffReaminTime.text = time;
        }


        [Header("Rocket Buff")]
        [SerializeField]
        private GameObject goRocketBuff;
        public GameObject RocketBuff
        {
            get
            {
                return goRocketBuff;
            }
        }

        [SerializeField]
        private Text txtRocketBuffReaminTime;

        public void SetRocketBuffTime(string time)
        {
            Singleton<LocaleManager>.Instance.UpdateFont(txtRocketBuffReaminTime);
            txtRocketBuffReaminTime.text = time;
        }

        [Header("Tutorial")]
        [SerializeField]
        private GameObject goTutorial;

        [SerializeField]
        private RectTransform rtArrow;

        [SerializeField]
        private Image imgCharacter;

        [SerializeField]
        private Text txtCharacterName;

        [SerializeField]
        private Text txtTutorialDesc;

        /// <summary>
        /// Indexed directly by SetTutorialCharacterImage; an index below zero or at or above Length
        /// throws IndexOutOfRangeException.
        /// </summary>
        public Sprite[] charImage;

        public void SetActiveTutorial(bool bActive)
        {
            goTutorial.SetActive(bActive);
        }

        /// <summary>
        /// Reads activeSelf, so it still reports true while an inactive parent keeps the overlay
        /// hidden.
        /// </summary>
        public bool IsActiveTutorial { get { return goTutorial.activeSelf; } }

        public void SetArrowAnchor(Vector2 pos)
        {
            rtArrow.anchoredPosition = pos;
        }

        /// <summary>
        /// SetNativeSize after the sprite swap resizes the Image to the new sprite's pixel size, so
        /// characters of different sizes are not stretched into the previous rect.
        /// </summary>
        public void SetTutorialCharacterImage(int indexImage)
        {
            this.imgCharacter.sprite = charImage[indexImage];
            imgCharacter.SetNativeSize();
        }

        public void SetCharcterName(string newName)
        {
            Singleton<LocaleManager>.Instance.UpdateFont(txtCharacterName);
            this.txtCharacterName.text = newName;
        }

        public void SetTutorialDesc(string desc)
        {
            Singleton<LocaleManager>.Instance.UpdateFont(txtTutorialDesc);
            txtTutorialDesc.text = desc;
        }

        [Header("AD")]
        public UILevelInfoAD uiAD;

        /// <summary>
        /// The same title goes into all three variant texts whichever pivot is shown, so switching
        /// variants later needs no second call.
        /// </summary>
        public void SetLevelText(string title)
        {
            Singleton<LocaleManager>.Instance.UpdateFont(txtTitle);
            txtTitle.text = title;

            Singleton<LocaleManager>.Instance.UpdateFont(txtTitleHardLevel);
            txtTitleHardLevel.text = title;

            Singleton<LocaleManager>.Instance.UpdateFont(txtTitleChampLevel);
            txtTitleChampLevel.text = title;
        }


        public GameObject defaultButtonFrame;

        public GameObject challengeButtonFrame;

        [SerializeField]
        private Animator animatorPlayButton;

        /// <summary>
        /// Disabling the Animator freezes the button at whatever scale the animation had reached,
        /// which is why the scale is reset to one afterwards.
        /// </summary>
        public void StopPlayButtonAnim()
        {
            animatorPlayButton.enabled = false;
            animatorPlayButton.transform.localScale = Vector3.one;
        }

        /// <summary>
        /// Plays FX_ButtonScale_Start on layer 0 from normalized time 0, so a call in the middle of
        /// the animation restarts it instead of continuing.
        /// </summary>
        public void PlayPlayButtonAnim()
        {
            animatorPlayButton.enabled = true;
            animatorPlayButton.Play("FX_ButtonScale_Start", 0, 0);
        }

        /// <summary>
        /// Written only by SetChallengeMode and read by SetOneClearBooster; it stays false until
        /// SetChallengeMode runs.
        /// </summary>
        private bool isChallengeMode;

        [SerializeField]
        private GameObject goHatPivot;

        [SerializeField]
        private GameObject[] goHatFXs;

        public void SetActivePivotHat(bool bActive)
        {
            goHatPivot.SetActive(bActive);
        }

        /// <summary>
        /// Delays in seconds used by SetOneClearBooster: the button pulse starts hatFXLenght after
        /// the hat effect appears, and the hat sound after hatSoundDelay. With 2.5 and 0.3, the
        /// sound plays 2.2 s before the pulse begins.
        /// </summary>
        private float hatFXLenght = 2.5f;
        private float hatSoundDelay = 0.3f;

        /// <summary>
        /// step is 1-based: step 2 activates goHatFXs[1] and deactivates the others, while step 0
        /// or any step above Length deactivates all of them. The chosen effect's Animator gets IDLE
        /// true when showHatFX is already false, so it goes to its idle state. When showHatFX is
        /// true, the effect plays in full and the flag is cleared, so a later call shows the idle
        /// form.
        /// </summary>
        public void SetActiveHatFX(int step)
        {
            for (int i = 0; i < goHatFXs.Length; i++)
            {
                goHatFXs[i].SetActive(step - 1 == i);
                if(step - 1 == i)
                {
                    goHatFXs[i].GetComponent<Animator>().SetBool("IDLE", !GameGlobalData.oneClearInfo.showHatFX);

                    if (GameGlobalData.oneClearInfo.showHatFX)
                        GameGlobalData.oneClearInfo.showHatFX = false;
                }
            }
        }

        /// <summary>
        /// A player whose game_level is below GameGlobalData.challengeLevel gets challenge mode
        /// forced off whatever was requested. Afterwards exactly one of the two button frames is
        /// active. Both frames share the same local position: the fixed hard-level offset for hard
        /// levels, zero otherwise.
        /// </summary>
        public void SetChallengeMode(bool bChallengeMode, bool isHardLevel)
        {
            if (Singleton<NetworkManager>.Instance.userInfo.game_level < GameGlobalData.challengeLevel)
            {
                bChallengeMode = false;
            }

            isChallengeMode = bChallengeMode;


            Vector3 hardPos = isHardLevel ? new Vector3(0, -69, 0) : Vector3.zero;
            defaultButtonFrame.SetActive(!bChallengeMode);
            defaultButtonFrame.transform.localPosition = hardPos;
            challengeButtonFrame.SetActive(bChallengeMode);
            challengeButtonFrame.transform.localPosition = hardPos;

        }

        /// <summary>
        /// Depends on SetChallengeMode having run first, because it branches on isChallengeMode. In
        /// challenge mode, or when the one-clear offer is unavailable, it only starts the button
        /// pulse, and in the unavailable case the hat pivot is also hidden. Otherwise the pulse is
        /// stopped before the hat is shown, so the two effects don't play together.
        /// </summary>
        public void SetOneClearBooster()
        {
            if (isChallengeMode)
            {
                PlayPlayButtonAnim();
                return;
            }

            goHatPivot.SetActive(GameGlobalData.oneClearInfo.IsAvailable);

            if (!GameGlobalData.oneClearInfo.IsAvailable)
            {
                PlayPlayButtonAnim();
                return;
            }

            int step = GameGlobalData.oneClearInfo.step.Value;

            // With isStayMax set the step is raised by one before picking an effect; for example,
            // a stored step of 3 becomes 4 and selects goHatFXs[3].
            if (GameGlobalData.oneClearInfo.isStayMax)
            {
                step++;
            }

            StopPlayButtonAnim();

            // showHatFX must be read here, before SetActiveHatFX clears it. On the first showing,
            // the sound and the button pulse wait for their timers. AddTo ties both timers to this
            // GameObject, so destroying the popup disposes any timer that has not yet fired.
            if (GameGlobalData.oneClearInfo.showHatFX)
            {
                SetActiveHatFX(step);

                Observable.Timer(System.TimeSpan.FromSeconds(hatSoundDelay))
                    .Subscribe(_ =>
                    {
                        AudioManager.PlayEffect(SoundCommon.ONE_CLEAR_HAT_ON, false);
                    })
                    .AddTo(gameObject);

                Observable.Timer(System.TimeSpan.FromSeconds(hatFXLenght))
                    .Subscribe(_ =>
                    {
                        PlayPlayButtonAnim();
                    })
                    .AddTo(gameObject);

            }
            else
            {
                // When the effect has already been shown once, the hat appears already idle and
                // the pulse starts without waiting.
                SetActiveHatFX(step);

                PlayPlayButtonAnim();
            }
        }

        /// <summary>
        /// All three callbacks are assigned by the owner, and each handler checks for null, so a
        /// click with no subscriber does nothing.
        /// </summary>
        public System.Action OnCloseClicked;

        public void CloseClickHandler()
        {
            if (this.OnCloseClicked != null)
            {
                this.OnCloseClicked();
            }
        }

        public System.Action OnPlayClicked;

        public void PlayClickHandler()
        {
            if (this.OnPlayClicked != null)
            {
                this.OnPlayClicked();
            }
        }

        public System.Action OnPlayChallengeClicked;

        public void PlayChallengeClickHandler()
        {
            if (this.OnPlayChallengeClicked != null)
            {
                this.OnPlayChallengeClicked();
            }
        }
    } 




    /// <summary>
    /// View of the ad booster slot; its buttons, check mark, icon and background are driven by the
    /// caller through the accessors and setters, and SetActive toggles the whole slot.
    /// </summary>
    public class UILevelInfoAD : MonoBehaviour
    {
        [SerializeField]
        private RectTransform pivot;

        public RectTransform Pivot { get { return pivot; } }


        [SerializeField]
        private Button btnAD;

        public Button ButtonAD { get { return btnAD; } }


        [SerializeField]
        private Button btnADBottom;

        public Button ButtonADBottom { get { return btnADBottom; } }


        [SerializeField]
        private GameObject goChecked;

        public GameObject Checked
        {
            get
            {
                return goChecked;
            }
        }

        [SerializeField]
        private GameObject goFxSelected;

        [SerializeField]
        private Image imgBoosterIcon;


        public void SetBoosterIcon(Sprite newSpirte)
        {
            this.imgBoosterIcon.sprite = newSpirte;
        }

        [SerializeField]
        private Image imgBG;


        public void SetBGColor(Color newColor)
        {
            this.imgBG.color = newColor;
        }

        [SerializeField]
        private GameObject goADButton;

        public Transform ADBtnTransform
        {
            get
            {
                return goADButton.transform;
            }
        }

        public void SetActiveADButton(bool bActive)
        {
            goADButton.SetActive(bActive);
        }


        public void SetActive(bool bActive)
        {
            this.gameObject.SetActive(bActive);
        }

        /// <summary>
        /// Toggles the Button component's enabled flag; its interactable property is left
        /// unchanged.
        /// </summary>
        public void SetActiveButton(bool bActive)
        {
            btnAD.enabled = bActive;
        }

        /// <summary>
        /// Only for activation in the in-game scene, every child transform found under the effect
        /// is first reset to local scale one. The root is skipped by name, and so is any child that
        /// shares its name. Deactivation just hides the effect.
        /// </summary>
        public void SetActiveSelectFX(bool bActive)
        {
            if (bActive && GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
            {
                Transform[] childs = goFxSelected.GetComponentsInChildren<Transform>();

                foreach (Transform t in childs)
                {
                    if (t.name == goFxSelected.name)
                        continue;

                    t.localScale = Vector3.one;
                }
            }

            goFxSelected.SetActive(bActive);
        }
    }


    /// <summary>
    /// View of one booster slot. Its locked flag is the active state of goLocked as set by
    /// SetActiveLocked, and it forces the best-item badge and talk bubble off, so the lock should
    /// be set before either is shown.
    /// </summary>
    public class UILevelInfoBooster : MonoBehaviour
    {
        [SerializeField]
        private RectTransform root;

        public RectTransform Pivot
        {
            get
            {
                return root;
            }
        }


        [SerializeField]
        private GameObject goIcon;


        [SerializeField]
        private GameObject goSelectFX;

        [SerializeField]
        private Button btnItem;

        public Button ItemButton
        {
            get
            {
                return btnItem;
            }
        }


        [SerializeField]
        private Image imgBG;



        [Header("Reamin")]
        [SerializeField]
        private GameObject goRemainCount;

        [SerializeField]
        private Text txtRemainCount;



        [Header("Add")]
        [SerializeField]
        private GameObject goAddItem;


        [Header("Free")]
        [SerializeField]
        private GameObject goFree;


        [Header("Check")]
        [SerializeField]
        private GameObject goCheckIcon;

        [Header("Locked")]
        [SerializeField]
        private GameObject goLocked;

        [Header("Locked 1")]
        [SerializeField]
        private GameObject lockOnject;

        [Header("Locked 1")]
        [SerializeField]
        private Text lockText;

        [Header("ItemEarnPosition")]
        [SerializeField]
        private Transform itemEarnedPos;

        [Header("HardLevel")]
        [SerializeField]
        private GameObject goBestItem;


        [SerializeField]
        private GameObject goTalkBubble;

        [SerializeField]
        private RectTransform trTalkBubbleBG;


        /// <summary>
        /// Returns the world position of itemEarnedPos, not a local one.
        /// </summary>
        public Vector3 ItemMoveToPosition
        {
            get
            {
                return this.itemEarnedPos.position;
            }
        }

        /// <summary>
        /// A locked slot overrides bActive to false. When shown, the badge starts at scale zero and
        /// then, after a 0.5 s delay, grows to endScale over 0.2 s with an OutBack overshoot.
        /// </summary>
        public void SetActiveBestItem(bool bActive, float endScale = 1)
        {
            if (IsLocked)
            {
                bActive = false;
            }

            
            this.goBestItem.SetActive(bActive);
            
            if (bActive)
            {
                this.goBestItem.transform.localScale = Vector3.zero;
                this.goBestItem.transform.DOScale(endScale, 0.2f).SetEase(Ease.OutBack).SetDelay(0.5f);
            }
        }

        /// <summary>
        /// Uses the same lock check and pop-in tween as SetActiveBestItem, always ending at scale
        /// one, and recenters the bubble's background before the tween starts.
        /// </summary>
        public void SetActiveTalkBubble(bool bActive)
        {
            if (IsLocked)
            {
                bActive = false;
            }

            this.goTalkBubble.SetActive(bActive);

            if (bActive)
            {
                SetTalkBubbleMoveToCenter();

                this.goTalkBubble.transform.localScale = Vector3.zero;
                this.goTalkBubble.transform.DOScale(1, 0.2f).SetEase(Ease.OutBack).SetDelay(0.5f);
            }
        }

        /// <summary>
        /// Sets the background's x to the negated anchored x of this slot, cancelling the slot's
        /// own horizontal offset; for example, a slot at x = 120 puts the background at x = -120.
        /// The y value is kept.
        /// </summary>
        private void SetTalkBubbleMoveToCenter()
        {
            Vector2 orivotPos = this.trTalkBubbleBG.anchoredPosition;
            orivotPos.x = -1 * this.GetComponent<RectTransform>().anchoredPosition.x;

            this.trTalkBubbleBG.anchoredPosition = orivotPos;
        }

        /// <summary>
        /// Same scene check and child scale reset as UILevelInfoAD.SetActiveSelectFX, applied to
        /// goSelectFX.
        /// </summary>
        public void SetActiveSelectFX(bool bActive)
        {
            if (bActive && GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
            {
                Transform[] childs = goSelectFX.GetComponentsInChildren<Transform>();

                foreach (Transform t in childs)
                {
                    if (t.name == goSelectFX.name)
                        continue;

                    t.localScale = Vector3.one;
                }
            }

            goSelectFX.SetActive(bActive);
        }

        public void SetActiveLevelLockText(bool bActive)
        {
            lockText.gameObject.SetActive(bActive);
        }

        /// <summary>
        /// Formats the level as "Lv " followed by the number, so 12 gives "Lv 12"; unlike the
        /// popup's titles, this text gets no font refresh.
        /// </summary>
        public void SetLevelUnlockText(int level)
        {
            lockText.text = "Lv " + level.ToString();
        }
        public void SetActiveIcon(bool bActive)
        {
            goIcon.SetActive(bActive);
        }

        public void SetBGColor(Color c)
        {
            this.imgBG.color = c;
        }

        public void SetActiveLocked(bool bActive)
        {
            goLocked.SetActive(bActive);
        }

        public void SetActiveLockedImage(bool bActive)
        {
            lockOnject.SetActive(bActive);
        }

        /// <summary>
        /// Reflects only SetActiveLocked; lockOnject, which SetActiveLockedImage toggles, has no
        /// effect on it.
        /// </summary>
        public bool IsLocked { get { return goLocked.activeSelf; } }




        public void SetActiveReaminCount(bool bActive)
        {
            goRemainCount.SetActive(bActive);
        }

        public void SetRemainCount(int count)
        {
            this.txtRemainCount.text = count.ToString();
        }

        /// <summary>
        /// Tints both the count's background Image and its text, so goRemainCount must carry an
        /// Image component.
        /// </summary>
        public void SetRemainCountColor(Color c)
        {
            this.goRemainCount.GetComponent<Image>().color = c;
            this.txtRemainCount.color = c;
        }

        public void SetActiveAddItem(bool bActive)
        {
            goAddItem.SetActive(bActive);
        }

        public void SetActiveFree(bool bActive)
        {
            goFree.SetActive(bActive);
        }


        public void SetActiveCheck(bool bActive)
        {
            goCheckIcon.SetActive(bActive);
        }

        public bool IsChecked { get { return goCheckIcon.activeSelf; } }


    }




    /// <summary>
    /// One goal slot: an icon and an integer count shown as plain digits.
    /// </summary>
    public class UILevelInfoGoal : MonoBehaviour
    {
        [SerializeField]
        private Image imgIcon;

        [SerializeField]
        private Text txtCount;

        public void SetActive(bool bActive)
        {
            this.gameObject.SetActive(bActive);
        }

        public void SetIcon(Sprite newSprite)
        {
            this.imgIcon.sprite = newSprite;
        }

        public void SetCount(int count)
        {
            this.txtCount.text = count.ToString();
        }
    }
}
