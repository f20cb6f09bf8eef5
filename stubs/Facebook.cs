// Stand-in for the Facebook SDK: a local user logs in at once; the scores API keeps the scores posted for each user
// and answers the app's score list from them, highest first. Other users post under their own id (from their own
// phones), the local user under "me" once logged in. Callbacks are made at once. The session and the posted scores
// are kept in a file in the saved-data folder: Init restores them, as the SDK and the service do after a restart.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;

namespace Facebook
{
	public enum HttpMethod { GET, POST, DELETE }
}

public delegate void FacebookDelegate(FBResult result);

public class FBResult
{
	public string Text;
	public string Error;
}

public static class FB
{
	const string LocalId = "1000001";
	static readonly Dictionary<string, long> scores = new Dictionary<string, long>();
	static bool loggedIn;
	static string userId = "", accessToken = "";

	public static bool IsLoggedIn { get { return loggedIn; } }
	public static string UserId { get { return userId; } }
	public static string AccessToken { get { return accessToken; } }

	static string SavePath { get { return Path.Combine(UnityEngine.Application.persistentDataPath, "fb_session.json"); } }

	public static void Init(Action onInit)
	{
		if (File.Exists(SavePath))
		{
			Dictionary<string, object> saved = (Dictionary<string, object>)MiniJSON.Json.Deserialize(File.ReadAllText(SavePath));
			userId = (string)saved["userId"];
			accessToken = (string)saved["accessToken"];
			loggedIn = userId != "";
			foreach (KeyValuePair<string, object> s in (Dictionary<string, object>)saved["scores"]) scores[s.Key] = (long)s.Value;
		}
		if (onInit != null) onInit();
	}

	static void Save()
	{
		Dictionary<string, object> saved = new Dictionary<string, object>();
		saved["userId"] = userId;
		saved["accessToken"] = accessToken;
		saved["scores"] = scores;
		File.WriteAllText(SavePath, MiniJSON.Json.Serialize(saved));
	}

	public static void Login(string scope, FacebookDelegate callback)
	{
		loggedIn = true;
		userId = LocalId;
		accessToken = Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant();
		Save();
		Answer(callback, "{}", null);
	}

	public static void Logout() { loggedIn = false; userId = accessToken = ""; Save(); }

	public static void API(string query, Facebook.HttpMethod method, FacebookDelegate callback, Dictionary<string, string> formData = null)
	{
		string path = (query ?? "").Split('?')[0].Trim('/');
		string[] parts = path.Split('/');
		if (!loggedIn && (parts[0] == "me" || parts[0] == "app")) { Answer(callback, null, "not logged in"); return; }
		if (parts.Length == 2 && parts[1] == "scores" && parts[0] == "app" && method == Facebook.HttpMethod.GET)
		{
			List<KeyValuePair<string, long>> list = new List<KeyValuePair<string, long>>(scores);
			list.Sort((a, b) => b.Value.CompareTo(a.Value));
			List<object> data = new List<object>();
			foreach (KeyValuePair<string, long> s in list)
			{
				Dictionary<string, object> user = new Dictionary<string, object>();
				user["id"] = s.Key;
				user["name"] = s.Key == LocalId ? "Me" : s.Key;
				Dictionary<string, object> entry = new Dictionary<string, object>();
				entry["score"] = s.Value;
				entry["user"] = user;
				data.Add(entry);
			}
			Dictionary<string, object> result = new Dictionary<string, object>();
			result["data"] = data;
			Answer(callback, MiniJSON.Json.Serialize(result), null);
		}
		else if (parts.Length == 2 && parts[1] == "scores" && parts[0] != "app" && parts[0] != "" && method == Facebook.HttpMethod.POST)
		{
			long score;
			string text;
			if (formData == null || !formData.TryGetValue("score", out text) || !long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out score))
			{
				Answer(callback, null, "(#100) score is missing or not a number");
				return;
			}
			scores[parts[0] == "me" ? userId : parts[0]] = score;
			Save();
			Answer(callback, "true", null);
		}
		else Answer(callback, null, "unsupported request: " + method + " " + query);
	}

	static void Answer(FacebookDelegate callback, string text, string error)
	{
		FBResult result = new FBResult();
		result.Text = text;
		result.Error = error;
		if (callback != null) callback(result);
	}
}
