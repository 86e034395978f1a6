/*
 * Plays a pooled pickup animation: the object appears near a start point, drifts to a random
 * nearby spot, flies to a target, then returns itself to the goods pool and fires an optional
 * callback.
 */
using UnityEngine;
using DG.Tweening;
using System;
using PathologicalGames;

public class Goods : MonoBehaviour
{
	public SpriteRenderer renderer;
	private float aroundRadius = 30f;

	public void ShowEarnEffect(Sprite sprite, Vector3 from, Vector3 to, float moveAroundSpeed, float moveToSpeed, Action OnAquire = null)
	{
		renderer.sprite = sprite;
		ShowEarnEffect(from, to, moveAroundSpeed, moveToSpeed, aroundRadius, OnAquire);
	}

	public void ShowEarnEffect(Vector3 from, Vector3 to, float moveAroundSpeed, float moveToSpeed, float radius, Action OnAquire = null)
	{
		// The jitter radius scales with the object's world x scale, e.g. a radius of 30 at
		// lossyScale 0.01 gives 0.3 units; the start and drift offsets each stay within it.
		var r = radius * transform.lossyScale.x;

		from += (Vector3)UnityEngine.Random.insideUnitCircle * r;
		transform.position = from;

		var around = from + (Vector3)UnityEngine.Random.insideUnitCircle * r;

		transform.DOMove(around, moveAroundSpeed).SetEase(Ease.InOutQuad).OnComplete
		(
			() =>
			{
				transform.DOMove(to, moveToSpeed).SetEase(Ease.InSine).OnComplete
				(
					() =>
					{
						// Despawn runs before the callback, so OnAquire is called after the object
						// has gone back to the pool.
						Despawn();

						if (OnAquire != null)
						{
							OnAquire();
						}
					}
				);
			}
		);
	}

	private void Despawn()
	{
		PoolManager.Pools [GameConstant.POOL_GOODS].Despawn(transform);
	}

	public void Cancel()
	{
		transform.DOComplete(true);
	}

	public enum Type
	{
		NONE = -1,

		HEART = 0,

		COIN = 1,

		MEDAL = 2,

		MOVE_3 = 3,

		UFO = 4,

		TURTLE = 5,

		PUNCH_GUN = 6,

		SAND_SHOVEL = 7,

		CROSS_DART = 8,

		NET_GUN = 9,

		SCISSORS = 10,
	}
}
