/*
 * Holds one ball's grid cell, kind, flags and motion values. OnSpawn resets cell, score, sound and
 * all four state flags. Drop tweens to a target, then calls onLanded.
 */
using UnityEngine;
using System;
using System.Collections;
using Holoville.HOTween;

public class Ball : MonoBehaviour
{
	public int x = -1;
	public int y = -1;
	public int type;
	public BallCategory category;
	public bool bonus;
	public int scoreValue;
	public float radius = 0.45f;
	public float range = 40;
	public float velocity = 20;
	public bool isSensor;
	public Attacker attackerPrefab;

	public bool exploding;
	public bool exploded;
	public bool falling;
	public bool shaking;
	public int explodeSound;

	Transform _cachedTransform;
	public Transform cachedTransform
	{
		get
		{
			if (_cachedTransform == null) _cachedTransform = transform;
			return _cachedTransform;
		}
	}

	void OnSpawn()
	{
		x = -1;
		y = -1;
		scoreValue = 0;
		explodeSound = 0;
		exploding = exploded = falling = shaking = false;
	}

	void Explode()
	{
		exploded = true;
	}

	public IEnumerator Drop(Vector3 target, Action<Ball> onLanded)
	{
		float distance = (target - cachedTransform.localPosition).magnitude;
		// Duration is sqrt(distance/15): 15 units take 1 second, 60 take 2.
		yield return StartCoroutine(HOTween.To(cachedTransform, Mathf.Sqrt(distance / 15), new TweenParms().Prop("localPosition", target).Ease(EaseType.EaseInSine)).WaitForCompletion());
		onLanded(this);
	}
}
