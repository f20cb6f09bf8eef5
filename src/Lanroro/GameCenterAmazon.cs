/*
 * Connects GameCenter's delegates to the AGSClient leaderboard and achievement clients, turning
 * their events into SendMessage calls on the GameCenter object named at setup. Register only
 * subscribes the delegates. SetupGameCenter starts the client and relays its ready state as the
 * login result. Reports need the service ready and otherwise fail at once, which sends the item to
 * GameCenter's delayed pool. Fetches are answered at once with an empty payload, and the player
 * name is a fixed string.
 */
using System.Collections.Generic;
using UnityEngine;
using Lanroro;

namespace Lanroro
{

public class GameCenterAmazon
{
	/// <summary>
	/// Name of the GameCenter object every answer goes to; SetupGameCenter sets it, so no answer
	/// can be delivered before setup.
	/// </summary>
	public static string target;

	/// <summary>
	/// Uses +=, so calling Register twice makes every delegate call run twice.
	/// </summary>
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
		// Each call creates another GameCircleManager object and adds another pair of ready
		// handlers.
		var go = new GameObject("GameCircleManager");
		GameCircleManager manager = go.AddComponent<GameCircleManager>();
		target = targetName;

		// Subscribe to the AGSClinet's ServiceReady events
		AGSClient.ServiceReadyEvent += () => {
			Debug.Log("Service is ready");
			// Ready maps to a login result of true and not-ready to false, which starts or stops
			// GameCenter's flushing.
			GameObject.Find(target).SendMessage("OnGameCenterLogined", true);
		};
		AGSClient.ServiceNotReadyEvent += (error) => {
			Debug.Log("Service is not ready");
			GameObject.Find(target).SendMessage("OnGameCenterLogined", false);
		};
		
		bool enableLeaderboards = true;
		bool enableAchievements = true;
		bool enableWhispersync = false;
		AGSClient.Init(enableLeaderboards, enableAchievements, enableWhispersync);
	}
	
	public static void FetchGameCenterRecords(string leaderboardId, int playerScope, int timeScope)
	{
		var gameObject = GameObject.Find(target);
		// The arguments are ignored; answering at once with an empty string clears GameCenter's
		// fetching flag.
		gameObject.SendMessage("OnGameCenterRecordFetched", string.Empty);
	}
	
	public static string GetPlayerName()
	{
		// Returns a fixed name, not the signed-in player's.
		return "Lanroro";
	}
	
	public static void ShowLeaderboardUI()
	{
		// Without the service, a native message is shown in place of the overlay.
		if (!AGSClient.IsServiceReady())
		{
			NativeUtils.ShowMessage("Error", "GameCircle's not ready.", "Cancel");
			return;
		}

		AGSLeaderboardsClient.ShowLeaderboardsOverlay();
	}
	
	public static void ShowAchievementsUI()
	{
		if (!AGSClient.IsServiceReady())
		{
			NativeUtils.ShowMessage("Error", "GameCircle's not ready.", "Cancel");
			return;
		}

		AGSAchievementsClient.ShowAchievementsOverlay();
	}

	/// <summary>
	/// asc is not sent to the service; it is carried in the answer dictionary so a failure can be
	/// re-pooled in the right direction.
	/// </summary>
	public static void ReportScore(string identifier, int score, bool asc)
	{
		if (AGSClient.IsServiceReady())
		{
			// Subscribe to the client's events
			System.Action<string> handler = null;
			// Both handlers are declared before assignment so each lambda can unsubscribe the
			// other, and whichever fires first removes both, making the pair one-shot. The id
			// argument is ignored, relying on GameCenter keeping one report in flight so the next
			// event belongs to this submission.
			System.Action<string, string> errorHandler = null;
			errorHandler = (string id, string error) => {
				AGSLeaderboardsClient.SubmitScoreSucceededEvent -= handler;
				AGSLeaderboardsClient.SubmitScoreFailedEvent -= errorHandler;
				GameObject.Find(target).SendMessage("OnScoreReportFailed", new Dictionary<string, object> {
					{"id", identifier},
					{"score", score},
					{"asc", asc},
				});
			};
			handler = (string id) => {
				AGSLeaderboardsClient.SubmitScoreSucceededEvent -= handler;
				AGSLeaderboardsClient.SubmitScoreFailedEvent -= errorHandler;
				GameObject.Find(target).SendMessage("OnScoreReported", new Dictionary<string, object> {
					{"id", identifier},
					{"score", score},
					{"asc", asc},
				});
			};
			AGSLeaderboardsClient.SubmitScoreSucceededEvent += handler;
			AGSLeaderboardsClient.SubmitScoreFailedEvent += errorHandler;
			AGSLeaderboardsClient.SubmitScore(identifier, score);
		}
		else
		{
			// When the service is not ready, SendMessage delivers the failure synchronously,
			// inside GameCenter's FlushReports call.
			GameObject.Find(target).SendMessage("OnScoreReportFailed", new Dictionary<string, object> {
				{"id", identifier},
				{"score", score},
				{"asc", asc},
			});
		}
	}
	
	public static void ReportAchievement(string identifier, float progress)
	{
		if (AGSClient.IsServiceReady())
		{
			// Subscribe to the client's events
			System.Action<string> handler = null;
			// This is the same one-shot handler pair as in ReportScore, for achievement progress.
			System.Action<string, string> errorHandler = null;
			errorHandler = (string id, string error) => {
				AGSAchievementsClient.UpdateAchievementSucceededEvent -= handler;
				AGSAchievementsClient.UpdateAchievementFailedEvent -= errorHandler;
				GameObject.Find(target).SendMessage("OnAchievementReportFailed", new Dictionary<string, object> {
					{"id", identifier},
					{"progress", progress},
				});
			};
			handler = (string id) => {
				AGSAchievementsClient.UpdateAchievementSucceededEvent -= handler;
				AGSAchievementsClient.UpdateAchievementFailedEvent -= errorHandler;
				GameObject.Find(target).SendMessage("OnAchievementReported", new Dictionary<string, object> {
					{"id", identifier},
					{"progress", progress},
				});
			};
			AGSAchievementsClient.UpdateAchievementSucceededEvent += handler;
			AGSAchievementsClient.UpdateAchievementFailedEvent += errorHandler;
			AGSAchievementsClient.UpdateAchievementProgress(identifier, progress);
		}
		else
		{
			GameObject.Find(target).SendMessage("OnAchievementReportFailed", new Dictionary<string, object> {
				{"id", identifier},
				{"progress", progress},
			});
		}
	}
}
}
