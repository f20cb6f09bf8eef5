/*
 * Runs the board of a hex-grid bubble shooter: it stores placed balls in rows, maps grid cells to
 * positions inside the scrolling `scroller`, and resolves each shot. `Shoot` traces the path at
 * once, snaps the ball into a cell and settles kills, falls and score into a fresh `ShootEvent`.
 * `PerformShootEvent` and its helpers then replay that event as coroutines. `chaningCount` counts
 * pending animations, and `ShowFullBoard` waits for it to reach zero before scrolling. Row 0 is
 * the top row, and odd rows sit half a ball to the right.
 */
using UnityEngine;

using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

/// <summary>
/// A scene singleton that owns the grid, the four wall colliders and the shot event in progress.
/// </summary>
public class Board : Singleton<Board>
{
	public int rows = 16;
	public int columns = 11;

	public Vector2 ballSize = new Vector2 (50,50);
	public Vector2 boardSize = new Vector2 (625, 1280);

	/// <summary>
	/// The most rows `ShowFullBoard` keeps in view before it scrolls the board up.
	/// </summary>
	public int maxShowingRows = 13;
	
	/// <summary>
	/// A shuffled permutation of types 1..MaxBallType. `SpawnLines(byte[][])` maps layout value n
	/// to type `ballMappings[n-1]`.
	/// </summary>
	public int[] ballMappings;
	/// <summary>
	/// Grid rows indexed [y][x], with y = 0 at the top; each row holds `columns` cells and null
	/// means empty. `UpdateBall` and `FixBall` add rows on demand.
	/// </summary>
	public List<Ball[]> balls;
	public Transform scroller;
	public GameObject ceiling;
	/// <summary>
	/// Total rows inserted so far. `GetRealY` measures height from this, so inserting rows lifts
	/// the row 0 coordinate.
	/// </summary>
	public int filledRows;
	/// <summary>
	/// Count of normal balls on the grid per type, indexed type - 1. `CheckEmpty` reads it.
	/// </summary>
	public int[] ballCounts;
	public Transform topWall;
	public Transform leftWall;
	public Transform rightWall;
	public Transform bottomWall;

	public Transform popBonus;
	public Transform dropBonus;

	public Transform attackersRoot;

	/// <summary>
	/// The previous row made by `NewLine`, used for vertical repeats. `SpawnLines(int)` resets it.
	/// </summary>
	private int[] lastLine;

	private Ball shootingBall;
	public Transform dropSlot;

	public ShootEvent shootEvent;

	/// <summary>
	/// Pending kill and fall animations plus running flights. Add*Ball and `PerformShootEvent1`
	/// raise it, and their animation ends lower it.
	/// </summary>
	public int chaningCount;

	public static int MaxBallType = 7;

	private float _boardWidth = -1;
	/// <summary>
	/// Cached on first read. With 11 columns of 50 it is 11.5 * 50 = 575; the extra half ball makes
	/// room for the shifted odd rows. Later changes to columns or ballSize are not picked up.
	/// </summary>
	public float boardWidth
	{
		get
		{
			if (_boardWidth < 0)
			{
				_boardWidth = (columns + 0.5f) * ballSize.x;
			}
			return _boardWidth;
		}
	}

	private float _rowHeight = -1;
	/// <summary>
	/// Vertical spacing of hex rows, cached once: 50 * sqrt(3) / 2 ≈ 43.3.
	/// </summary>
	public float rowHeight
	{
		get
		{
			if (_rowHeight < 0)
			{
				_rowHeight = ballSize.y * Mathf.Sqrt(3) / 2;
			}
			return _rowHeight;
		}
	}

	private Game _game;
	public Game game
	{
		get
		{
			if (_game == null)
			{
				_game = Singleton<Game>.Instance;
			}
			return _game;
		}
	}

	private GameFactory _factory;
	public GameFactory factory
	{
		get
		{
			if (_factory == null)
			{
				_factory = Singleton<GameFactory>.Instance;
			}
			return _factory;
		}
	}

	/// <summary>
	/// Despawns every ball, resets counters and the scroller, rebuilds the wall colliders for an
	/// unscrolled board, and clears every attacker in the scene.
	/// </summary>
	public void Clear ()
	{
		if (balls != null)
		{
			foreach (Ball[] bs in balls)
			{
				foreach (Ball ball in bs)
				{
					if (ball != null)
					{
						Singleton<GameFactory>.Instance.DespawnBall(ball);
					}
				}
			}
		}

		balls = new List<Ball[]> ();

		scroller.localPosition = Vector3.zero;

		filledRows = 0;

		ballCounts = new int[MaxBallType];

		// Each wall collider is flat along one axis and 8 balls deep in z, centred 3.5 balls
		// forward, so sphere casts launched at the sensor z offset still hit it.
		topWall.localPosition = Vector3.zero;
		((BoxCollider)topWall.collider).size = new Vector3 (boardSize.x, 0, ballSize.x * 8);
		((BoxCollider)topWall.collider).center = new Vector3 (0, 0, ballSize.x * 3.5f);

		bottomWall.localPosition = new Vector3 (0, -boardSize.y, 0);
		((BoxCollider)bottomWall.collider).size = new Vector3 (boardSize.x, 0, ballSize.x * 8);
		((BoxCollider)bottomWall.collider).center = new Vector3 (0, 0, ballSize.x * 3.5f);

		leftWall.localPosition = new Vector3 (-boardSize.x / 2, -boardSize.y / 2, 0);
		((BoxCollider)leftWall.collider).size = new Vector3 (0, boardSize.y, ballSize.x * 8);
		((BoxCollider)leftWall.collider).center = new Vector3 (0, 0, ballSize.x * 3.5f);

		rightWall.localPosition = new Vector3 (boardSize.x / 2, -boardSize.y / 2, 0);
		((BoxCollider)rightWall.collider).size = new Vector3 (0, boardSize.y, ballSize.x * 8);
		((BoxCollider)rightWall.collider).center = new Vector3 (0, 0, ballSize.x * 3.5f);

		Attacker[] attackers = FindObjectsOfType<Attacker> ();
		foreach (Attacker attacker in attackers)
		{
			attacker.Clear ();
		}

		chaningCount = 0;
	}

