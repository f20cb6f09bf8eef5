// Stand-in for the Flurry analytics agent: sessions and events are logged to the console ("[flurry] ...")
// and the event names are kept in order.
using System.Collections.Generic;
using UnityEngine;

public class FlurryAgent
{
	static FlurryAgent instance;
	public readonly List<string> events = new List<string>();

	public static FlurryAgent Instance { get { if (instance == null) instance = new FlurryAgent(); return instance; } }

	public void onStartSession(string apiKey) { Debug.Log("[flurry] session started (" + apiKey + ")"); }
	public void onEndSession() { Debug.Log("[flurry] session ended"); }
	public void logEvent(string name) { logEvent(name, null); }

	public void logEvent(string name, Dictionary<string, string> parameters)
	{
		events.Add(name);
		List<string> pairs = new List<string>();
		if (parameters != null) foreach (KeyValuePair<string, string> p in parameters) pairs.Add(p.Key + "=" + p.Value);
		Debug.Log("[flurry] event " + name + (pairs.Count > 0 ? " {" + string.Join(", ", pairs) + "}" : ""));
	}
}
