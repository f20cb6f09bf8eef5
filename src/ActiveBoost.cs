/*
 * Shows one stock of an active boost: Refresh creates its ball on first call, updates the count
 * and optionally pulses scale; pressing forwards Id to BoostManager.
 */
using UnityEngine;
using Holoville.HOTween;

public class ActiveBoost : MonoBehaviour
{
	public int Id;
	public int num;
	public Ball ball;
	public NumberLabel nl_num;

	void Refresh(bool animated)
	{
		// The ball is made only once, from the item for Id, with its collider off.
		if(ball == null)
		{
			name = "ActiveBoost" + Id;
			ball = Singleton<GameFactory>.Instance.GenBall(SingletonAuto<GameData>.Instance.GetItem(Id).category);
			ball.cachedTransform.parent = transform;
			ball.cachedTransform.localPosition = Vector3.zero;
			ball.collider.enabled = false;
			ball.SendMessage("Refresh");
		}
		nl_num.Number = num;
		if(animated)
		{
			transform.localScale = new Vector3(1.3f, 1.3f, 1);
			HOTween.To(transform, 0.3f, "localScale", Vector3.one);
		}
	}

	void OnBoostPress()
	{
		Singleton<BoostManager>.Instance.ApplyActiveBoosts(Id);
	}
}