	/// <summary>
	/// Places a [row, column] block into rows 0..count-1, so any rows already there must first be
	/// moved down, for example with `ShiftBalls`, or they are overwritten.
	/// </summary>
	public void InsertRows (Ball[,] balls)
	{
		int count = balls.GetUpperBound(0) + 1;

		// This runs before placement so that `GetPosition` in `UpdateBall` already uses the new
		// height.
		filledRows += count;

		for (int y = 0; y < count; y++)
		{
			for (int x = 0; x < columns; x++)
			{
				if (balls [y, x] != null)
				{
					UpdateBall(balls[y, x], x, y);
					if (balls[y, x].category == BallCategory.NormalBall) {
						ballCounts [balls [y, x].type - 1]++;
					}
				}
			}
		}
	}

	/// <summary>
	/// Converts a top-down row index into a height counted from the board bottom: with 5 filled
	/// rows, row 0 maps to 5.
	/// </summary>
	public int GetRealY (int y)
	{
		return filledRows - y;
	}

	/// <summary>
	/// With filledRows 5, ball 50 and width 575, cell (0,0) gives x = 25 - 287.5 = -262.5 and y =
	/// 4.5 * 43.3 ≈ 194.9. Cell (0,1) shifts x to -237.5.
	/// </summary>
	public Vector3 GetPosition (int x, int y)
	{
		int realY = GetRealY(y);
		return new Vector3 ((x + 0.5f) * ballSize.x + (y % 2 == 0 ? 0 : ballSize.x / 2) - boardWidth / 2, (realY - 0.5f) * rowHeight);
	}

	/// <summary>
	/// Stores the ball in the cell, growing the row list as needed, and moves it under the scroller
	/// at the cell's local position.
	/// </summary>
	public void UpdateBall (Ball ball, int x, int y)
	{
		while (balls.Count <= y)
		{
			balls.Add(new Ball[columns]);
		}

		balls [y] [x] = ball;

		ball.x = x;
		ball.y = y;
		ball.cachedTransform.parent = scroller;
		ball.cachedTransform.localPosition = GetPosition(x, y);
		ball.cachedTransform.localScale = Vector3.one;
	}

	/// <summary>
	/// Moves every ball down by `shift` rows. It walks from the bottom up so a moved ball never
	/// lands on one not yet moved.
	/// </summary>
	public void ShiftBalls (int shift)
	{
		for (int y = balls.Count - 1; y >= 0; y--)
		{
			for (int x = 0; x < columns; x++)
			{
				if (balls[y][x] != null)
				{
					Ball ball = balls[y][x];
					balls[y][x] = null;
					UpdateBall(ball, x, y + shift);
				}
			}
		}

		for (int y = shift - 1; y >= 0; y--)
		{
			for (int x = 0; x < columns; x++)
			{
				balls[y][x] = null;
			}
		}
	}

	/// <summary>
	/// Scroller offset that puts the lowest filled row at the top edge; it drops by one rowHeight
	/// per filled row.
	/// </summary>
	public Vector3 GetScrollerPos ()
	{
		return new Vector3 (0, -ballSize.y - rowHeight * (filledRows-1));
	}

	/// <summary>
	/// Scrolls up just enough that the lowest occupied row fits within maxShowingRows, then
	/// stretches the walls to cover the revealed area.
	/// </summary>
	public IEnumerator ShowFullBoard ()
	{
		// With the last occupied row at 16 and 13 shown, 16 + 1 - 13 = 4 rows of scroll; if
		// everything fits, it is 0.
		int row = Mathf.Max(GetLastRow() + 1 - maxShowingRows, 0);
		Vector3 pos = GetScrollerPos();
		pos.y += row * rowHeight;
		if (Mathf.Abs(pos.y - scroller.transform.localPosition.y) > float.Epsilon)
		{
			// Scrolling while balls still pop or fall would shift them mid-animation, so it waits
			// for all of them to end.
			while (chaningCount != 0)
			{
				yield return null;
			}

			yield return StartCoroutine(HOTween.To (scroller, Mathf.Abs(pos.y - scroller.transform.localPosition.y) / 3, "localPosition", pos).WaitForCompletion());

			// The top wall moves up by the scroll amount, and the side walls grow by it, recentred
			// half that far up.
			topWall.localPosition = Vector3.zero;
			((BoxCollider)topWall.collider).size = new Vector3 (boardSize.x, 0, ballSize.x * 8);
			((BoxCollider)topWall.collider).center = new Vector3 (0, row * rowHeight, ballSize.x * 3.5f);

			bottomWall.localPosition = new Vector3 (0, -boardSize.y, 0);
			((BoxCollider)bottomWall.collider).size = new Vector3 (boardSize.x, 0, ballSize.x * 8);
			((BoxCollider)bottomWall.collider).center = new Vector3 (0, 0, ballSize.x * 3.5f);

			leftWall.localPosition = new Vector3 (-boardSize.x / 2, -boardSize.y / 2, 0);
			((BoxCollider)leftWall.collider).size = new Vector3 (0, boardSize.y + row * rowHeight, ballSize.x * 8);
			((BoxCollider)leftWall.collider).center = new Vector3 (0, row * rowHeight / 2, ballSize.x * 3.5f);

			rightWall.localPosition = new Vector3 (boardSize.x / 2, -boardSize.y / 2, 0);
			((BoxCollider)rightWall.collider).size = new Vector3 (0, boardSize.y + row * rowHeight, ballSize.x * 8);
			((BoxCollider)rightWall.collider).center = new Vector3 (0, row * rowHeight / 2, ballSize.x * 3.5f);
		}
	}

