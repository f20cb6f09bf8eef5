// Stand-in for the Tapjoy plug-in: connecting succeeds, the offer wall opens and closes at once with nothing earned,
// no full-screen ad is available; tap points start at 0 and are only spent. Events fire synchronously.
using System;
using UnityEngine;

public enum TapjoyViewType { OFFERWALL, FULLSCREEN_AD, DAILY_REWARD_AD, VIDEO_AD }

public class TapjoyPlugin : MonoBehaviour
{
	public static event Action connectCallSucceeded;
	public static event Action<TapjoyViewType> viewClosed;
	public static event Action<int> getTapPointsSucceeded;
	public static event Action<int> spendTapPointsSucceeded;
	public static event Action<int> tapPointsEarned;
	public static event Action spendTapPointsFailed;
	public static event Action getFullScreenAdSucceeded;
	public static event Action getFullScreenAdFailed;
	public static event Action getDailyRewardAdSucceeded;
	public static int points;
	static bool logging;

	static void Log(string message) { if (logging) Debug.Log("[tapjoy] " + message); }

	public static void EnableLogging(bool enable) { logging = enable; }

	public static void RequestTapjoyConnect(string appId, string secretKey)
	{
		Log("connected (" + appId + ")");
		if (connectCallSucceeded != null) connectCallSucceeded();
	}

	public static void ShowOffers()
	{
		Debug.Log("[tapjoy] offer wall opens");
		Debug.Log("[tapjoy] offer wall closes");
		if (viewClosed != null) viewClosed(TapjoyViewType.OFFERWALL);
	}

	public static void GetTapPoints() { if (getTapPointsSucceeded != null) getTapPointsSucceeded(points); }
	public static int QueryTapPoints() { return points; }

	public static void SpendTapPoints(int amount)
	{
		if (amount <= points)
		{
			points -= amount;
			Log("spent " + amount + ", " + points + " left");
			if (spendTapPointsSucceeded != null) spendTapPointsSucceeded(points);
		}
		else
		{
			Log("cannot spend " + amount + ", only " + points);
			if (spendTapPointsFailed != null) spendTapPointsFailed();
		}
	}

	public static void GetFullScreenAd()
	{
		Log("no full-screen ad available");
		if (getFullScreenAdFailed != null) getFullScreenAdFailed();
	}

	public static void ShowFullScreenAd() { Debug.Log("[tapjoy] full-screen ad shown"); }
}
