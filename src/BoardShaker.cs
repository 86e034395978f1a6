/*
 * Jitters a list of transforms on local x and y for a set time, using a coroutine that picks a new
 * random offset at each configured interval; a new shake cancels the running one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class BoardShaker : MonoBehaviour
{
  public ShakeBoardData shakeData;

  [SerializeField]
  private List<Transform> listShakeTargets = new List<Transform>();
  private Coroutine coroutineShake = null;

  public void Shake(ShakeType type)
  {
    if (this.coroutineShake != null)
    {
      this.StopCoroutine(this.coroutineShake);
      // A stopped coroutine skips its own final reset, so the targets are recentred here.
      SetPosition(0.0f, 0.0f);
    }
    // Takes the first entry whose target matches; with none, the call only cancels any running
    // shake.
    var info = this.shakeData.shakeInfos.Find((_info) => (_info.target == type));
    if (info == null)
    {
      return;
    }
    this.coroutineShake = StartCoroutine(shaking(info));
    Debug.Log("shake");
  }

  IEnumerator shaking(ShakeInfo info)
  {
    float elapsedTime = 0.0f;
    // Starting at the full interval makes the first frame pick an offset at once.
    var shakeFreq = this.shakeData.shakeFrequency;
    if (info.delay > 0.0f)
    {
      yield return new WaitForSeconds(info.delay);
    }

    while (elapsedTime <= info.duration)
    {
      if (shakeFreq >= this.shakeData.shakeFrequency)
      {
        var x = UnityEngine.Random.Range(-info.shakeFactor.x, info.shakeFactor.x);
        var y = UnityEngine.Random.Range(-info.shakeFactor.y, info.shakeFactor.y);
        this.SetPosition(x, y);
        shakeFreq = 0.0f;
      }

      yield return null;
      shakeFreq += Time.deltaTime;
      elapsedTime += Time.deltaTime;
    }
    SetPosition(0.0f, 0.0f);
  }

  void SetPosition(float x, float y)
  {
    for (int i = 0; i < this.listShakeTargets.Count; ++i)
    {
      var pos = this.listShakeTargets[i].localPosition;
      pos.x = x;
      pos.y = y;
      this.listShakeTargets[i].localPosition = pos;
    }
  }
}