	/// <summary>
	/// Preview version of the trace in `Shoot`. It returns world-space points from the ball along
	/// direction `p` and changes no board state.
	/// </summary>
	public List<Vector3> GetShootLines (Ball ball, Vector3 p)
	{
		List<Vector3> positions = new List<Vector3>();

		Vector3 pos = ball.cachedTransform.position;

		positions.Add(pos);

		float range = ball.range;

		Vector3 offset = Vector3.zero;

		if (ball.isSensor)
		{
			// Sensor balls cast from a point raised in z.
			offset = new Vector3(0, 0, ball.radius + 0.8f * ballSize.x);
		}

		while (range > 0)
		{
			RaycastHit info;
			float dist = range;
			bool findWall = Physics.SphereCast(pos + offset, ball.radius, p, out info, dist);
			if (findWall)
			{
				dist = info.distance;
			}
			pos = pos + dist * p;
			positions.Add(pos);
			range -= dist;
			if (range <= 0)
			{
				break;
			}
			if (findWall)
			{
				Ball hitBall = info.collider.GetComponent<Ball>();
				if (hitBall != null)
				{
					break;
				}
				Wall hitWall = info.collider.GetComponent<Wall>();
				// The bottom wall ends the path. Side walls reflect it, and sensor balls reflect
				// off any wall.
				if (hitWall.gameObject == bottomWall.gameObject)
				{
					break;
				}
				else if (hitWall.gameObject == leftWall.gameObject || hitWall.gameObject == rightWall.gameObject || ball.isSensor)
				{
					p = hitWall.GetRelectDirection(p);
					continue;
				}
				else
				{
					break;
				}
			}
			else
			{
				break;
			}
		}

		return positions;
	}

	/// <summary>
	/// Reuses any attacker already in the scene of the prefab's type, and otherwise creates one
	/// under attackersRoot.
	/// </summary>
	public Attacker GetAttacker (Attacker prefab)
	{
		Attacker attacker = FindObjectOfType(prefab.GetType()) as Attacker;
		if (attacker == null)
		{
			attacker = Instantiate(prefab) as Attacker;
			attacker.transform.parent = attackersRoot;
		}

		return attacker;
	}

	/// <summary>
	/// Resolves the whole shot at once. It snapshots the grid, traces bounces by sphere casts,
	/// fixes the ball into a cell, lets the attacker apply effects, then marks falls and adds the
	/// score. Nothing moves on screen until `PerformShootEvent` replays the recorded line.
	/// </summary>
	public void Shoot (Ball ball, Vector3 p)
	{
		NewShootEvent(ball);

		MasterAudio.PlaySound ("se-shoot");

		Attacker attacker = GetAttacker(ball.attackerPrefab);
		attacker.Clear();
		attacker.Attach(ball);

		attacker.firstDirection = p;

		// x = -1 marks the ball as not on the grid. `FixBall`/`FixTopBall` set a real cell, and
		// `RemoveBall` and `PerformShootEvent1` test for it.
		ball.x = -1;
		ball.cachedTransform.parent = scroller;
		Vector3 start = ball.cachedTransform.localPosition;
		start.z = 0;
		ball.cachedTransform.localPosition = start;
		Vector3 pos = ball.cachedTransform.position;

		float range = ball.range;

		Vector3 offset = Vector3.zero;

		if (ball.isSensor)
		{
			offset = new Vector3(0, 0, ball.radius + 0.8f * ballSize.x);
		}

		while (range > 0)
		{
			RaycastHit info;
			float dist = range;
			bool findWall = Physics.SphereCast(pos + offset, ball.radius, p, out info, dist);
			if (findWall)
			{
				dist = info.distance;
			}
			pos = pos + dist * p;
			// Points are stored in scroller space so the replay stays right even if the board
			// scrolls.
			shootEvent.shootLine.Add(scroller.InverseTransformPoint(pos));
			range -= dist;
			if (range <= 0)
			{
				break;
			}
			if (findWall)
			{
				Ball hitBall = info.collider.GetComponent<Ball>();
				if (hitBall != null)
				{
					// The ball is placed in the free cell next to the hit ball that is closest to
					// the contact point.
					FixBall(ball, scroller.InverseTransformPoint(pos), hitBall.x, hitBall.y);

					shootEvent.shakeSeq = ShakeBall(ball, p, 3, 0.3f, 0.08f);

					break;
				}
				Wall hitWall = info.collider.GetComponent<Wall>();
				if (hitWall.gameObject == bottomWall.gameObject)
				{
					break;
				}
				else if (hitWall.gameObject == leftWall.gameObject || hitWall.gameObject == rightWall.gameObject || ball.isSensor)
				{
					// Reflect and keep tracing with the remaining range.
					p = hitWall.GetRelectDirection(p);
					continue;
				}
				else
				{
					//맨웋줄우에 바로 튕겨나갔을경우
					FixTopBall(ball, scroller.InverseTransformPoint(pos));

					shootEvent.shakeSeq = ShakeBall(ball, p, 3, 0.3f, 0.08f);

					break;
				}
			}
			else
			{
				break;
			}
		}

		shootEvent.lastDirection = p;
		// `MarkCleans` has to follow `Apply` so that balls marked for killing are off the grid
		// before the floating-ball search.
		attacker.Apply();

		MarkCleans();

		ApplyShootScore();

		attacker.Clear();

		if (!ball.exploded && ball.bonus)
		{
			ball.bonus = false;
		}
	}

	/// <summary>
	/// Adds the whole shot's value to realScore immediately, while the displayed score grows per
	/// ball in `PerformShootEvent2`.
	/// </summary>
	public void ApplyShootScore ()
	{
		game.realScore += shootEvent.popBonus;
		game.realScore += shootEvent.dropBonus;
		foreach (HashSet<Ball> balls in shootEvent.killingBalls)
		{
			foreach (Ball ball in balls)
			{
				game.realScore += ball.scoreValue;
			}
		}
		foreach (HashSet<Ball> balls in shootEvent.fallingBalls)
		{
			foreach (Ball ball in balls)
			{
				game.realScore += ball.scoreValue;
			}
		}
	}

