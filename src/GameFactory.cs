/*
 * Creates balls by cloning the first prefab in ballPrefabs whose category matches, parents each
 * one under this object and sends it OnSpawn without requiring a receiver. Despawning destroys the
 * ball's GameObject, optionally after a delay given in seconds.
 */
using UnityEngine;
using System;

public class GameFactory : Singleton<GameFactory>
{
	public Ball[] ballPrefabs;

	public Ball NormalBall()
	{
		return GenBall(BallCategory.NormalBall);
	}

	public Ball GenBall(BallCategory category)
	{
		Ball prefab = Array.Find(ballPrefabs, b => b.category == category);
		Ball ball = Instantiate(prefab) as Ball;
		ball.transform.parent = transform;
		ball.SendMessage("OnSpawn", SendMessageOptions.DontRequireReceiver);
		return ball;
	}

	public void DespawnBall(Ball ball)
	{
		DespawnBall(ball, 0);
	}

	public void DespawnBall(Ball ball, float delay)
	{
		Destroy(ball.gameObject, delay);
	}
}
