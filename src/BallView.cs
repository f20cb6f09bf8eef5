/*
 * Draws a ball from its Ball and GameData item: Refresh sets sprite and overlays, Explode plays a
 * sound and hides them, ShowPreface runs the preface animation.
 */
using UnityEngine;
using System.Collections;

public class BallView : MonoBehaviour
{
	public tk2dSprite sprite;
	public GameObject bonusSprite;
	public GameObject preface;

	Ball _ball;
	public Ball ball
	{
		get
		{
			if (_ball == null) _ball = GetComponent<Ball>();
			return _ball;
		}
	}

	void Refresh()
	{
		ItemDesc item = SingletonAuto<GameData>.Instance.GetItem(ball.category);
		// A normal ball appends its type: spriteName "ball_0" and type 3 give "ball_03".
		sprite.SetSprite(ball.category == BallCategory.NormalBall ? item.spriteName + ball.type : item.spriteName);
		sprite.gameObject.SetActive(true);
		bonusSprite.SetActive(ball.bonus);
		if (preface != null) preface.SetActive(false);
	}

	void Explode()
	{
		// A positive explodeSound picks the drop sound, otherwise the explode sound.
		MasterAudio.PlaySound(ball.explodeSound > 0 ? "se-bubble-drop" : "se-bubble-explode");
		sprite.gameObject.SetActive(false);
		bonusSprite.SetActive(false);
		if (preface != null) preface.SetActive(false);
	}

	public IEnumerator ShowPreface()
	{
		if (preface == null) yield break;
		preface.SetActive(true);
		Animation anim = preface.GetComponent<Animation>();
		if (anim != null)
		{
			anim.Play();
			while (anim.isPlaying) yield return null;
		}
	}
}