	/// <summary>
	/// Same cell search as `FixBall`, but it only returns the position, for previews.
	/// </summary>
	public Vector3 FixBallPosition (Vector3 position, int x, int y)
	{
		int minX = -1;
		int minY = -1;
		float min = -1;
		
		Vector3 p = position;
		for (int dx = -1; dx <= 1; dx++)
		{
			for (int dy = -1; dy <= 1; dy++)
			{
				if (dx == 0 && dy == 0)
				{
					continue;
				}
				int nbx = x + dx;
				int nby = y + dy;
				if (nbx < 0 || nbx >= columns)
				{
					continue;
				}
				if (nby < 0)
				{
					continue;
				}
				// Rows beyond the list count as free, because `FixBall` creates them.
				if (nby < balls.Count)
				{
					Ball nbb = balls [nby] [nbx];
					if (nbb != null)
					{
						continue;
					}
				}
				float dist = (p - GetPosition(nbx, nby)).magnitude;
				if (min < 0 || min > dist)
				{
					min = dist;
					minX = nbx;
					minY = nby;
				}
			}
		}

		return GetPosition(minX, minY);
	}

	/// <summary>
	/// Checks the eight raw offsets around (x, y), not the hex neighbours, and keeps the free
	/// in-bounds cell nearest to the contact point. The ball's transform is not moved here; the
	/// shake tween later carries it to the cell.
	/// </summary>
	public void FixBall (Ball ball, Vector3 position, int x, int y)
	{
		int minX = -1;
		int minY = -1;
		float min = -1;

		Vector3 p = position;
		for (int dx = -1; dx <= 1; dx++)
		{
			for (int dy = -1; dy <= 1; dy++)
			{
				if (dx == 0 && dy == 0)
				{
					continue;
				}
				int nbx = x + dx;
				int nby = y + dy;
				if (nbx < 0 || nbx >= columns)
				{
					continue;
				}
				if (nby < 0)
				{
					continue;
				}
				if (nby < balls.Count)
				{
					Ball nbb = balls [nby] [nbx];
					if (nbb != null)
					{
						continue;
					}
				}
				float dist = (p - GetPosition(nbx, nby)).magnitude;
				if (min < 0 || min > dist)
				{
					min = dist;
					minX = nbx;
					minY = nby;
				}
			}
		}

		// The placed ball becomes a collision target for later casts.
		ball.collider.enabled = true;
		
		while (balls.Count <= minY)
		{
			balls.Add(new Ball[columns]);
		}		
		balls[minY][minX] = ball;
		
		ball.x = minX;
		ball.y = minY;
		
		if (ball.category == BallCategory.NormalBall)
		{
			ballCounts [ball.type - 1]++;
		}
		
	}

	/// <summary>
	/// For a hit on the ceiling: returns the position of the free row-0 cell nearest to `position`.
	/// </summary>
	public Vector3 FixTopBallPosition (Vector3 position)
	{
		int minX = -1;
		int minY = -1;
		float min = -1;
		
		Vector3 p = position;
		for (int nbx = 0; nbx < columns; nbx++)
		{
			Ball nbb = balls[0][nbx];
			if (nbb != null)
			{
				continue;
			}
			
			float dist = (p - GetPosition(nbx, 0)).magnitude;
			if (min < 0 || min > dist)
			{
				min = dist;
				minX = nbx;
				minY = 0;
			}
		}
		
		return GetPosition(minX, minY);
	}

	/// <summary>
	/// Fixes the ball into the nearest free row-0 cell. It reads balls[0], so the grid must hold at
	/// least one row.
	/// </summary>
	public void FixTopBall (Ball ball, Vector3 position)
	{
		int minX = -1;
		int minY = -1;
		float min = -1;
		
		Vector3 p = position;
		for (int nbx = 0; nbx < columns; nbx++)
		{
			Ball nbb = balls[0][nbx];
			if (nbb != null)
			{
				continue;
			}
			
			float dist = (p - GetPosition(nbx, 0)).magnitude;
			if (min < 0 || min > dist)
			{
				min = dist;
				minX = nbx;
				minY = 0;
			}
		}
		
		ball.collider.enabled = true;
		
		balls[minY][minX] = ball;
		
		ball.x = minX;
		ball.y = minY;
		
		if (ball.category == BallCategory.NormalBall)
		{
			ballCounts [ball.type - 1]++;
		}
	}

	/// <summary>
	/// Builds a recoil tween: the ball moves `range` along `direction` from its cell, then returns,
	/// and nearby balls are shaken recursively with power - 1. At power 0 nothing spreads.
	/// </summary>
	public Sequence ShakeBall (Ball ball, Vector3 direction, int power, float time, float range)
	{
		// While this ball's children are built, the flag keeps recursion from shaking it again
		// through a neighbour.
		ball.shaking = true;

		direction.Normalize();

		Sequence seq = new Sequence();
		float seqElapse = 0;
		seq.Append(HOTween.To(ball.cachedTransform, time * 0.6f, new TweenParms().
		                      NewProp("localPosition", GetPosition(ball.x, ball.y) + direction * range, false).Ease(EaseType.EaseOutSine)));
		
		// Children of the first ball start at once, and deeper levels start after 0.2 * time.
		if (power != 3)
		{
			seqElapse = 0.2f * time;
		}

		if (power != 0)
		{
			for (int dx = -1; dx <= 1; dx++)
			{
				for (int dy = -1; dy <= 1; dy++)
				{
					if (dx == 0)
					{
						continue;
					}
					Ball nearBall = GetNearBall(ball, dx, dy);
					if (nearBall == null)
					{
						continue;
					}
					if (nearBall.shaking)
					{
						continue;
					}
					// Grid y grows downward but local y grows upward, hence -dy.
					Vector3 dir = new Vector3(dx, -dy);
					// The cosine between the shake and the neighbour's direction. Values above
					// -0.5 (angles under 120°) pass the shake on.
					float angle = Mathf.Clamp(Vector3.Dot(direction, dir) 
				                          / (dir.magnitude * direction.magnitude), -1, 1);
					if (angle > -0.5f)
					{
						// The first ring keeps full time and range; deeper rings take 0.8x time
						// and half the range.
						if (power == 3)
						{
							seq.Insert(seqElapse, ShakeBall(nearBall, dir, power - 1, time, range));
						}
						else
						{
							seq.Insert(seqElapse, ShakeBall(nearBall, dir, power - 1, time * 0.8f, range * 0.5f));
						}
					}
				}
			}
		}
		

		// The return always starts at 0.6 * time. For time 0.3 it starts at 0.18 s and lasts 0.15
		// s.
		if (power == 3)
		{
			seqElapse += 0.2f * time;
		}
		seqElapse += 0.4f * time;
		
		seq.Insert(seqElapse, HOTween.To(ball.cachedTransform, time * 0.5f, new TweenParms().
                                         NewProp("localPosition", GetPosition(ball.x, ball.y), false).Ease(EaseType.EaseOutSine)));
		
		// Cleared once the sequence is built, so later shakes may include this ball again.
		ball.shaking = false;

		return seq;
	}

