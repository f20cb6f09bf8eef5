/*
 * Fire power-up: sweeps a sphere from the target along firstDirection for target.range units,
 * bouncing off walls. Every ball it touches is removed in timed waves, and the target goes last.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class FireAttacker : Attacker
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
		float distance = target.range;
		
		Vector3 pos = target.cachedTransform.position;
		pos.z = board.scroller.position.z;
		Vector3 dir = firstDirection;
		
		var set = new HashSet<Ball>();
		// Travel is cut into slices of 0.05 s at target.velocity; range 10 at velocity 40 gives
		// slices of 2 and five rounds, and a ball first hit in round 3 gets delay 3.
		float interval = 0.05f;
		int leftRounds = 1;
		while(distance > 0)
		{
			float rest = Mathf.Min(distance, interval * target.velocity);
			float restBak = rest;
			
			List<Ball> localSet = new List<Ball>();
			while(rest > 0)
			{
				float distanceTemp  = rest;
				
				RaycastHit[] rs = Physics.SphereCastAll(pos, target.radius, dir, distanceTemp);
				
				bool hitWall = false;
				RaycastHit hitResult = new RaycastHit();
				foreach(RaycastHit r in rs)
				{
					Ball ball = r.collider.GetComponent<Ball>();
					if(ball != null) 
					{
						if(!set.Contains(ball))
						{
							set.Add(ball);
							localSet.Add(ball);
						}
					}
					else
					{
						Wall wall = r.collider.GetComponent<Wall>();
						// A hit at distance 0 is a collider already overlapping the sphere at its
						// start, such as the wall just bounced off, so it is ignored; the nearest
						// remaining wall wins.
						if(wall != null && r.distance > 0)
						{
							if(!hitWall || hitResult.distance > r.distance)
							{
								hitResult = r;
								hitWall = true;
							}
						}
					}
				}
				
				// Only the distance up to the wall is consumed by this cast; the direction is
				// reflected and the rest of the slice is cast again.
				if(hitWall)
				{
					pos += hitResult.distance * dir;
					distanceTemp = hitResult.distance;
					dir = hitResult.collider.GetComponent<Wall>().GetRelectDirection(dir);
				}
				
				rest -= distanceTemp;
				if(!hitWall) pos += distanceTemp * dir;
			}
			
			board.MarkKillBalls(localSet.ToArray(), new int[]{leftRounds});
			
			// One actTimes entry per slice, matching the round numbers used as delays.
			board.shootEvent.actTimes.Add(interval);
			leftRounds++;
			distance -= restBak;
		}
		// The target is removed at the final round and scored together with every ball hit.
		board.MarkKillBalls(new Ball[]{target}, new int[]{leftRounds - 1});
		set.Add(target);
		board.AsignKillScores(set.ToArray(), target.bonus);
	}
}
