/*
 * Per-level generation settings read through GameData.GetLevel; the initializers give the values a
 * new instance starts with.
 */
using UnityEngine;
using System;

[Serializable]
public class LevelInfo
{
	public int Level;
	public int BubbleType=4;
	public int FullRow=7;
	public int TargetScore=1000;
	public int BallNums=20;
	public float LineSameRate=0.25f;
	public float VerSameRate=0.3f;
	public float FireBall;
	public float ColorBall;
	public float ChainBall;
	public float RandRate;
	public float BonusBall=0.1f;
	public float BombBall=0.05f;
}