	/// <summary>
	/// Hex neighbour lookup with dx ±1 and dy -1..1. For dy ≠ 0, even rows reach columns x-1 and x,
	/// and odd rows reach x and x+1. For example (3,2) has up-left (2,1) and up-right (3,1).
	/// Returns null off the grid.
	/// </summary>
	public Ball GetNearBall (int x, int y, int dx, int dy)
	{
		int nx = x + dx;
		int ny = y + dy;
		
		if (dy != 0)
		{
			if (y % 2 == 0)
			{
				if (dx == 1)
				{
					nx--;
				}
			}
			else
			{
				if (dx == -1)
				{
					nx++;
				}
			}
		}
		
		if (nx < 0 || nx >= columns)
		{
			return null;
		}
		
		if (ny < 0 || ny >= balls.Count)
		{
			return null;
		}
		return balls [ny] [nx];
	}

	/// <summary>
	/// Same offsets as `GetNearBall`, but returns the cell itself, or (-1,-1) off the grid.
	/// </summary>
	public Vector2 GetNearGrid (int x, int y, int dx, int dy)
	{
		int nx = x + dx;
		int ny = y + dy;
		
		if (dy != 0)
		{
			if (y % 2 == 0)
			{
				if (dx == 1)
				{
					nx--;
				}
			}
			else
			{
				if (dx == -1)
				{
					nx++;
				}
			}
		}
		
		if (nx < 0 || nx >= columns)
		{
			return new Vector2(-1, -1);
		}
		
		if (ny < 0 || ny >= balls.Count)
		{
			return new Vector2(-1, -1);
		}
		return new Vector2(nx, ny);
	}

	public Ball GetNearBall (Ball ball, int dx, int dy)
	{
		return GetNearBall (ball.x, ball.y, dx, dy);
	}

