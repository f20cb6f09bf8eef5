/*
 * Bomb power-up: a breadth-first walk over the board grid gathers the target and every ball within
 * two neighbour steps of it. The gathered balls are then scored, credited as shoot bonus and
 * marked for removal through Board, in the same order the other attackers use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class BombAttacker : Attacker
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
		// Visit depth per cell, where 0 means unvisited; the target is depth 1, so depths 2 and 3
		// are the two rings around it.
		int[,] dist = new int[board.balls.Count, board.columns];
		dist[target.y, target.x] = 1;
		
		Queue<Vector2> queue = new Queue<Vector2>();
		List<Ball> bs = new List<Ball>();
		bs.Add(target);
		queue.Enqueue(new Vector2(target.x, target.y));
		while(queue.Count != 0) 
		{
			Vector2 pos = queue.Dequeue();
			int x = Mathf.RoundToInt(pos.x);
			int y = Mathf.RoundToInt(pos.y);
			// Cells leave the queue in depth order, so by the first depth-3 cell every depth-2
			// cell has been expanded and no depth-4 cell is ever added.
			if(dist[y, x] == 3) break;
			for(int dy = -1; dy <= 1; dy++)
			{
				for(int dx = -1; dx <= 1; dx++)
				{
					// Offsets with dy of zero are skipped, leaving six candidate positions per
					// cell.
					if(dy == 0) continue;
					Vector3 gridPos = board.GetNearGrid(x, y, dx, dy);
					int nx = (int)gridPos.x;
					int ny = (int)gridPos.y;
					
					// A negative x from GetNearGrid counts as off the board; empty cells are still
					// queued so the blast spreads across gaps.
					if(nx >= 0 && dist[ny, nx] == 0) 
					{
						if(board.balls[ny][nx] != null) 
						{
							bs.Add(board.balls[ny][nx]);
						}
						queue.Enqueue(gridPos);
						dist[ny, nx] = dist[y,x] + 1;
					}
				}
			}
		}
		
		Ball[] ballArray = bs.ToArray();
		board.AsignKillScores(ballArray, target.bonus);
		board.IncShootBonus(board.GetPopScore(ballArray.Length, target.bonus));
		board.MarkKillBalls(ballArray);
	}
}
