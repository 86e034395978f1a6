/*
 * Pooled effect that shows a booster icon and flies to a world position. When it arrives it runs
 * the callback and then despawns into the "PoolManager_GameEffect" pool.
 */
using PathologicalGames;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FxOneTryBooster : MonoBehaviour
{
	[SerializeField]
	private Image imgIcon;

	public void SetIcon(int iid)
	{
		// iid indexes BoosterItemImage directly.
		imgIcon.sprite = Singleton<ImageManager>.Instance.BoosterItemImage[iid];
	}

	public void MoveToPosition(Vector3 targetWorldPos, float duration, Action OnArrive)
	{
		StartCoroutine(moveTo(targetWorldPos, duration, OnArrive));
	}

	private IEnumerator moveTo(Vector3 targetWorldPos, float speed, Action OnArrive)
	{
		// The third value is used as units per second, and MoveToPosition passes its duration
		// argument here. Each frame moves deltaTime * speed and subtracts that from the remaining
		// distance. Example: 10 units at 20 per second takes about 0.5 seconds, then snaps to the
		// target.
		float reaminDistance = Vector3.Distance(base.transform.position, targetWorldPos);
		float moved = 0f;
		while (reaminDistance > 0f)
		{
			yield return null;
			moved = Time.deltaTime * speed;
			reaminDistance -= moved;
			base.transform.position = Vector3.MoveTowards(base.transform.position, targetWorldPos, moved);
		}
		base.transform.position = targetWorldPos;
		OnArrive();
		PoolManager.Pools["PoolManager_GameEffect"].Despawn(base.transform);
	}

	/// <summary>
	/// Interpolates linearly from the start position by the fraction elapsedTime / duration. The
	/// final assignment lands exactly on the target even though the loop stops short of a fraction
	/// of 1.
	/// </summary>
	private IEnumerator moveToDuration(Vector3 targetWorldPos, float duration, Action OnArrive)
	{
		Vector3 startWorldPos = base.transform.position;
		float elapsedTime = 0f;
		while (elapsedTime < duration)
		{
			base.transform.position = Vector3.Lerp(startWorldPos, targetWorldPos, elapsedTime / duration);
			elapsedTime += Time.deltaTime;
			yield return null;
		}
		base.transform.position = targetWorldPos;
		OnArrive();
		PoolManager.Pools["PoolManager_GameEffect"].Despawn(base.transform);
	}
}
