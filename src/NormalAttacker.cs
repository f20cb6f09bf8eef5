/*
 * Applies a normal shot: for a target with non-negative x, takes the group the board digs out at
 * the target, and if it holds at least three balls, scores them, adds their pop score to the shot
 * bonus and marks them killed with their depths.
 */
using UnityEngine;
using System.Collections.Generic;

public class NormalAttacker : Attacker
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

	public override void Apply ()
	{
		if(target.x < 0) return;

		List<Ball> bs;
		List<int> depths;
		board.Dig(target, out bs, out depths);
		if(bs.Count >= 3)
		{
			Ball[] array = bs.ToArray();
			board.AsignKillScores(array, target.bonus);
			board.IncShootBonus(board.GetPopScore(array.Length, target.bonus));
			board.MarkKillBalls(array, depths.ToArray());
		}
	}
}
