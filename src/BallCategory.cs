/// <summary>
/// Ball kinds; values 0 to 6 index Prefabs.balls and Cell's letters.
/// </summary>
public enum BallCategory
{
	NormalBall,
	BombBall,
	FireBall,
	ColorBall,
	ChainBall,
	SmokeBall,
	EXBall
}
