using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the game through the host, as a player would: each test in its own persistent folder, with the game's
// statics as a new process has them, and the console captured.
public abstract class GameTest : IDisposable
{
	/// <summary>
	/// Taken once, on the first test, while the statics are still as a new process has them.
	/// </summary>
	static List<KeyValuePair<FieldInfo, object>> statics;
	readonly string folder = Path.Combine(Path.GetTempPath(), "bps-tests", Guid.NewGuid().ToString("N"));
	readonly CultureInfo culture = CultureInfo.CurrentUICulture;
	protected readonly StringWriter output = new StringWriter();

	protected GameTest()
	{
		if (statics == null)
			statics = new[] { typeof(Game), typeof(Player), typeof(Program) }.SelectMany(a => a.Assembly.GetTypes())
				.Where(t => !t.ContainsGenericParameters && t != typeof(GameServer))
				.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				.Where(f => !f.IsLiteral).Select(f => new KeyValuePair<FieldInfo, object>(f, f.GetValue(null))).ToList();
		Console.SetOut(output);
		Restart(false);
	}

	public void Dispose()
	{
		GameServer.Stop();
		CultureInfo.CurrentUICulture = culture;
		try { Directory.Delete(folder, true); } catch (IOException) { }
		// This is checked last so that a failure still restores the culture and deletes the
		// folder.
		Assert.Equal(0, Player.errors);
	}

	// A new run of the program on the same saved data.
	protected void Restart(bool boot = true)
	{
		Player.Reset();
		foreach (KeyValuePair<FieldInfo, object> s in statics)
		{
			// The snapshot holds the same collection object, so it is emptied, not restored.
			// readonly fields cannot be set, so they keep that emptied object. Arrays keep their
			// contents.
			if (s.Value is ICollection && !(s.Value is Array)) s.Value.GetType().GetMethod("Clear").Invoke(s.Value, null);
			if (!s.Key.IsInitOnly) s.Key.SetValue(null, s.Value);
		}
		// Set after the reset so that each test saves into its own folder.
		Application.persistentDataPath = folder;
		if (!boot) return;
		// A fixed seed gives the same random draws in every run.
		UnityEngine.Random.seed = 7;
		Program.Start(new string[0]);
		Wait(0.5f);
	}

	protected void Boot(params string[] args)
	{
		UnityEngine.Random.seed = 7;
		Program.Start(args);
		Wait(0.5f);
	}

	protected void Do(string command) { Program.Command(command.Split(' ')); }
	protected void Wait(float seconds) { Do("wait " + seconds.ToString(CultureInfo.InvariantCulture)); }
	protected GameObject Find(string path) { return Program.Find(path); }
	protected string Text(string path) { return Find(path).GetComponent<tk2dTextMesh>().text; }
	protected bool Active(string path)
	{
		// Find throws for a path that is not there, and that counts as not active.
		try { return Program.Find(path) != null; }
		catch (Exception) { return false; }
	}
	protected static UserData User { get { return SingletonAuto<UserData>.Instance; } }
	protected static Game Game { get { return Singleton<Game>.Instance; } }
	protected static Board Board { get { return Singleton<Board>.Instance; } }
	protected static Shooter Shooter { get { return Singleton<Shooter>.Instance; } }

	// Play from the menu with the boost toggles given, saying no to the big sale.
	protected void Play(params int[] toggles)
	{
		Do("tap Button_play");
		foreach (int t in toggles) Do("tap Toggle_boost" + t);
		Do("tap Button_ok");
		// The big sale does not always show.
		if (Active("Frame_BigSale")) Do("tap Button_no");
		Wait(4);
	}

	// A predefined board ('.' empty, 1-7 colours), laid out the way the smoke boost refills the board.
	protected void Lay(params string[] rows)
	{
		// '.' becomes 0, and '1' to '7' become 1 to 7.
		byte[][] board = rows.Select(r => r.Select(c => (byte)(c == '.' ? 0 : c - '0')).ToArray()).ToArray();
		SingletonAuto<GameData>.Instance.boards = new byte[][][] { board, board };
		// No random colours, and each colour maps to itself, so the board comes out as written.
		Game.stageInfo.RandRate = 0;
		Board.ballMappings = new int[] { 1, 2, 3, 4, 5, 6, 7 };
		Singleton<GameController>.Instance.SendMessage("FillBoard");
		Wait(3);
	}

	// Signs in to the game center through the settings' leaderboard button and its alert.
	protected void SignIn()
	{
		Do("tap Button_setting");
		Do("tap Setting/Button_leaderboard");
		Do("reply 0");
		Wait(0.5f);
	}

	// Logs in to Facebook through the settings' button.
	protected void FacebookLogin()
	{
		Do("tap Button_setting");
		Do("tap Setting/Button_facebook");
		Do("tap Setting/Button_close");
	}

	// A board where a 2 shot at (2, 1) pops three 2s and drops a 3: 60 points.
	protected void PopThree()
	{
		Lay("11111111111", "22", "3");
		Load(2);
		ShootAt(2, 1);
	}

	protected void Load(int type)
	{
		Ball ball = Singleton<GameFactory>.Instance.NormalBall();
		ball.type = type;
		ball.SendMessage("Refresh");
		Shooter.ReplaceBall(ball);
	}

	// Shoots at the cell (x, y) of the board as it sits at rest.
	protected void ShootAt(int x, int y)
	{
		// Odd rows are set half a cell right and rows are 0.866 apart. Cell (2, 1) is x = 2 + 0.5
		// + 0.5 - 5.75 = -2.75, y = 8.433 - 0.866 = 7.567.
		Do(string.Format(CultureInfo.InvariantCulture, "shoot {0} {1}", x + 0.5f + (y % 2) * 0.5f - 5.75f, 8.433f - 0.866f * y));
		Wait(3.5f);
	}

	protected string Row(int y)
	{
		// '0' + type gives the digit used in Lay.
		return new string(Board.balls[y].Select(b => b == null ? '.' : (char)('0' + b.type)).ToArray());
	}
}
