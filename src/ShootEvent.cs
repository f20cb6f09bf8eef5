/*
 * Holds the data of one shot; isBonusShoot is true only when a shooting ball is set and that ball
 * has its bonus flag.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

public class ShootEvent
{
	public Ball shootingBall;
	public Ball[][] balls;
	public List<HashSet<Ball>> killingBalls;
	public List<HashSet<Ball>> fallingBalls;
	public List<float> actTimes;
	public List<Vector3> shootLine;
	public Sequence shakeSeq;
	public Vector3 lastDirection;
	public int popBonus;
	public int dropBonus;

	public bool isBonusShoot
	{
		get { return shootingBall != null && shootingBall.bonus; }
	}
}
