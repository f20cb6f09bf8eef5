// Sign-in stand-in for Unity's Social API: a local player whose Authenticate succeeds; reports made while
// signed in succeed and are kept (a leaderboard keeps the best score); the leaderboard and achievements UI
// prints what was reported.
// As on a phone, the callbacks come later (on the next frame).
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		public static object Active;
		static bool signedIn;
		public static readonly Dictionary<string, long> scores = new Dictionary<string, long>();
		public static readonly Dictionary<string, double> achievements = new Dictionary<string, double>();
		static readonly LocalUser user = new LocalUser();

		public static ILocalUser localUser { get { return user; } }

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			if (user.authenticated) scores[board] = scores.ContainsKey(board) ? Math.Max(scores[board], score) : score;
			bool done = user.authenticated;
			Player.nextFrame.Add(() => callback(done));
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (user.authenticated) achievements[achievementID] = progress;
			bool done = user.authenticated;
			Player.nextFrame.Add(() => callback(done));
		}

		public static void ShowLeaderboardUI()
		{
			foreach (KeyValuePair<string, long> s in scores) Console.WriteLine("[leaderboard] " + s.Key + ": " + s.Value);
		}

		public static void ShowAchievementsUI()
		{
			foreach (KeyValuePair<string, double> a in achievements) Console.WriteLine("[achievement] " + a.Key + ": " + a.Value + "%");
		}

		class LocalUser : ILocalUser
		{
			public bool authenticated { get { return signedIn; } }
			public string userName { get { return authenticated ? "Player" : ""; } }
			public void Authenticate(Action<bool> callback) { signedIn = true; Player.nextFrame.Add(() => callback(true)); }
		}
	}

	namespace SocialPlatforms
	{
		public interface ILocalUser
		{
			bool authenticated { get; }
			string userName { get; }
			void Authenticate(Action<bool> callback);
		}

		namespace GameCenter
		{
			public class GameCenterPlatform
			{
				public static bool showBanner;
				public static void ShowDefaultAchievementCompletionBanner(bool value) { showBanner = value; }
			}
		}
	}
}
