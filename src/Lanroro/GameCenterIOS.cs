/*
 * Connects GameCenter to Unity's Social API. Setup authenticates the local user and relays the
 * result as the login callback. Reports go through Social, with their outcome sent back by
 * SendMessage. Record fetches go to a native wrapper that answers GameCenter by object name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
using Lanroro;

namespace Lanroro
{

public class GameCenterIOS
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

		// Shows the system banner when an achievement completes.
		GameCenterPlatform.ShowDefaultAchievementCompletionBanner(true);
		
		// Authentication starts at setup, so GameCenter learns the login state without a Login
		// call.
		Social.localUser.Authenticate(delegate(bool success) {
			GameObject.Find(target).SendMessage("OnGameCenterLogined", success);
		});
	}

	public static void FetchGameCenterRecords(string leaderboardId, int playerScope, int timeScope)
	{
		// The native side replies to GameCenter.Instance.name, the same object as target, since
		// Setup passes its own name. The arguments are already platform ids.
		iOSWrapper.GameCenter_FetchRecords(leaderboardId, playerScope, timeScope,
			GameCenter.Instance.name, "OnGameCenterRecordFetched");
	}
	
	public static string GetPlayerName()
	{
		return Social.localUser.userName;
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
		// asc is only echoed back in the answer; Social.ReportScore takes the score as a long.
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
		// The float progress widens to the double that Social.ReportProgress takes.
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
