/*
 * Serializable set of per-level tuning values with defaults: special-ball rates, bubble types, row
 * counts, target score, ball count and several other rate fields.
 */
using System;

[Serializable]
public class BoardSettings
{
    public int Level;
    public float FireBall = 0;
    public float ColorBall = 0;
    public float ChainBall = 0;
    public int BubbleType = 4;
    public int FullRow = 7;
    public int FreshRow = 3;
    public int TargetScore = 1000;
    public int BallNums = 20;
    public float LineSameRate = 0.25f;
    public float VerSameRate = 0.3f;
    public float BonusBall = 0.1f;
    public float BombBall = 0.05f;
}