	/// <summary>
	/// Breadth-first flood from `ball` through neighbours of the same type as the start ball or of
	/// ColorBall category. Depth 1 is the start ball, and each step adds 1.
	/// </summary>
	public void Dig (Ball ball, out List<Ball> collections, out List<int> depths)
	{
		int[,] mask = new int[balls.Count, columns];
		mask [ball.y, ball.x] = 1;

		Queue<Ball> queue = new Queue<Ball> ();
		collections = new List<Ball> ();
		collections.Add (ball);
		depths = new List<int> ();
		depths.Add (mask [ball.y, ball.x]);
		queue.Enqueue (ball);
		
		while (queue.Count != 0)
		{
			Ball nb = queue.Dequeue ();
			
			for (int dx = -1; dx <= 1; dx++)
			{
				for (int dy = -1; dy <= 1; dy++)
				{
					if (dx == 0)
					{
						continue;
					}
					
					Ball nbb = GetNearBall (nb, dx, dy);
					if (nbb != null)
					{
						if (mask [nbb.y, nbb.x] == 0)
						{
							// Every neighbour is marked visited even if it does not match, so it
							// is checked only once.
							mask [nbb.y, nbb.x] = mask [nb.y, nb.x] + 1;
							if (ball.type == nbb.type || nbb.category == BallCategory.ColorBall)
							{
								collections.Add (nbb);
								depths.Add (mask [nbb.y, nbb.x]);
								queue.Enqueue (nbb);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Starts a new event and keeps a copy of each row array (the Ball references are shared, not
	/// cloned) as the grid before the shot.
	/// </summary>
	public void NewShootEvent (Ball ball)
	{
		shootEvent = new ShootEvent ();

		shootEvent.shootingBall = ball;

		shootEvent.balls = new Ball[balls.Count][];
		int i = 0;
		foreach (Ball[] line in balls)
		{
			// Rows are copied because `FixBall` and `RemoveBall` change `balls` later in this
			// shot.
			shootEvent.balls[i++] = line.Clone() as Ball[];
		}


		shootEvent.killingBalls = new List<HashSet<Ball>>();
		shootEvent.fallingBalls = new List<HashSet<Ball>>();
		shootEvent.actTimes = new List<float>();
		shootEvent.shootLine = new List<Vector3>();
	}

	/// <summary>
	/// Orders start at 1; missing groups up to `order` are created empty. Each added ball raises
	/// chaningCount until its pop animation ends.
	/// </summary>
	public void AddKillBall (Ball ball, int order)
	{
		while (order > shootEvent.killingBalls.Count)
		{
			shootEvent.killingBalls.Add (new HashSet<Ball> ());
		}
		shootEvent.killingBalls [order - 1].Add (ball);
		chaningCount++;
	}

	public void AddFallBall (Ball ball, int order)
	{
		while (order > shootEvent.fallingBalls.Count)
		{
			shootEvent.fallingBalls.Add (new HashSet<Ball> ());
		}
		shootEvent.fallingBalls [order - 1].Add (ball);
		chaningCount++;
	}

	public void AddActTimes (float time)
	{
		shootEvent.actTimes.Add (time);
	}

	/// <summary>
	/// When `orders` runs short, the last order carries over; with no orders all balls go in group
	/// 1. Balls already exploding are skipped, which keeps duplicates from being counted twice.
	/// </summary>
	public void MarkKillBalls (Ball[] deadBalls, int[] orders = null)
	{
		int order = 1;
		for (int i = 0; i < deadBalls.Length; i++)
		{
			if (orders != null && orders.Length > i)
			{
				if (order != orders[i])
				{
					order = orders[i];
				}
			}
			if (!deadBalls[i].exploding)
			{
				deadBalls[i].exploding = true;
				AddKillBall(deadBalls[i], order);
			}
		}
	}

	/// <summary>
	/// Replays the current event. For normal balls it returns right away while the flight goes on;
	/// other categories wait for the flight to end.
	/// </summary>
	public IEnumerator PerformShootEvent ()
	{
		ShootEvent shoot = shootEvent;
			
		shoot.shootingBall.SendMessage("Shoot", SendMessageOptions.DontRequireReceiver);
		
		float event2Time = -1;
		if (shoot.actTimes.Count > 0)
		{
			event2Time = shoot.actTimes[0];
		}
		
		Coroutine coroutine = StartCoroutine(PerformShootEvent1(shoot, event2Time));
		
		// The event is copied into `shoot` above, so a later shot replacing shootEvent does not
		// change this replay.
		if (shoot.shootingBall.category != BallCategory.NormalBall)
		{
			yield return coroutine;
		}
	}

	/// <summary>
	/// Moves the ball along the recorded line, plays the shake, and starts kills and falls, either
	/// at once if act times exist or after the ball lands.
	/// </summary>
	public IEnumerator PerformShootEvent1 (ShootEvent shoot, float event2Time)
	{
		chaningCount ++;

		if (event2Time >= 0)
		{
			StartCoroutine (PerformShootEvent2 (shoot));
		}
		
		Ball ball = shoot.shootingBall;
		foreach (Vector3 pos in shoot.shootLine)
		{
			// Each segment lasts its length divided by velocity: 300 units at velocity 1500 take
			// 0.2 s.
			yield return StartCoroutine (HOTween.To (ball.cachedTransform, 
			                                        (pos - ball.cachedTransform.localPosition).magnitude / ball.velocity, 
			                                        new TweenParms ().Prop ("localPosition", pos).Ease (EaseType.Linear)).WaitForCompletion ());
		}

		// x >= 0 means the ball was fixed into the grid rather than ending off the board.
		if (ball.x >= 0)
		{
			if (shootEvent.shakeSeq != null)
			{
				shootEvent.shakeSeq.Play();
				yield return new WaitForSeconds(0.18f);
			}

			yield return StartCoroutine (ball.GetComponent<BallView> ().ShowPreface ());
			if (event2Time < 0)
			{
				StartCoroutine (PerformShootEvent2 (shoot));
			}
		}

		// Power gains a hit when the shot ball exploded, unless it is an EXBall, and resets when
		// it did not explode.
		if (shoot.shootingBall.exploding)
		{
			if (shoot.shootingBall.category != BallCategory.EXBall)
			{
				Singleton<Mgr_Power>.Instance.Hit ();
			}
		}
		else
		{
			Singleton<Mgr_Power>.Instance.ClearPower ();
		}

		chaningCount--;
	}

	/// <summary>
	/// Plays kill and fall groups in order, each after its act time or after 0.05 s. Score shown
	/// rises per ball, and the bonus labels appear after the pops and after the last fall.
	/// </summary>
	public IEnumerator PerformShootEvent2 (ShootEvent shoot)
	{
		List<HashSet<Ball>> kballs = shoot.killingBalls;
		List<HashSet<Ball>> fballs = shoot.fallingBalls;
		List<float> atimes = shoot.actTimes;
		Ball sball = shoot.shootingBall;

		int n = Mathf.Max (kballs.Count, fballs.Count);

		int falling = 0;
		// The sound is chosen by the number of kill groups: 8 or more, 5-7, or the exact count for
		// 1-4.
		if (kballs.Count >= 8)
		{
			MasterAudio.PlaySound ("se-bubble-pop8");
		}
		else if (kballs.Count >= 5)
		{
			MasterAudio.PlaySound ("se-bubble-pop5");
		}
		else if (kballs.Count > 0)
		{
			MasterAudio.PlaySound ("se-bubble-pop" + kballs.Count);
		}
		Vector3 lastDropPosition = Vector3.zero;

		for (int i = 0; i < n; i++)
		{
			if (i < atimes.Count)
			{
				yield return new WaitForSeconds (atimes [i]);
			}
			else
			{
				yield return new WaitForSeconds (0.05f);
			}
			
			if (i < kballs.Count && kballs [i] != null)
			{
				foreach (Ball ball in kballs[i])
				{
					ball.explodeSound = 0;

					game.IncScore(ball.scoreValue);
					ball.SendMessage("Explode");

					DestroyBall(ball);

					chaningCount--;
				}
			}

			if (i < fballs.Count && fballs [i] != null)
			{
				int drops = 1;
				Vector3 dropPosition = scroller.InverseTransformPoint(dropSlot.position);
				foreach (Ball ball in fballs[i])
				{
					ball.falling = true;

					Vector3 p = dropPosition;
					// Falling balls drift up to 2 units away from the shot ball's side, clamped to
					// the board width.
					float v = 2;
					if (sball != null)
					{
						if (ball.cachedTransform.localPosition.x < sball.cachedTransform.localPosition.x)
						{
							v = -2;
						}
					}
					p.x = Mathf.Clamp (ball.cachedTransform.localPosition.x + UnityEngine.Random.value * v, -boardSize.x / 2, boardSize.x / 2);

					falling++;
					// The callback runs when the ball lands; it keeps the landing point for the
					// drop bonus and releases this ball's chaningCount share.
					StartCoroutine(ball.Drop(p, b => {
						lastDropPosition = b.cachedTransform.localPosition;
						// The ball leaves the scroller so it does not move with later scrolling.
						b.cachedTransform.parent = b.cachedTransform.parent.parent;
						game.IncScore(b.scoreValue);
						b.explodeSound = drops;
						b.SendMessage("Explode");
						DestroyBall(b);

						falling--;
						chaningCount--;
						}));
				}
			}
		}
		StartCoroutine (ShowPopBonus (shoot.popBonus, shoot.shootingBall.cachedTransform.localPosition));
		if (!shoot.shootingBall.exploding)
		{
			shoot.shootingBall.SendMessage ("Refresh");
		}

		// The drop bonus waits until every falling ball has landed.
		while (falling != 0)
		{
			yield return null;
		}

		StartCoroutine (ShowDropBonus (shoot.dropBonus, lastDropPosition));
	}

	/// <summary>
	/// Takes each kill group off the grid, then finds floating balls as the matching fall group
	/// (group i gives order i + 1), and sets the drop bonus from the total count.
	/// </summary>
	public void MarkCleans ()
	{
		int i = 0;
		int count = 0;

		foreach (HashSet<Ball> balls in shootEvent.killingBalls)
		{
			foreach (Ball ball in balls)
			{
				RemoveBall (ball);
			}

			if (balls.Count != 0)
			{
				// Empty groups skip the search, so their wave adds no falls.
				MarkFallBalls (i + 1);
			}

			if (shootEvent.fallingBalls.Count > i && shootEvent.fallingBalls [i] != null)
			{
				count += shootEvent.fallingBalls [i].Count;
			}
			i++;
		}

		// For example, 3 falls with extraBonus 0.5 give 3 * 20 * 1.5 = 90.
		shootEvent.dropBonus = GetDropBonus (count);
	}

	/// <summary>
	/// Flood from non-falling top-row balls and from exploding balls still on the grid. Exploding
	/// balls act as anchors, so balls hanging from a later wave's kills fall with that wave instead
	/// of this one. Unreached balls fall.
	/// </summary>
	public void MarkFallBalls (int order)
	{
		bool[,] mask = new bool[balls.Count, columns];
		Queue<Ball> queue = new Queue<Ball> ();
		for (int x = 0; x < columns; x++)
		{
			Ball b = balls [0] [x];
			if (b != null && !b.falling)
			{	
				mask [b.y, b.x] = true;
				queue.Enqueue (b);
			}
		}
		// Exploding balls in later groups have not yet been removed, so they are still found in
		// the grid here.
		foreach (Ball[] bs in balls)
		{
			foreach (Ball b in bs)
			{
				if (b != null && b.exploding && !mask [b.y, b.x] && !b.falling)
				{
					mask [b.y, b.x] = true;
					queue.Enqueue (b);
				}
			}
		}

		while (queue.Count != 0)
		{
			Ball nb = queue.Dequeue ();
			for (int dx = -1; dx <= 1; dx++)
			{
				for (int dy = -1; dy <= 1; dy++)
				{
					if (dx == 0)
					{
						continue;
					}
					
					Ball nbb = GetNearBall (nb, dx, dy);
					if (nbb != null && !mask [nbb.y, nbb.x])
					{
						queue.Enqueue (nbb);
						mask [nbb.y, nbb.x] = true;
					}
				}
			}
		}

		int score = 10;

		// Each fall is worth 10 * (extraBonus + 1), doubled on a bonus shot. Adding it to the
		// group also takes it off the grid.
		for (int y = balls.Count - 1; y >= 0; y--)
		{
			for (int x = 0; x < columns; x++)
			{
				if (!mask[y, x] && balls[y][x] != null && !balls[y][x].falling)
				{
					balls[y][x].falling = true;
					balls[y][x].scoreValue = Mathf.RoundToInt(score * (game.extraBonus + 1) * (shootEvent.isBonusShoot ? 2 : 1));

					AddFallBall(balls[y][x], order);

					RemoveBall(balls[y][x]);
				}
			}
		}
	}

	/// <summary>
	/// Pop bonus = max(0, min(20, (n - 1) * 5) * n - 10n) * (1 + extraBonus), doubled when bonus is
	/// set. n ≤ 3 gives 0, n = 4 gives 20, n = 5 gives 50, and after that it grows by 10 per ball.
	/// </summary>
	public int GetPopScore (int num, bool bonus)
	{
		int score = Mathf.RoundToInt(Mathf.Max(0, Mathf.Min(20, (num - 1) * 5) * num - 10 * num) * (1 + game.extraBonus));
		return bonus ? score * 2 : score;
	}

	public void IncShootBonus (int score)
	{
		shootEvent.popBonus += score;
	}

	/// <summary>
	/// Each dead ball gains 10 (20 when bonus), times 1 + extraBonus, rounded.
	/// </summary>
	public void AsignKillScores (Ball[] deadBalls, bool bonus)
	{
		int scoreUnit = 10;
		if (bonus)
		{
			scoreUnit *= 2;
		}

		foreach (Ball ball in deadBalls)
		{
			ball.scoreValue += Mathf.RoundToInt((scoreUnit) * (1 + game.extraBonus));
		}
	}

	/// <summary>
	/// Clears the cell and lowers the type count only for balls on the grid (x &gt;= 0). The
	/// collider is disabled in every case so casts pass through.
	/// </summary>
	public void RemoveBall (Ball ball)
	{
		if (ball.x >= 0)
		{
			balls [ball.y] [ball.x] = null;
		}
		
		if (ball.category == BallCategory.NormalBall && ball.x >= 0)
		{
			ballCounts [ball.type - 1]--;
		}
		
		ball.collider.enabled = false;
		
	}

	public void DestroyBall (Ball ball)
	{
		Singleton<GameFactory> .Instance.DespawnBall (ball, 2);
	}

	public void CrashBall (Ball ball)
	{
		ball.SendMessage ("Explode");
		Singleton<GameFactory> .Instance.DespawnBall (ball, 2);
	}

	/// <summary>
	/// Drops every ball left on the board, plays one pop sound sized by the total at the first
	/// landing, waits for all landings, then 0.5 s more.
	/// </summary>
	public IEnumerator CleanLeft ()
	{
		Vector3 dropPosition = scroller.InverseTransformPoint(dropSlot.position);
		int drops = 0;
		int changingCount = 0;
		bool firstDrop = true;
		foreach (Ball[] row in balls)
		{
			foreach (Ball ball in row)
			{
				if (ball == null)
				{
					continue;
				}

				changingCount ++;
				drops ++;

				Vector3 p = dropPosition;
				// Each ball lands within ±2 units of its current x, clamped to the board width.
				p.x = Mathf.Clamp (ball.cachedTransform.localPosition.x + UnityEngine.Random.value * 4 - 2, -boardSize.x / 2, boardSize.x / 2);

				StartCoroutine(ball.Drop(p, b => {
					b.SendMessage("Explode");
					RemoveBall(b);
					DestroyBall(b);

					changingCount --;

					if (firstDrop)
					{
						firstDrop = false;

						if (drops >= 8)
						{
							MasterAudio.PlaySound ("se-bubble-pop8");
						}
						else if (drops >= 5)
						{
							MasterAudio.PlaySound ("se-bubble-pop5");
						}
						else
						{
							MasterAudio.PlaySound ("se-bubble-pop" + drops);
						}
					}
				}));
			}
		}
		// An empty board ends at once, without the pause.
		if (changingCount != 0)
		{
			while (changingCount != 0)
			{
				yield return null;
			}
			yield return new WaitForSeconds (0.5f);
		}
	}

	/// <summary>
	/// count * 20 * (1 + extraBonus), doubled on a bonus shot.
	/// </summary>
	public int GetDropBonus (int count)
	{
		return Mathf.RoundToInt (count * 20 * (1 + game.extraBonus) * (shootEvent.isBonusShoot ? 2 : 1));
	}

	/// <summary>
	/// Only normal balls are counted in ballCounts, so other categories do not keep the board from
	/// counting as empty.
	/// </summary>
	public bool CheckEmpty ()
	{
		foreach(int c in ballCounts)
		{
			if (c != 0)
				return false;
		}
		return true;
	}

	/// <summary>
	/// Returns 1 + the index of the lowest row holding a ball, or 0 when the board is empty.
	/// </summary>
	public int GetLastRow ()
	{
		for (int y = balls.Count-1; y >= 0; y --)
		{
			for (int x = 0; x < columns; x ++)
			{
				if (balls[y][x] != null)
				{
					return y + 1;
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Adds the bonus to the score and shows a label for 2 s. Moving it to the scroller's parent
	/// keeps its world position while the board scrolls.
	/// </summary>
	public IEnumerator ShowPopBonus (int score, Vector3 position)
	{
		if (score == 0)
		{
			yield break;
		}

		game.IncScore (score);
		Transform t = Instantiate (popBonus) as Transform;
		t.parent = scroller;
		t.localScale = Vector3.one;
		Vector3 p = position - new Vector3 (0, 0, 0.2f);
		p.x = Mathf.Clamp (p.x, -3.2f, 0.5f);
		t.localPosition = p;
		t.parent = t.parent.parent;
		t.GetComponentInChildren<NumberLabel>().Number = score;
		Destroy (t.gameObject, 2);
		yield return new WaitForSeconds (1);
	}

	public IEnumerator ShowDropBonus (int score, Vector3 position)
	{
		if (score == 0)
		{
			yield break;
		}


		game.IncScore (score);
		Transform t = Instantiate (dropBonus) as Transform;
		t.parent = scroller;
		t.localScale = Vector3.one;
		Vector3 p = position - new Vector3 (0, 0, 0.2f);
		p.x = Mathf.Clamp (p.x, -3.2f, 0.5f);
		t.localPosition = p;
		t.parent = t.transform.parent.parent;
		t.GetComponentInChildren<NumberLabel>().Number = score;
		Destroy (t.gameObject, 2);
		yield return new WaitForSeconds (1);
	}

	/// <summary>
	/// Builds balls from a layout, where 0 leaves a cell empty and n picks type ballMappings[n-1].
	/// Rows shorter than columns leave the rest empty.
	/// </summary>
	public Ball[,] SpawnLines (byte[][] boardContent)
	{
		Ball[,] balls = new Ball[boardContent.Length, columns];

		for (int y = 0; y < boardContent.Length; y++)
		{
			byte[] line = boardContent[y];
			for (int x = 0; x < line.Length; x++)
			{
				if (line[x] != 0)
				{
					Ball b = factory.NormalBall();
					b.type = ballMappings[line[x] - 1];
					balls[y, x] = b;
					b.SendMessage ("Refresh");
					b.collider.enabled = true;
				}
			}
		}
		return balls;
	}

	/// <summary>
	/// For each cell, first tries a repeat of the left neighbour by LineSameRate, then a repeat of
	/// the cell above in the previous line by VerSameRate, and otherwise picks a random type up to
	/// BubbleType.
	/// </summary>
	public int[] NewLine ()
	{
		int[] line = new int[columns];
		for (int x = 0; x < columns; x++)
		{
			//Random line same rate
			if (x != 0 && Utils.RandomPosi (game.stageInfo.LineSameRate) == 1)
			{
				line [x] = line [x - 1];
			}
			else if (lastLine != null && Utils.RandomPosi (game.stageInfo.VerSameRate) == 1)
			{
				line [x] = lastLine [x];
			}
			else
			{
				line [x] = Utils.RandomRange (1, game.stageInfo.BubbleType);
			}
		}
		// Kept so the next call can copy vertically.
		lastLine = line;
		return line;
	}

	public Ball[,] SpawnLines (int count)
	{
		// The first new row has no row above it to copy from.
		lastLine = null;
		Ball[,] balls = new Ball[count, columns];

		for (int y = 0; y < count; y++)
		{
			int[] line = NewLine ();
			for (int x = 0; x < columns; x++)
			{
				Ball b = factory.NormalBall();
				b.type = line[x];
				balls[y, x] = b;
				b.SendMessage("Refresh");
				b.collider.enabled = true;
			}
		}
		return balls;
	}

	/// <summary>
	/// Fills the board either with FullRow random rows, with probability RandRate, or with a stored
	/// layout from `GameData`.
	/// </summary>
	public void NewBoard ()
	{
		if (UnityEngine.Random.value <= game.stageInfo.RandRate)
		{
			InsertRows(SpawnLines(game.stageInfo.FullRow));
		}
		else
		{
			InsertRows(SpawnLines(SingletonAuto<GameData>.Instance.GetRandomBoard()));
		}
	}

	/// <summary>
	/// Rebuilds 1..MaxBallType and shuffles it, so the same stored layout gets different colours
	/// each time.
	/// </summary>
	public void RefreshBallMappings ()
	{
		ballMappings = new int[MaxBallType];
		for (int i = 1; i <= MaxBallType; i ++)
		{
			ballMappings[i - 1] = i;
		}
		Utils.Shuffle (ballMappings);
	}
}
