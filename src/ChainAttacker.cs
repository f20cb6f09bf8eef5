/*
 * Chain power-up: removes balls in batches, each holding the target, one of its neighbours and the
 * matching balls from the whole board. A shared visited grid keeps any ball other than the target
 * from joining more than one batch, and each batch is scored, credited and marked separately.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ChainAttacker : Attacker
{
	Board _board;
	public Board board
	{
		get
		{
			if(_board == null) _board = Singleton<Board>.Instance;
			return _board;
		}
	}
	
	Game _game;
	public Game game
	{
		get
		{
			if(_game == null) _game = Singleton<Game>.Instance;
			return _game;
		}
	}
	
	public override void Apply ()
	{	
		// Visited grid; the target is pre-marked so the board scans never add it a second time.
		var bs = new bool[board.balls.Count, board.columns];
		bs[target.y, target.x] = true;
		for(int i = -1; i <= 1; i++)
		{
			for(int j = -1; j <= 1; j++)
			{
				// Offsets with a zero first component are skipped, as in BombAttacker.
				if(i == 0) continue;
				Ball ball = board.GetNearBall(target, i, j);
				// A ColorBall neighbour takes every not-yet-visited ball on the board in one
				// batch.
				if(ball != null && ball.category == BallCategory.ColorBall)
				{
					List<Ball> list = new List<Ball>();
					list.Add(target);
					bs[ball.y, ball.x] = true;
					list.Add(ball);
					foreach(Ball[] bl in board.balls)
					{
						foreach(Ball b in bl)
						{
							if(b != null && !bs[b.y, b.x])
							{	
								bs[b.y, b.x] = true;
								list.Add(b);
							}
						}
					}
					
					Ball[] array = list.ToArray();
					board.AsignKillScores(array, target.bonus);
					board.IncShootBonus(board.GetPopScore(array.Length, target.bonus));
					board.MarkKillBalls(array);
				}
			}
		}
		
		// Second pass over the same neighbours, skipping any already taken above.
		for(int i = -1; i <= 1; i++)
		{
			for(int j = -1; j <= 1; j++)
			{
				if(i == 0) continue;
				Ball ball = board.GetNearBall(target, i, j);
				if(ball != null && !bs[ball.y, ball.x])
				{
					List<Ball> list = new List<Ball>();
					list.Add(target);
					bs[ball.y, ball.x] = true;
					list.Add(ball);
					foreach(Ball[] bl in board.balls)
					{
						foreach(Ball b in bl)
						{
							if(b != null && !bs[b.y, b.x])
							{
								// Matches by type, or takes anything when either ball is a
								// ColorBall; a type-2 neighbour with four other type-2 balls on
								// the board gives a batch of six with the target.
								if(b.type == ball.type || b.category == BallCategory.ColorBall || ball.category == BallCategory.ColorBall)
								{
									bs[b.y, b.x] = true;
									list.Add(b);
								}
							}
						}
					}
					
					Ball[] array = list.ToArray();
					board.AsignKillScores(array, target.bonus);
					board.IncShootBonus(board.GetPopScore(array.Length, target.bonus));
					board.MarkKillBalls(array);
				}
			}
		}
	}
}
