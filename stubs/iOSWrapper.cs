// Stand-in for the game's iOS native wrapper: this device has no Game Center records, so a fetch answers
// the callback object at once with an empty record string.
using UnityEngine;

public class iOSWrapper
{
	public static void GameCenter_FetchRecords(string leaderboardId, int playerScope, int timeScope, string objectName, string method)
	{
		GameObject target = GameObject.Find(objectName);
		if (target != null) target.SendMessage(method, string.Empty);
	}
}
