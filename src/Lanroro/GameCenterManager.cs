/*
 * Data types for leaderboard and achievement handling: a cache of records by key with player name
 * and login state, per-leaderboard rank records, queues of pending score and achievement reports,
 * and a config holding string-to-string maps for leaderboards and achievements plus a plugin name.
 * The [Serializable] types can go through BinaryFormatter, while GameCenterRecord and
 * GameCenterConfig also convert to and from string-keyed dictionaries for SerializeUtils.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;

namespace Lanroro
{
    [Serializable]
    public class GameCenterCache
    {
        public Dictionary<string, GameCenterRecord> records;        
        public string playerName;
        public bool logined;
    }

	[Serializable]
	public class GameCenterRecord
	{
        public int rank;
        public int totalplayers;
        public int score;        
        public string leaderboard;        
        public int timescope;
        public int playerscope;

        /// <summary>
        /// Share of players at or below this rank: rank 1 of 100 gives 1, rank 100 of 100 gives
        /// 0.01. The division is in float, so totalplayers 0 throws nothing but yields NaN for rank
        /// 1.
        /// </summary>
        public float GetRankPercent()
        {            
            return 1 - ((rank - 1f) / totalplayers);
        }

        public static object ToDict(object obj)
        {
            GameCenterRecord rec = obj as GameCenterRecord;
            if (rec == null)
                return null;

            Dictionary<string, object> dict = new Dictionary<string, object>();           
            dict["rank"] = rec.rank;
            dict["totalplayers"] = rec.totalplayers;
            dict["score"] = rec.score;
            dict["leaderboard"] = rec.leaderboard;
            dict["timescope"] = rec.timescope;
            dict["playerscope"] = rec.playerscope;
            return dict;
        }

        /// <summary>
        /// Convert.ToInt32 accepts the integer or floating-point numbers a JSON parser may produce;
        /// floating values are rounded, and a missing key throws KeyNotFoundException.
        /// </summary>
        public static object FromDict(object obj)
        {
            Dictionary<string, object> dict = obj as Dictionary<string, object>;
            if (dict == null)
                return null;

            GameCenterRecord rec = new GameCenterRecord();            
            rec.rank = Convert.ToInt32(dict["rank"]);
            rec.totalplayers = Convert.ToInt32(dict["totalplayers"]);
            rec.score = Convert.ToInt32(dict["score"]);
            rec.leaderboard = (string)dict["leaderboard"];
            rec.timescope = Convert.ToInt32(dict["timescope"]);
            rec.playerscope = Convert.ToInt32(dict["playerscope"]);
            return rec;
        }
	}

    [Serializable]
    public class ScoreRecord
    {
        public string id;
        public int score;
        public bool asc;
    }

    [Serializable]
    public class AchievementRecord
    {
        public string id;
        public float progress;
    }

    [Serializable]
    public class GameCenterPool
    {
        public Queue<ScoreRecord> scores;
        public Queue<AchievementRecord> achievements;        
    }

    public class GameCenterConfig
    {
        public Dictionary<string, string> leaderboards;
        public Dictionary<string, string> achievements;
        public string plugin;

        public static object ToDict(object obj)
        {
            GameCenterConfig cfg = obj as GameCenterConfig;
            if (cfg == null)
                return null;

            Dictionary<string, object> dict = new Dictionary<string, object>();          
            dict["plugin"] = cfg.plugin;
            // The two maps are stored as they are, with no per-entry conversion; FromDict runs
            // each value through JsonToObject<string>.
            dict["leaderboards"] = cfg.leaderboards;
            dict["achievements"] = cfg.achievements;
            return dict;
        }

        public static object FromDict(object obj)
        {
            Dictionary<string, object> dict = obj as Dictionary<string, object>;
            if (dict == null)
                return null;

            GameCenterConfig cfg = new GameCenterConfig();            
            cfg.plugin = (string)dict["plugin"];
            // A value that is not an IDictionary reaches DeserializeDictionary as null.
            cfg.leaderboards = SerializeUtils.DeserializeDictionary<string>(dict["leaderboards"] as IDictionary, SerializeUtils.JsonToObject<string>);
            cfg.achievements = SerializeUtils.DeserializeDictionary<string>(dict["achievements"] as IDictionary, SerializeUtils.JsonToObject<string>);
            return cfg;
        }
    }
}
