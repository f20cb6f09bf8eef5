/*
 * Fills GameCenter's delegates without any report service. The UIs go to Unity's Social API,
 * fetches are answered at once with an empty payload, and every score or achievement report is
 * answered as failed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms.GameCenter;
using Lanroro;

namespace Lanroro
{

public class GameCenterDefault
{
	public static string target;
	public static GameCenterConfig config;

	public static void Register()
	{
		GameCenter._SetupGameCenter += SetupGameCenter;
		GameCenter._FetchGameCenterRecords += FetchGameCenterRecords;
		GameCenter._GetPlayerName += GetPlayerName;
		GameCenter._ShowLeaderboardUI += ShowLeaderboardUI;
		GameCenter._ShowAchievementsUI += ShowAchievementsUI;
		GameCenter._ReportScore += ReportScore;
		GameCenter._ReportAchievement += ReportAchievement;
	}

	public static void SetupGameCenter(string targetName, GameCenterConfig c)
	{
		target = targetName;
		config = c;
	}
	
	public static void FetchGameCenterRecords(string leaderboardId, int playerScope, int timeScope)
	{
		var gameObject = GameObject.Find(target);
		gameObject.SendMessage("OnGameCenterRecordFetched", string.Empty);
	}
	
	public static string GetPlayerName()
	{
		return "Lanroro";
	}

	public static void ShowLeaderboardUI()
	{
		Social.ShowLeaderboardUI();
	}
	
	public static void ShowAchievementsUI()
	{
		Social.ShowAchievementsUI();
	}
	
	public static void ReportScore(string identifier, int score, bool asc)
	{
		var gameObject = GameObject.Find(target);
		// Because the failure arrives synchronously, the item moves to the delayed pool. Each
		// later FlushReports(true) merges it back, and it fails again, so it stays stored.
		gameObject.SendMessage("OnScoreReportFailed", new Dictionary<string, object> {
			{"id", identifier},
			{"score", score},
			{"asc", asc},
		});
	}

	public static void ReportAchievement(string identifier, float progress)
	{
		var gameObject = GameObject.Find(target);
		gameObject.SendMessage("OnAchievementReportFailed", new Dictionary<string, object> {
			{"id", identifier},
			{"progress", progress},
		});
	}
}
}
