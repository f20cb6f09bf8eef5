/*
 * Holds the ball waiting to be shot, placed at this object's origin with its collider off. NewBall
 * picks a special category by the level's weights, or else a normal ball of a colour still on the
 * board, with a chance of the bonus flag. DequeueBall hands out the ball and empties the slot.
 * ReplaceBall and Clear despawn any earlier ball, and ValidateBall drops a normal ball whose
 * colour is gone. SettleBalls turns each remaining step into a score bonus.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShootSpawner : Singleton<ShootSpawner>
{
	public Ball ball;

	static BallCategory[] specials = { BallCategory.BombBall, BallCategory.FireBall, BallCategory.ColorBall, BallCategory.ChainBall };

	Game _game;
	public Game game
	{
		get
		{
			if(_game == null) _game = Singleton<Game>.Instance;
			return _game;
		}
	}

	Board _board;
	public Board board
	{
		get
		{
			if(_board == null) _board = Singleton<Board>.Instance;
			return _board;
		}
	}

	public void NewBall()
	{
		LevelInfo s = game.stageInfo;
		// The four special weights come first; the fifth, the remainder clamped at 0, stands for a
		// normal ball. For example, Bomb 0.1 and Fire 0.1 leave 0.8 for normal. A result of 0 to 3
		// indexes specials.
		int kind = Utils.RandomItem(new float[] { s.BombBall, s.FireBall, s.ColorBall, s.ChainBall,
			Mathf.Max(0, 1 - s.BombBall - s.FireBall - s.ColorBall - s.ChainBall) });
		Ball b;
		if(kind < specials.Length)
		{
			b = Singleton<GameFactory>.Instance.GenBall(specials[kind]);
		}
		else
		{
			b = Singleton<GameFactory>.Instance.NormalBall();
			b.type = RandomType();
			b.bonus = UnityEngine.Random.value < s.BonusBall;
		}
		b.SendMessage("Refresh");
		ReplaceBall(b);
	}

	int RandomType()
	{
		List<int> types = new List<int>();
		for(int i = 0; i < board.ballCounts.Length; i++)
		{
			// Colour types are 1-based: ballCounts[i] belongs to type i + 1.
			if(board.ballCounts[i] > 0) types.Add(i + 1);
		}
		return types.Count > 0 ? Utils.Random(types) : Utils.RandomRange(1, game.stageInfo.BubbleType);
	}

	public Ball DequeueBall()
	{
		Ball ret = ball;
		ball = null;
		return ret;
	}

	public void ReplaceBall(Ball b)
	{
		// Replacing the held ball with itself keeps it instead of despawning it.
		if(ball != null && ball != b)
		{
			Clear();
		}
		b.cachedTransform.parent = transform;
		b.cachedTransform.localPosition = Vector3.zero;
		b.collider.enabled = false;
		ball = b;
	}

	public void ValidateBall()
	{
		// Only normal balls are checked; type - 1 indexes ballCounts.
		if(ball != null && ball.category == BallCategory.NormalBall && board.ballCounts[ball.type - 1] == 0)
		{
			Clear();
		}
	}

	public void Clear()
	{
		if(ball != null)
		{
			Singleton<GameFactory>.Instance.DespawnBall(ball);
		}
		ball = null;
	}

	public IEnumerator SettleBalls(int steps)
	{
		for(int i = 0; i < steps; i++)
		{
			// Each step is worth 50 scaled by extraBonus; for example, an extraBonus of 0.2 gives
			// 60 per step, added 0.1 seconds apart.
			int bonus = Mathf.RoundToInt(50 * (1 + game.extraBonus));
			game.ConsumeStep();
			game.realScore += bonus;
			game.IncScore(bonus);
			MasterAudio.PlaySound("se-bubble-pop1");
			yield return new WaitForSeconds(0.1f);
		}
	}
}
