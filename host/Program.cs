using System;
using System.Globalization;
using System.Text;
using System.Threading;
using UnityEngine;
using Lanroro;

// The host example: does Unity's part for Bubble Puppy Shooter on the stand-ins of stubs/. It starts the game
// server stand-in, registers the scenes, loads level 0 and reads commands, one a line, until quit or the end of input.
public static class Program
{
	/// <summary>
	/// Runs 30 frames a second, so "wait 1" runs Ceiling(1 / FrameTime) = 30 frames.
	/// </summary>
	const float FrameTime = 1 / 30f;

	static void Main(string[] args)
	{
		Start(args);
		string line;
		while (!Player.quit && (line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			// Blank lines and lines starting with # are skipped and not echoed.
			if (words.Length == 0 || words[0].StartsWith("#")) continue;
			Console.WriteLine("> " + line.Trim());
			if (words[0] == "quit") break;
			// A failing command prints its message after "?", and reading goes on.
			try { Command(words); }
			catch (Exception e) { Console.WriteLine("? " + e.Message); }
		}
		// Runs after both "quit" and the end of input.
		GameServer.Stop();
	}

	// Starts the game server stand-in, registers the scenes and prefabs and loads level 0.
	public static void Start(string[] args)
	{
		// Reset comes first, because the scenes and prefabs are registered into Player afterwards.
		Player.Reset();
		string server = GameServer.Start();
		Player.RegisterScene("Init", () => Scenes.Init(server));
		Player.RegisterScene("Game", () => Scenes.Game(false));
		Player.RegisterScene("Test", () => Scenes.Game(true));
		// Build needs Player.assets, so it must come after Reset.
		Prefabs.Build();
		int seed = Array.IndexOf(args, "--seed");
		// "--seed" must be followed by an integer. Without one, args[seed + 1] throws.
		if (seed >= 0) UnityEngine.Random.seed = int.Parse(args[seed + 1]);
		if (Array.IndexOf(args, "Test") >= 0) ConfigsBootstrapper.preLevel = 2;
		Application.LoadLevel(0);
		// One frame lets level 0 start.
		Run(1);
	}

	// Runs frames; when requests to the server went out meanwhile, goes on until they are all answered.
	public static void Run(int frames)
	{
		int quiet = 0;
		bool asked = false;
		for (int i = 0; !Player.quit && i < frames + 600; i++)
		{
			bool waiting = Player.waiting;
			asked |= waiting;
			quiet = waiting ? 0 : quiet + 1;
			if (i >= frames && (!asked || quiet > 5)) break;
			Player.Frame(FrameTime);
			// Gives the server time to answer instead of spinning through frames.
			if (Player.waiting) Thread.Sleep(10);
		}
	}

	public static void Command(string[] w)
	{
		switch (w[0])
		{
		case "send":
			Find(w[1]).SendMessage(w[2], w.Length > 3 ? Arg(w[3]) : null);
			break;
		case "tap":
			Find(w[1]).GetComponent<tk2dUIItem>().SimulateClick();
			break;
		case "shoot":
			Shoot(float.Parse(w[1], CultureInfo.InvariantCulture), float.Parse(w[2], CultureInfo.InvariantCulture));
			break;
		case "key":
			Player.PressEscape();
			break;
		case "reply":
			Player.Reply(int.Parse(w[1]));
			break;
		case "pause":
		case "resume":
			Player.Pause(w[0] == "pause");
			break;
		case "wait":
			// "wait" and "show" return here. Every other command runs one more frame after it
			// acts.
			Run((int)Math.Ceiling(float.Parse(w[1], CultureInfo.InvariantCulture) / FrameTime));
			return;
		case "show":
			Show();
			return;
		default:
			Console.WriteLine("? commands: send OBJECT METHOD [ARG], tap OBJECT, shoot X Y, key escape, reply N, pause, resume, wait SECONDS, show, quit");
			return;
		}
		Run(1);
	}

	static object Arg(string word)
	{
		int i;
		bool b;
		// An integer is tried before a bool, so "1" becomes an int. Anything else stays a string.
		if (int.TryParse(word, out i)) return i;
		if (bool.TryParse(word, out b)) return b;
		return word;
	}

	// An active object by name, or PARENT/NAME for one whose parent (or any ancestor) has that name.
	public static GameObject Find(string path)
	{
		string[] parts = path.Split('/');
		foreach (GameObject go in Player.objects.ToArray())
		{
			if (go.name != parts[parts.Length - 1] || !go.activeInHierarchy) continue;
			Transform up = go.transform.parent;
			while (parts.Length > 1 && up != null && up.name != parts[0]) up = up.parent;
			if (parts.Length == 1 || up != null) return go;
		}
		throw new Exception("no active object " + path);
	}

	// Press in the shooter's aim area, drag to X,Y and release there.
	static void Shoot(float x, float y)
	{
		Shooter shooter = UnityEngine.Object.FindObjectOfType<Shooter>();
		BoxCollider area = shooter.GetComponent<BoxCollider>();
		// Presses at the world centre of the shooter's box. With the scene's layout that is (0,
		// -6, -2).
		Player.SetMouse(shooter.transform.TransformPoint(area.center), true);
		Run(1);
		Player.SetMouse(new Vector3(x, y, 0), true);
		Run(2);
		foreach (ShootRay ray in UnityEngine.Object.FindObjectsOfType<ShootRay>())
			Console.WriteLine("  aim: " + ray.name + " length " + ray.length.ToString("0.0", CultureInfo.InvariantCulture));
		Player.SetMouse(new Vector3(x, y, 0), false);
	}

	public static void Show()
	{
		foreach (GameObject go in Player.objects.ToArray())
		{
			if (!go.activeInHierarchy) continue;
			string name = (go.transform.parent != null ? go.transform.parent.name + "/" : "") + go.name;
			tk2dTextMesh text = go.GetComponent<tk2dTextMesh>();
			tk2dUIProgressBar bar = go.GetComponent<tk2dUIProgressBar>();
			if (text != null && !string.IsNullOrEmpty(text.text)) Console.WriteLine("  " + name + ": " + text.text.Replace("\n", " "));
			if (bar != null) Console.WriteLine("  " + name + ": " + Mathf.RoundToInt(bar.Value * 100) + "%");
		}
		Board board = UnityEngine.Object.FindObjectOfType<Board>();
		if (board != null && board.balls != null)
		{
			Console.WriteLine("  board:");
			for (int y = 0; y < board.balls.Count; y++)
			{
				// Each cell prints as two characters, so the one extra space shifts odd rows by
				// half a cell.
				StringBuilder row = new StringBuilder(y % 2 == 0 ? "    " : "     ");
				foreach (Ball ball in board.balls[y]) row.Append(Cell(ball)).Append(' ');
				Console.WriteLine(row.ToString().TrimEnd());
			}
			Shooter shooter = UnityEngine.Object.FindObjectOfType<Shooter>();
			// When a board exists, a Shooter and a ShootSpawner are assumed to exist as well.
			Console.WriteLine("  shooter: " + Cell(shooter.ball) + "  next: " + Cell(UnityEngine.Object.FindObjectOfType<ShootSpawner>().ball));
		}
		foreach (string[] alert in Player.alerts)
			Console.WriteLine("  alert: " + alert[0] + " " + alert[1] + " [0] " + alert[2] + " [1] " + alert[3]);
	}

	// A ball as one character: its colour 1-7 (a-g when it is a bonus ball), B bomb, F fire, C color, H chain, S smoke, X EX.
	static char Cell(Ball ball)
	{
		if (ball == null) return '.';
		// Type 1 prints as '1', or as 'a' for a bonus ball. Type 7 prints as '7' or 'g'.
		if (ball.category == BallCategory.NormalBall) return (char)((ball.bonus ? 'a' : '1') + ball.type - 1);
		// Indexed by enum value, from BombBall = 1 → 'B' to EXBall = 6 → 'X'. '?' is never
		// reached, because NormalBall returns above.
		return "?BFCHSX"[(int)ball.category];
	}
}
