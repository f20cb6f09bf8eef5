/*
 * Makes PlayGamesPlatform the backend for Unity's Social API and fills GameCenter's delegates with
 * it. Sign-in happens on demand through _Login, or at Register when the cache shows an earlier
 * signed-in session; either way the result returns as OnGameCenterLogined. The UIs require a login
 * and otherwise show an alert whose reply calls GameCenter.Login. _FetchGameCenterRecords is not
 * filled here.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms.GameCenter;
using Lanroro;
using GooglePlayGames;

namespace Lanroro
{

public class GameCenterPlayGame
{
	public static string target;
	public static GameCenterConfig config;

	public static void Register()
	{
		GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
		// Activate makes PlayGamesPlatform the active Social backend, so every Social call below
		// goes to it.
		GooglePlayGames.PlayGamesPlatform.Activate();

		GameCenter._SetupGameCenter += SetupGameCenter;
		GameCenter._GetPlayerName += GetPlayerName;
		GameCenter._ShowLeaderboardUI += ShowLeaderboardUI;
		GameCenter._ShowAchievementsUI += ShowAchievementsUI;
		GameCenter._ReportScore += ReportScore;
		GameCenter._ReportAchievement += ReportAchievement;
		GameCenter._Login += () => {
			Social.localUser.Authenticate(delegate(bool success) {
				GameObject.Find(target).SendMessage("OnGameCenterLogined", success);
			});
		};

		// Reads GameCenter.cacheFile, which GameCenter.Setup creates before RegisterPlugin, so
		// this must run after the files are open.
		if (GameCenter.cacheFile.content.logined)
		{
			Social.localUser.Authenticate(delegate(bool success) {
				GameObject.Find(target).SendMessage("OnGameCenterLogined", success);
			});
		}
	}

	public static void SetupGameCenter(string targetName, GameCenterConfig c)
	{
		target = targetName;
		config = c;

		GameCenterPlatform.ShowDefaultAchievementCompletionBanner(true);
	}
	
	public static string GetPlayerName()
	{
		return Social.localUser.userName;
	}

	public static void ShowLeaderboardUI()
	{
		if (GameCenter.logined)
		{
			Social.ShowLeaderboardUI();
		}
		else
		{
			// The alert replies to GameCenter's Login method, and an answer of "0" starts sign-in
			// through _Login.
			NativeUtils.ShowAlert(string.Empty,
				"Sign in with Google to view achievements and challenges with your friends!",
				"OK",
				"Cancel",
				GameCenter.Instance.name,
				"Login");
		}
	}
	
	public static void ShowAchievementsUI()
	{
		if (GameCenter.logined)
		{
			Social.ShowAchievementsUI();
		}
		else
		{
			NativeUtils.ShowAlert(string.Empty,
				"Sign in with Google to view achievements and challenges with your friends!",
				"OK",
				"Cancel",
				GameCenter.Instance.name,
				"Login");
		}
	}
	
	public static void ReportScore(string identifier, int score, bool asc)
	{
		Social.ReportScore(score, identifier, delegate(bool success) {
			if (success) {
				var gameObject = GameObject.Find(target);
				gameObject.SendMessage("OnScoreReported", new Dictionary<string, object> {
					{"id", identifier},
					{"score", score},
					{"asc", asc},
				});
			} else {
				var gameObject = GameObject.Find(target);
				gameObject.SendMessage("OnScoreReportFailed", new Dictionary<string, object> {
					{"id", identifier},
					{"score", score},
					{"asc", asc},
				});
			}
		});
	}

	public static void ReportAchievement(string identifier, float progress)
	{
		// Any progress under 99.9999 is sent as 0, so 50 becomes 0 and 100 passes unchanged. The
		// answer carries the adjusted value, so a failed 50 is re-pooled as 0.
		if (progress < 99.9999f) progress = 0.0f; // Bug fixed by play game

		Social.ReportProgress(identifier, progress, delegate(bool success) {
			if (success) {
				var gameObject = GameObject.Find(target);
				gameObject.SendMessage("OnAchievementReported", new Dictionary<string, object> {
					{"id", identifier},
					{"progress", progress},
				});
			} else {
				var gameObject = GameObject.Find(target);
				gameObject.SendMessage("OnAchievementReportFailed", new Dictionary<string, object> {
					{"id", identifier},
					{"progress", progress},
				});
			}
		});
	}
}
}
