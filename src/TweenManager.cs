using DG.Tweening;
using UnityEngine;

/// <summary>
/// Looping tweens shared by the in-game managers: the hint wiggle of a block, the pulsing "5 moves left"
/// counter and the bump of a block that cannot be swapped.
/// </summary>
public class TweenManager : Singleton<TweenManager>
{
    protected TweenManager()
    {
    }

    /// <summary>
    /// Moves the target by (x, y) and back, forever. The caller keeps the sequence to restart or pause it.
    /// </summary>
    public Sequence MoveLoop(Transform target, float x, float y, float time)
    {
        // The rest point is read when the call is made, so if the target is still moving from
        // another tween, that midway position becomes the point the loop returns to.
        Vector3 origin = target.localPosition;
        Vector3 moved = new Vector3(origin.x + x, origin.y + y, origin.z);

        Sequence sequence = DOTween.Sequence();
        sequence.Append(target.DOLocalMove(moved, time).SetEase(Ease.InOutQuad));
        sequence.Append(target.DOLocalMove(origin, time).SetEase(Ease.InOutQuad));
        // -1 loops forever, so the sequence keeps running until the caller kills or pauses it.
        sequence.SetLoops(-1, LoopType.Restart);

        return sequence;
    }

    /// <summary>
    /// Pulses the scale of a text (the move counter) up and back, forever.
    /// </summary>
    public Sequence MoveTextLoop(Transform target, float time)
    {
        Vector3 origin = target.localScale;

        Sequence sequence = DOTween.Sequence();
        // One pulse takes 2 × time. For example, a scale of 1 grows to 1.2 and comes back to 1.
        sequence.Append(target.DOScale(origin * 1.2f, time).SetEase(Ease.OutQuad));
        sequence.Append(target.DOScale(origin, time).SetEase(Ease.InQuad));
        sequence.SetLoops(-1, LoopType.Restart);

        return sequence;
    }

    /// <summary>
    /// Bumps a block by (x, y) and back once: the swap was refused.
    /// </summary>
    public void MoveBlockFence(Transform target, float x, float y, float duration)
    {
        Vector3 origin = target.localPosition;
        Vector3 moved = new Vector3(origin.x + x, origin.y + y, origin.z);

        Sequence sequence = DOTween.Sequence();
        sequence.Append(target.DOLocalMove(moved, duration).SetEase(Ease.OutQuad));
        sequence.Append(target.DOLocalMove(origin, duration).SetEase(Ease.InQuad));
        // The sequence is not returned. With two loops it goes out and back twice, so it takes 4 ×
        // duration in total.
        sequence.SetLoops(2, LoopType.Restart);
    }
}
