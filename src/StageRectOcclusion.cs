using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps a few Stage panels on the scrolling stage map: stage 1 is at the bottom of the content, each stage is
/// stageHeight tall, and only the stage in view and its two neighbours have a panel. When the view reaches
/// another stage the panels that fell out of range are moved there and refreshed.
/// </summary>
public class StageRectOcclusion : MonoBehaviour
{
    public RectTransform content;
    public List<Stage> stages = new List<Stage>();

    public float stageHeight = 2048f;
    public float viewHeight = 1280f;
    public float lerpTime = 0.6f;

    private int currentStage = 1;
    private Coroutine coroutineLerp;

    /// <summary>Stage in the middle of the view.</summary>
    public int CurrentStage
    {
        get { return currentStage; }
    }

    /// <summary>Last stage of the map: the "coming soon" stage after the last real one.</summary>
    public int MaxStage
    {
        // A GameMaxStage of 10 gives 11. Zero or less gives 1.
        get { return Mathf.Max(1, GameGlobalData.GameMaxStage + 1); }
    }

    private void Update()
    {
        if (content == null)
        {
            return;
        }

        // Content moves down as the view scrolls up, so the offset is the negated y.
        int stage = StageAtOffset(-content.anchoredPosition.y);
        if (stage != currentStage)
        {
            SetStage(stage);
        }
    }

    /// <summary>
    /// Puts the view on a stage at once.
    /// </summary>
    public void JumpToStage(int stage)
    {
        // Stopping a running lerp keeps it from pulling the view back after the jump.
        StopLerp();

        stage = Mathf.Clamp(stage, 1, MaxStage);
        SetContentOffset(OffsetOfStage(stage));
        // Called directly so the panels are placed before the next Update, and FindStage works
        // right away.
        SetStage(stage);
    }

    /// <summary>
    /// Scrolls the view to a stage over lerpTime.
    /// </summary>
    public void LerpToStage(int stage)
    {
        StopLerp();

        stage = Mathf.Clamp(stage, 1, MaxStage);
        // Panels follow only when Update sees the view cross into the next stage.
        coroutineLerp = StartCoroutine(LerpTo(OffsetOfStage(stage)));
    }

    public void StopLerp()
    {
        if (coroutineLerp != null)
        {
            StopCoroutine(coroutineLerp);
            coroutineLerp = null;
        }
    }

    /// <summary>
    /// The panel showing a stage, or null when that stage has no panel.
    /// </summary>
    public Stage FindStage(int stageNumber)
    {
        for (int i = 0; i < stages.Count; i++)
        {
            if (stages[i] != null && stages[i].currentStageNumber == stageNumber)
            {
                return stages[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Redraws every panel (level balls, pictures) after the player's progress changed.
    /// </summary>
    public void RefreshAll()
    {
        for (int i = 0; i < stages.Count; i++)
        {
            if (stages[i] != null && stages[i].currentStageNumber >= 1)
            {
                stages[i].Refresh();
            }
        }
    }

    /// <summary>
    /// Makes stage the current one and gives panels to it and its neighbours.
    /// </summary>
    public void SetStage(int stage)
    {
        currentStage = Mathf.Clamp(stage, 1, MaxStage);

        List<int> wanted = new List<int>();
        // Stage 1 wants {1, 2}, and stage 5 wants {4, 5, 6}. Stages past MaxStage are dropped.
        for (int n = currentStage - 1; n <= currentStage + 1; n++)
        {
            if (n >= 1 && n <= MaxStage)
            {
                wanted.Add(n);
            }
        }

        List<Stage> freePanels = new List<Stage>();
        for (int i = 0; i < stages.Count; i++)
        {
            if (stages[i] == null)
            {
                continue;
            }

            // A panel already on a wanted stage is kept as is, without a refresh.
            if (wanted.Contains(stages[i].currentStageNumber))
            {
                wanted.Remove(stages[i].currentStageNumber);
            }
            else
            {
                freePanels.Add(stages[i]);
            }
        }

        // the stage in view first, then its neighbours
        wanted.Sort((a, b) => Mathf.Abs(a - currentStage).CompareTo(Mathf.Abs(b - currentStage)));

        // If there are fewer free panels than wanted stages, the farthest wanted stages get no
        // panel.
        for (int i = 0; i < wanted.Count && i < freePanels.Count; i++)
        {
            Stage panel = freePanels[i];
            panel.currentStageNumber = wanted[i];

            RectTransform rect = panel.GetComponent<RectTransform>();
            if (rect != null)
            {
                // Stage n's panel sits at (n - 1) * stageHeight, so stage 3 is at 4096 with the
                // default height.
                rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, (wanted[i] - 1) * stageHeight);
            }

            panel.Refresh();
        }

        if (content != null)
        {
            content.sizeDelta = new Vector2(content.sizeDelta.x, MaxStage * stageHeight);
        }
    }

    // Distance from the bottom of the map to the bottom of the view that centres a stage.
    float OffsetOfStage(int stage)
    {
        // With the defaults, stage 1 gives 1024 - 640 = 384 and stage 2 gives 2432. The result is
        // held at 0 when the view is taller than the stage.
        return Mathf.Max(0f, (stage - 1) * stageHeight + stageHeight * 0.5f - viewHeight * 0.5f);
    }

    int StageAtOffset(float offset)
    {
        if (stageHeight <= 0f)
        {
            return 1;
        }

        // This is the inverse of OffsetOfStage: 2432 gives floor(3072 / 2048) + 1 = 2.
        int stage = Mathf.FloorToInt((offset + viewHeight * 0.5f) / stageHeight) + 1;
        return Mathf.Clamp(stage, 1, MaxStage);
    }

    void SetContentOffset(float offset)
    {
        if (content != null)
        {
            content.anchoredPosition = new Vector2(content.anchoredPosition.x, -offset);
        }
    }

    IEnumerator LerpTo(float offset)
    {
        float elapsedTime = 0f;
        float start = content != null ? -content.anchoredPosition.y : 0f;

        while (elapsedTime < lerpTime)
        {
            // The first step lands a frame later. A lerpTime of 0 skips the loop and jumps
            // straight to the target.
            yield return null;
            elapsedTime += Time.deltaTime;
            SetContentOffset(Mathf.Lerp(start, offset, elapsedTime / lerpTime));
        }

        // Sets the exact target, since the last step can stop short of t = 1.
        SetContentOffset(offset);
        coroutineLerp = null;
    }
}
