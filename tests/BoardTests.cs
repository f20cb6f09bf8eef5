/*
 * Each test calls Boot and Play and lays rows through Setup, where a digit is a ball of that type
 * and '.' an empty cell. It then calls Board directly and checks the cells or numbers it reports.
 * Attack fires one ball through its category's attacker, aimed straight up, and returns every ball
 * its shoot event marked for killing. Cells prints balls as sorted "x,y" text.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The board's rules and the attackers, on boards laid out by the game itself.
public class BoardTests : GameTest
{
	void Setup(params string[] rows)
	{
		Boot();
		Play();
		Lay(rows);
	}

	/// <summary>
	/// A negative x keeps the ball off the grid at world x 0.25, as if still in flight.
	/// </summary>
	HashSet<Ball> Attack(BallCategory category, int x, int y, int type)
	{
		Ball ball = Singleton<GameFactory>.Instance.GenBall(category);
		ball.type = type;
		if (x >= 0) Board.UpdateBall(ball, x, y);
		else ball.cachedTransform.position = new Vector3(0.25f, 0, 0);
		Board.NewShootEvent(ball);
		Attacker attacker = Board.GetAttacker(ball.attackerPrefab);
		attacker.Attach(ball);
		attacker.firstDirection = new Vector3(0, 1, 0);
		attacker.Apply();
		return new HashSet<Ball>(Board.shootEvent.killingBalls.SelectMany(k => k));
	}

	/// <summary>
	/// Off-grid balls are left out and cells sort as text, so 10,1 comes before 8,1.
	/// </summary>
	static string Cells(IEnumerable<Ball> balls)
	{
		return string.Join(" ", balls.Where(b => b.x >= 0).Select(b => b.x + "," + b.y).OrderBy(c => c));
	}

	[Fact]
	public void Neighbours_shift_with_the_row_parity()
	{
		Setup("12345671234", "7654321765", "12345671234");
		// Neighbours follow row parity: below (3,0) lie (2,1) and (3,1), and above (3,1) lie (3,0)
		// and (4,0).
		Assert.Same(Board.balls[1][2], Board.GetNearBall(3, 0, -1, 1));
		Assert.Same(Board.balls[1][3], Board.GetNearBall(3, 0, 1, 1));
		Assert.Same(Board.balls[0][3], Board.GetNearBall(3, 1, -1, -1));
		Assert.Same(Board.balls[0][4], Board.GetNearBall(3, 1, 1, -1));
		Assert.Null(Board.GetNearBall(0, 0, -1, 1));
		Assert.Equal(new Vector2(-1, -1), Board.GetNearGrid(10, 1, 1, 0));
	}

	[Fact]
	public void Shifting_pushes_every_ball_down_and_empties_the_top_rows()
	{
		Setup("1111111111.", "2222222222", "33333333333");
		Board.ShiftBalls(2);
		Assert.Equal(new[] { "...........", "...........", "1111111111.", "2222222222.", "33333333333" }, Enumerable.Range(0, 5).Select(Row));
		Assert.Equal(4, Board.balls[4][10].y);
	}

	[Fact]
	public void Dig_follows_one_colour_through_color_balls_counting_depth()
	{
		Setup("11111111111", "2222.3333");
		Ball color = Singleton<GameFactory>.Instance.GenBall(BallCategory.ColorBall);
		Board.UpdateBall(color, 4, 1);
		List<Ball> found;
		List<int> depths;
		// The colour ball at (4,1) extends the run of 2s from (0,1), but the 3s past it are left
		// out; depths count 1 to 5 along the run.
		Board.Dig(Board.balls[1][0], out found, out depths);
		Assert.Equal("0,1 1,1 2,1 3,1 4,1", Cells(found));
		Assert.Equal(new[] { 1, 2, 3, 4, 5 }, depths);
	}

	[Fact]
	public void Loose_balls_fall_and_a_bonus_shot_doubles_what_drops_pay()
	{
		Setup("11111111111", "22", "3");
		Shooter.ball.bonus = true;
		Board.NewShootEvent(Shooter.ball);
		Board.RemoveBall(Board.balls[1][0]);
		Board.RemoveBall(Board.balls[1][1]);
		// With row 1 emptied, the lone 3 at (0,2) holds on to nothing and falls; because this is a
		// bonus shot, its 20 pays 40.
		Board.MarkFallBalls(1);
		Ball fallen = Board.shootEvent.fallingBalls[0].Single();
		Assert.Equal(3, fallen.type);
		Assert.Equal(20, fallen.scoreValue);
		Assert.Equal(40, Board.GetDropBonus(1));
	}

	[Fact]
	public void Pop_score_grows_with_the_group_the_bonus_shot_and_the_score_boost()
	{
		Setup("11111111111");
		// A pair and a trio pay 0, four pay 20 and six pay 60, and the bonus shot doubles six to
		// 120; extraBonus 0.1 then raises 60 to 66.
		Assert.Equal(new[] { 0, 0, 20, 60, 120 }, new[] { Board.GetPopScore(2, false), Board.GetPopScore(3, false), Board.GetPopScore(4, false), Board.GetPopScore(6, false), Board.GetPopScore(6, true) });
		Game.extraBonus = 0.1f;
		Assert.Equal(66, Board.GetPopScore(6, false));
	}

	[Fact]
	public void A_ball_sticks_to_the_free_cell_nearest_to_where_it_hit()
	{
		Setup("11111111111");
		Ball left = Singleton<GameFactory>.Instance.NormalBall(), right = Singleton<GameFactory>.Instance.NormalBall();
		left.type = right.type = 2;
		Board.FixBall(left, Board.GetPosition(3, 0) + new Vector3(-0.4f, -0.8f, 0), 3, 0);
		Board.FixBall(right, Board.GetPosition(3, 0) + new Vector3(0.4f, -0.8f, 0), 3, 0);
		Assert.Equal("2,1 3,1", Cells(new[] { left, right }));
		Assert.Same(left, Board.balls[1][2]);
		Assert.Equal(2, Board.ballCounts[1]);
	}

	[Fact]
	public void Normal_ball_pops_only_three_or_more_of_its_colour()
	{
		Setup("11111111111", "2........33");
		// The 2 at (1,1) meets only the 2 at (0,1), which is too few; the 3 at (8,1) with (9,1)
		// and (10,1) makes three.
		Assert.Empty(Attack(BallCategory.NormalBall, 1, 1, 2));
		Assert.Equal("10,1 8,1 9,1", Cells(Attack(BallCategory.NormalBall, 8, 1, 3)));
	}

	[Fact]
	public void Bomb_clears_the_balls_two_rows_around_it()
	{
		Setup("11111111111", "2222222222", "33333333333");
		Assert.Equal("4,1 5,1 5,2 5,3 6,1 6,2", Cells(Attack(BallCategory.BombBall, 5, 3, 0)));
	}

	[Fact]
	public void Color_ball_pops_every_group_it_touches()
	{
		Setup("11111111111", "22.33....4");
		HashSet<Ball> killed = Attack(BallCategory.ColorBall, 2, 1, 0);
		// The 16 are row 0's eleven 1s, two 2s, two 3s and the colour ball itself; the 4 at (9,1)
		// is not next to the colour ball.
		Assert.Equal(16, killed.Count);
		Assert.DoesNotContain(Board.balls[1][9], killed);
	}

	[Fact]
	public void Chain_ball_pops_every_ball_of_the_colour_it_touches()
	{
		Setup("11111111111", "2.3.2.3.2");
		Assert.Equal("0,1 0,2 4,1 8,1", Cells(Attack(BallCategory.ChainBall, 0, 2, 0)));
	}

	[Fact]
	public void Fire_ball_burns_the_balls_along_its_path()
	{
		Setup("11111111111", "2222222222");
		Assert.Equal("5,0 5,1 6,0", Cells(Attack(BallCategory.FireBall, -1, 0, 0)));
	}
}
