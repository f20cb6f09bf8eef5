/*
 * Keeps persistent pools of pending leaderboard scores and achievement progress, and sends them to
 * whichever platform plugin has filled the static delegates, one report at a time. Report* merges
 * a value into the main pool and calls FlushReports, which sends one item and raises reporting.
 * The plugin answers by SendMessage into the On* callbacks, which lower reporting and flush the
 * next item, so the pool drains as a chain. Failed items go to a delayed pool that the next
 * merging flush brings back. Pools and caches hold game identifiers, mapped to platform ids only
 * when a plugin is called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Lanroro;

namespace Lanroro
{

	public class GameCenter : Config<GameCenter, GameCenterConfig>
	{
		// Wrapper
		public static Action<string, GameCenterConfig> _SetupGameCenter;
		public static Action<string, int, int> _FetchGameCenterRecords;
		/// <summary>
		/// This is a Func, so if several plugins subscribe with +=, only the last one's return
		/// value is used.
		/// </summary>
		public static Func<string> _GetPlayerName;
		public static Action _ShowLeaderboardUI;
		public static Action _ShowAchievementsUI;
		public static Action<string, int, bool> _ReportScore;
		public static Action<string, float> _ReportAchievement;
		public static Action _Login;
		
		// GameCenter results
		public static event Action<GameCenterRecord> onGameCenterRecordFetched;
		public static event Action<bool> onGameCenterLogined;
		public static FastSecurityFile<GameCenterPool> poolFile;
		public static FastSecurityFile<GameCenterPool> delayPoolFile;
		public static FastSecurityFile<GameCenterCache> cacheFile;
		/// <summary>
		/// Count of reports handed to a plugin and not yet answered; FlushReports sends only while
		/// it is 0, so the flush path keeps at most one report in flight.
		/// </summary>
		public static int reporting = 0;
		/// <summary>
		/// Only OnGameCenterLogined sets this; while it is false, reports stay pooled on disk.
		/// </summary>
		public static bool logined = false;
		public static Dictionary<string, GameCenterRecord> records = new Dictionary<string, GameCenterRecord>();

		// Mappings from identifiers to ids.
		private Dictionary<string, string> leaderboardMaps = new Dictionary<string, string>();
		/// <summary>
		/// These maps reverse content.leaderboards and content.achievements, mapping a platform id
		/// to a game identifier. Setup fills them, and they translate plugin answers back.
		/// </summary>
		private Dictionary<string, string> achievementMaps = new Dictionary<string, string>();

		// Flags
		private static bool fetchingRecord = false;

		private void Reset()
		{
			configName = "gamecenter_1.0";
		}

		protected override bool ParseContent(object obj)
		{
			// Null input or a deserialize exception returns false and leaves content as it was;
			// the exception is logged, not rethrown.
			if (obj == null) return false;

			try {
				content = SerializeUtils.DeserializeObject<GameCenterConfig>(obj, GameCenterConfig.FromDict);
			}
			catch (Exception exception) {
				Debug.LogError(exception);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Maps a platform id back to its identifier: with leaderboards {"high": "lb01"}, "lb01"
		/// gives "high". An unknown id is returned unchanged.
		/// </summary>
		public string GetLeaderboardIdentifier(string id)
		{
			string identifier = null;
			if (leaderboardMaps.TryGetValue(id, out identifier))
			{
				return identifier;
			}
			return id;
		}

		/// <summary>
		/// Maps an identifier to its platform id through the config: "high" gives "lb01", and an
		/// unmapped name is passed through as is.
		/// </summary>
		public string GetLeaderboardId(string identifier)
		{
			string id = null;
			if (content.leaderboards.TryGetValue(identifier, out id))
			{
				return id;
			}
			return identifier;
		}

		/// <summary>
		/// These are the same two lookups for achievements, through achievementMaps and
		/// content.achievements.
		/// </summary>
		public string GetAchievementIdentifier(string id)
		{
			string identifier = null;
			if (achievementMaps.TryGetValue(id, out identifier))
			{
				return identifier;
			}
			return id;
		}

		public string GetAchievementId(string identifier)
		{
			string id = null;
			if (content.achievements.TryGetValue(identifier, out id))
			{
				return id;
			}
			return identifier;
		}

		/// <summary>
		/// Opens the three persistent files and replaces any null collections, so later code can
		/// enqueue without checks. It then builds the reverse maps and hands the config to the
		/// plugin. RegisterPlugin runs after the files exist and before _SetupGameCenter, so that
		/// delegate must be filled by then.
		/// </summary>
		protected override void Setup()
		{
			poolFile = new FastSecurityFile<GameCenterPool>("gcpool_1.2.bin");
			if (poolFile.content.scores == null) poolFile.content.scores = new Queue<ScoreRecord>();
			if (poolFile.content.achievements == null) poolFile.content.achievements = new Queue<AchievementRecord>();
			delayPoolFile = new FastSecurityFile<GameCenterPool>("gcdelaypool_1.2.bin");
			if (delayPoolFile.content.scores == null) delayPoolFile.content.scores = new Queue<ScoreRecord>();
			if (delayPoolFile.content.achievements == null) delayPoolFile.content.achievements = new Queue<AchievementRecord>();
			cacheFile = new FastSecurityFile<GameCenterCache>("gccache_1.2.bin");
			if (cacheFile.content.records == null) cacheFile.content.records = new Dictionary<string, GameCenterRecord>();

			foreach (var kvp in content.leaderboards)
			{
				// Dictionary.Add throws if two identifiers share one platform id, or if Setup runs
				// twice on the same instance.
				leaderboardMaps.Add(kvp.Value, kvp.Key);
			}
			foreach (var kvp in content.achievements)
			{
				achievementMaps.Add(kvp.Value, kvp.Key);
			}
			RegisterPlugin(content.plugin);

			_SetupGameCenter(name, content);
		}

		/// <summary>
		/// This receives the reply from the sign-in alert a plugin shows. Only "0" starts sign-in,
		/// and it does so only when a plugin has set _Login.
		/// </summary>
		public void Login(string t)
		{
			if (t == "0" && _Login != null) _Login();
		}

		/// <summary>
		/// Reads the name cached at the last successful login, so no live session is needed.
		/// </summary>
		public string GetPlayerName()
		{
			return cacheFile.content.playerName;
		}

		public void ShowLeaderboardUI()
		{
			_ShowLeaderboardUI();
		}

		public void ShowAchievementsUI()
		{
			_ShowAchievementsUI();
		}

		/// <summary>
		/// The two-argument overloads always merge the delayed pool before flushing.
		/// </summary>
		public void ReportAscScore(string leaderboardId, int score)
		{
			ReportAscScore(leaderboardId, score, true);
		}

		public void ReportDescScore(string leaderboardId, int score)
		{
			ReportDescScore(leaderboardId, score, true);
		}

		public void ReportAchievement(string achievementId, float progress)
		{
			ReportAchievement(achievementId, progress, true);
		}

		/// <summary>
		/// Keeps the highest pooled value per leaderboard: with 120 pooled, 100 changes nothing and
		/// 150 replaces it. A new leaderboard gets a record at the queue tail. Only queued records
		/// are found, so a report for an item already dequeued for sending adds a new record.
		/// </summary>
		public void ReportAscScore(string leaderboardId, int score, bool needMerge)
		{
			ScoreRecord record = GetPoolScore(leaderboardId);
			if (record != null)
			{
				if (record.score < score) {
					record.score = score;
					poolFile.Save();
				}
			}
			else
			{
				record = new ScoreRecord();
				record.id = leaderboardId;
				record.score = score;
				record.asc = true;
				poolFile.content.scores.Enqueue(record);
				poolFile.Save();
			}
			FlushReports(needMerge);
		}

		/// <summary>
		/// Mirrors ReportAscScore but keeps the lowest value: with 90 pooled, 80 replaces it and 95
		/// is dropped.
		/// </summary>
		public void ReportDescScore(string leaderboardId, int score, bool needMerge)
		{
			ScoreRecord record = GetPoolScore(leaderboardId);
			if (record != null)
			{
				if (record.score > score) {
					record.score = score;
					poolFile.Save();
				}
			}
			else
			{
				record = new ScoreRecord();
				record.id = leaderboardId;
				record.score = score;
				record.asc = false;
				poolFile.content.scores.Enqueue(record);
				poolFile.Save();
			}
			FlushReports(needMerge);
		}

		/// <summary>
		/// Keeps the highest progress per achievement, so 40 followed by 25 leaves 40.
		/// </summary>
		public void ReportAchievement(string achievementId, float progress, bool needMerge)
		{
			AchievementRecord record = GetPoolAchievement(achievementId);
			if (record != null)
			{
				if (record.progress < progress) {
					record.progress = progress;
					poolFile.Save();
				}
			}
			else
			{
				record = new AchievementRecord();
				record.id = achievementId;
				record.progress = progress;
				poolFile.content.achievements.Enqueue(record);
				poolFile.Save();
			}
			FlushReports(needMerge);
		}

		/// <summary>
		/// Sends at most one pooled item per call, scores before achievements, and dequeues it
		/// before sending. The plugin's answer callback calls back here to continue the chain.
		/// </summary>
		public void FlushReports(bool needMerge)
		{
			if (!logined) return;
			
			// A report is already in flight, and its callback will resume the chain.
			if (reporting > 0) return;

			// Merging re-reports delayed items, and each of those calls flushes, so the first may
			// already start a send. The second check prevents starting another.
			if (needMerge) MergePool();
			if (reporting > 0) return;
			
			if (poolFile.content.scores.Count > 0)
			{
				var score = poolFile.content.scores.Dequeue();
				if (score != null)
				{
					reporting++;
					// The pools hold identifiers, so the identifier is translated to the platform
					// id only at send time.
					_ReportScore(GetLeaderboardId(score.id), score.score, score.asc);
					return;
				}
			}
			if (poolFile.content.achievements.Count > 0)
			{
				var achievement = poolFile.content.achievements.Dequeue();
				if (achievement != null)
				{
					reporting++;
					_ReportAchievement(GetAchievementId(achievement.id), achievement.progress);
					return;
				}
			}
		}

		/// <summary>
		/// Builds the cache key from identifier and scopes: ("high", 0, 1) gives "high_0_1".
		/// </summary>
		static string GetLeaderboardKey(string leaderboardId, int playerScope, int timeScope)
		{
			return string.Format("{0}_{1}_{2}", leaderboardId, playerScope, timeScope);
		}

		/// <summary>
		/// Only one fetch runs at a time; while one is pending, this returns false without calling
		/// the plugin. Either fetch callback clears the flag.
		/// </summary>
		public bool FetchGameCenterRecords(string leaderboardId, int playerScope, int timeScope)
		{
			if (fetchingRecord) return false;
			fetchingRecord = true;
			_FetchGameCenterRecords(GetLeaderboardId(leaderboardId), playerScope, timeScope);
			return true;
		}

		/// <summary>
		/// Looks up by game identifier, matching the key OnGameCenterRecordFetched builds after
		/// mapping the platform id back. Returns null when nothing is cached.
		/// </summary>
		public GameCenterRecord GetGameCenterRecord(string leaderboardId, int playerScope, int timeScope)
		{
			GameCenterRecord record = null;
			if (cacheFile.content.records.TryGetValue(GetLeaderboardKey(leaderboardId, playerScope, timeScope), out record))
				return record;
			return null;
		}

		/// <summary>
		/// Scans the queue linearly and returns the live record, so callers update it in place.
		/// </summary>
		public AchievementRecord GetPoolAchievement(string identifier)
		{
			foreach (var achievement in poolFile.content.achievements)
			{
				if (achievement.id == identifier)
				{
					return achievement;
				}
			}
			return null;
		}

		public ScoreRecord GetPoolScore(string identifier)
		{
			foreach (var score in poolFile.content.scores)
			{
				if (score.id == identifier)
				{
					return score;
				}
			}
			return null;
		}

		//
		// Callbacks
		//
		
		// GameCenter

		void OnGameCenterLogined(bool success)
		{
			// Plugins call this by SendMessage. A failure clears logined, which halts flushing,
			// but leaves the cached flag and name as they were.
			logined = success;
			if (success)
			{
				// The persisted flag lets a plugin sign in automatically on the next start.
				cacheFile.content.logined = true;
				cacheFile.content.playerName = _GetPlayerName();
				cacheFile.Save();
			}
			if (onGameCenterLogined != null) onGameCenterLogined(success);
			if (success) FlushReports(true); // flush only after logined
		}

		void OnGameCenterRecordFetched(string recordString)
		{
			// The flag is cleared before parsing, so a bad payload still unblocks fetching and
			// listeners can fetch again from the event.
			fetchingRecord = false;
			var record = SerializeUtils.DeserializeObjectFromJson<GameCenterRecord>(recordString, GameCenterRecord.FromDict);
			if (record != null)
			{
				// Stores the record under the game identifier so GetGameCenterRecord finds it; a
				// later fetch with the same leaderboard and scopes overwrites it.
				record.leaderboard = GetLeaderboardIdentifier(record.leaderboard);
				string key = GetLeaderboardKey(record.leaderboard, record.playerscope, record.timescope);
				cacheFile.content.records[key] = record;
				cacheFile.Save();
			}

			// The event fires even when parsing gave null, so listeners must handle a null record.
			if (onGameCenterRecordFetched != null) onGameCenterRecordFetched(record);
		}

		void OnGameCenterRecordFetchedError(string error)
		{
			Debug.Log("Fetch GameCenter Record Error: " + error);

			fetchingRecord = false;
			if (onGameCenterRecordFetched != null) onGameCenterRecordFetched(null);
		}

		void OnScoreReported(Dictionary<string, object> dict)
		{
			// Plugins may send this synchronously from inside _ReportScore. In that case the flush
			// below recurses and can drain the whole pool in one call chain.
			reporting--;
			Debug.Log("Report Score Success");

			FlushReports(false);
		}

		void OnScoreReportFailed(Dictionary<string, object> dict)
		{
			Debug.Log("Report Score Fail");

			// This flush runs with merge off and before the failed item is stored, so that item is
			// not retried in this chain; it waits for the next FlushReports(true).
			reporting--;
			FlushReports(false);

			// The unboxing casts need the exact boxed types plugins put in: bool, int, and float
			// for progress. The id is mapped back to its identifier.
			var asc = (bool) dict["asc"];
			var id = GetLeaderboardIdentifier((string) dict["id"]);
			var score = (int) dict["score"];
			var record = new ScoreRecord {
				id = id,
				asc = asc,
				score = score
			};
			delayPoolFile.content.scores.Enqueue(record);
			delayPoolFile.Save();
		}

		void OnAchievementReported(Dictionary<string, object> dict)
		{
			reporting--;
			Debug.Log("Report Achievement Success");
			
			FlushReports(false);
		}
		
		void OnAchievementReportFailed(Dictionary<string, object> dict)
		{
			Debug.Log("Report Achievement Fail");

			reporting--;
			FlushReports(false);

			var id = GetAchievementIdentifier((string) dict["id"]);
			var progress = (float) dict["progress"];
			var record = new AchievementRecord {
				id = id,
				progress = progress
			};
			delayPoolFile.content.achievements.Enqueue(record);
			delayPoolFile.Save();
		}

		/// <summary>
		/// Moves every delayed item back into the main pool. The delay pool is copied, cleared and
		/// saved first, then each item goes through the normal merge: a delayed 150 and a pooled
		/// 120 on an ascending board end as one record of 150. Items that fail again return here
		/// through the failure callbacks.
		/// </summary>
		void MergePool()
		{
			ScoreRecord[] scores = delayPoolFile.content.scores.ToArray();
			delayPoolFile.content.scores.Clear();
			AchievementRecord[] achievements = delayPoolFile.content.achievements.ToArray();
			delayPoolFile.content.achievements.Clear();
			delayPoolFile.Save();

			foreach (var score in scores)
			{
				if (score.asc)
				{
					ReportAscScore(score.id, score.score, false);
				}
				else
				{
					ReportDescScore(score.id, score.score, false);
				}
			}
			foreach (var achievement in achievements)
			{
				ReportAchievement(achievement.id, achievement.progress, false);
			}
		}
	}
}
