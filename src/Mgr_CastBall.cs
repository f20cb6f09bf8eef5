/*
 * On start, lifts the object 2 units, tweens it back to its original local position over 0.3
 * seconds with sine ease-in, then removes only this component.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class Mgr_CastBall : MonoBehaviour
{
	IEnumerator Start()
	{
		Vector3 pos = transform.localPosition;
		transform.localPosition = pos + new Vector3(0, 2, 0);
		yield return StartCoroutine(HOTween.To(transform, 0.3f, new TweenParms().Prop("localPosition", pos).Ease(EaseType.EaseInSine)).WaitForCompletion());
		Destroy(this);
	}
}
