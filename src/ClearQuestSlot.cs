/*
 * Fills one quest of the level clear popup in two calls. SetSlot reads the quest from
 * NetworkManager.questInfoList and shows its text, count, bar and complete mark as they stood
 * before this level. SetAnimation then moves the bar with DOTween to the progress after the level,
 * and OnFilled sets the final count and mark. The private fields carry the goal and both progress
 * values from the first call to the second.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One quest of the level clear popup: the quest text and its progress bar, which fills with what this level added.
/// </summary>
public class ClearQuestSlot : MonoBehaviour
{
    public Text txtDescription;
    public Text txtProgress;
    public Slider sliderProgress;
    public GameObject goComplete;
    public Animator animator;

    public float fillTime = 1f;

    /// <summary>
    /// Stays -1 until SetSlot runs, and SetAnimation does nothing while it is below 0.
    /// </summary>
    private int questIndex = -1;
    private int progressBefore;
    private int progressAfter;
    private int goal;

    /// <summary>
    /// Shows quest questIndex (0..2 of NetworkManager.questInfoList) as it was before this level.
    /// </summary>
    public void SetSlot(int questIndex)
    {
        this.questIndex = questIndex;

        if (Singleton<NetworkManager>.Instance.questInfoList == null || questIndex < 0 || questIndex >= Singleton<NetworkManager>.Instance.questInfoList.Count)
        {
            gameObject.SetActive(false);
            return;
        }

        QuestInfo_Json info = Singleton<NetworkManager>.Instance.questInfoList[questIndex];

        // the result of the level is already counted in process_value
        goal = Mathf.Max(1, info.q_goal_num);
        progressAfter = Mathf.Min(info.process_value, goal);
        // Before is process_value minus this level's count, clamped to 0..after. For example,
        // process_value 7, goal 5 and a level count of 3 give after 5 and before 4.
        progressBefore = Mathf.Clamp(info.process_value - GetLevelCount(questIndex), 0, progressAfter);

        if (txtDescription != null)
        {
            Singleton<LocaleManager>.Instance.UpdateFont(txtDescription);
            // When q_goal is 1, the number shown is q_goal_num plus q_limit_level_s, so 3 and 20
            // show 23. For any other q_goal it is q_goal_num alone.
            int goalText = info.q_goal == 1 ? info.q_goal_num + info.q_limit_level_s : info.q_goal_num;
            txtDescription.text = string.Format(Singleton<LocaleManager>.Instance.GetStr(info.q_script), goalText);
        }

        SetProgress(progressBefore);

        if (sliderProgress != null)
        {
            sliderProgress.value = (float)progressBefore / goal;
        }
        if (goComplete != null)
        {
            goComplete.SetActive(progressBefore >= goal);
        }
    }

    /// <summary>
    /// Fills the bar up to the progress after this level.
    /// </summary>
    public void SetAnimation()
    {
        if (questIndex < 0)
        {
            return;
        }

        if (animator != null)
        {
            animator.SetTrigger("Show");
        }

        if (sliderProgress != null)
        {
            sliderProgress.DOValue((float)progressAfter / goal, fillTime).OnComplete(OnFilled);
        }
        else
        {
            // Without a slider, the count and complete mark still jump straight to their after
            // values.
            OnFilled();
        }
    }

    private void OnFilled()
    {
        SetProgress(progressAfter);

        if (progressAfter >= goal)
        {
            AudioManager.PlayEffect(SoundCommon.QUEST_CLAIM_BAR);
            if (goComplete != null)
            {
                goComplete.SetActive(true);
            }
        }
    }

    private void SetProgress(int progress)
    {
        if (txtProgress != null)
        {
            txtProgress.text = progress + "/" + goal;
        }
    }

    /// <summary>
    /// Slots 0 to 2 read GameManager's quest_cnt_1 to quest_cnt_3. Any other index counts 0, which
    /// makes before equal after.
    /// </summary>
    private static int GetLevelCount(int questIndex)
    {
        switch (questIndex)
        {
            case 0:
                return Singleton<GameManager>.Instance.quest_cnt_1;
            case 1:
                return Singleton<GameManager>.Instance.quest_cnt_2;
            case 2:
                return Singleton<GameManager>.Instance.quest_cnt_3;
            default:
                return 0;
        }
    }
}
