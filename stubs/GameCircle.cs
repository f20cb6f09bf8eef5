// Stand-in for Amazon GameCircle: Init makes the service ready; scores and achievement progress submitted while it is
// ready are kept and succeed (else fail with "service not ready"); the overlays print what was kept.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AGSClient
{
	public static event Action ServiceReadyEvent;
	public static event Action<string> ServiceNotReadyEvent;
	static bool ready;

	/// <summary>
	/// The three feature flags are ignored and the service is ready at once, whereas GameCircle
	/// initializes only the requested features.
	/// </summary>
	public static void Init(bool leaderboards, bool achievements, bool whispersync)
	{
		ready = true;
		if (ServiceReadyEvent != null) ServiceReadyEvent();
	}

	public static bool IsServiceReady() { return ready; }
}

public class AGSLeaderboardsClient
{
	public static event Action<string> SubmitScoreSucceededEvent;
	public static event Action<string, string> SubmitScoreFailedEvent;
	static readonly Dictionary<string, long> scores = new Dictionary<string, long>();

	public static void SubmitScore(string leaderboardId, long score)
	{
		if (!AGSClient.IsServiceReady()) { if (SubmitScoreFailedEvent != null) SubmitScoreFailedEvent(leaderboardId, "service not ready"); return; }
		scores[leaderboardId] = score;
		if (SubmitScoreSucceededEvent != null) SubmitScoreSucceededEvent(leaderboardId);
	}

	/// <summary>
	/// Only logs the kept scores, whereas GameCircle opens its leaderboards overlay.
	/// </summary>
	public static void ShowLeaderboardsOverlay()
	{
		Debug.Log("[gamecircle] leaderboards");
		foreach (KeyValuePair<string, long> s in scores) Debug.Log("[gamecircle] " + s.Key + ": " + s.Value);
	}
}

public class AGSAchievementsClient
{
	public static event Action<string> UpdateAchievementSucceededEvent;
	public static event Action<string, string> UpdateAchievementFailedEvent;
	static readonly Dictionary<string, float> progress = new Dictionary<string, float>();

	public static void UpdateAchievementProgress(string achievementId, float progress)
	{
		if (!AGSClient.IsServiceReady()) { if (UpdateAchievementFailedEvent != null) UpdateAchievementFailedEvent(achievementId, "service not ready"); return; }
		AGSAchievementsClient.progress[achievementId] = progress;
		if (UpdateAchievementSucceededEvent != null) UpdateAchievementSucceededEvent(achievementId);
	}

	public static void ShowAchievementsOverlay()
	{
		Debug.Log("[gamecircle] achievements");
		foreach (KeyValuePair<string, float> a in progress) Debug.Log("[gamecircle] " + a.Key + ": " + a.Value + "%");
	}
}

public class GameCircleManager : MonoBehaviour { }
