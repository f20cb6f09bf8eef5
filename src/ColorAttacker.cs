/*
 * Colour power-up: tries the target as each ball type in turn and clears every group that Dig
 * returns for that type.
 */
using UnityEngine;
using System.Collections.Generic;

public class ColorAttacker : Attacker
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
		int attachCount = 0;
		for(int i = 1; i <= Board.MaxBallType; i++)
		{
			// Overwrites the target's type on each pass, leaving it at MaxBallType; only a group
			// of three or more is removed, using Dig's per-ball delays.
			target.type = i;
			List<Ball> bs;
			List<int> delays;
			board.Dig(target, out bs, out delays);
			if(bs.Count >= 3)
			{
				Ball[] array = bs.ToArray();
				board.AsignKillScores(array, target.bonus);
				board.IncShootBonus(board.GetPopScore(array.Length, target.bonus));
				board.MarkKillBalls(array, delays.ToArray());
			}
		}
	}
}
