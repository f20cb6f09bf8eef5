/*
 * Keeps the signed-in Facebook user's id and friends' scores in a binary file and talks to the
 * Facebook score API. FastSecurityFile loads the file through EasySerializer on construction and
 * writes it back on Save. FacebookUser, FacebookScore and FacebookScoreResult turn the JSON score
 * reply into objects through their FromDict methods; FacebookManager copies those into
 * FacebookScoreRecord entries, stores them in the file and raises login and logout events.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Lanroro
{
    [System.Serializable]
    public class FacebookScoreRecord
    {
        public string id;
        public string name;
        public int score;
    }

    [System.Serializable]
    public class FacebookScoreRecordFile
    {
        public string myId;
        public FacebookScoreRecord[] friendScores;        
    }

    public class FacebookUser
    {
        public string id;
        public string name;

        public static object ToDict(object obj)
        {
            FacebookUser user = obj as FacebookUser;
            if(user == null)
                return null;

            var dict = new Dictionary<string, object>();
            dict["id"] = user.id;
            dict["name"] = user.name;
            return dict;
        }

        /// <summary>
        /// Returns null unless obj is a Dictionary&lt;string, object&gt;; a missing id or name key
        /// throws KeyNotFoundException, and a non-string value throws on the cast.
        /// </summary>
        public static object FromDict(object obj)
        {
            var dict = obj as Dictionary<string, object>;
            if(dict == null)
                return null;

            var user = new FacebookUser();
            user.id = (string)dict["id"];
            user.name = (string)dict["name"];
            return user;
        }
    }

    public class FacebookScore
    {
        public int score;
        public FacebookUser user;

        public static object ToDict(object obj)
        {
            var s = obj as FacebookScore;
            if (s == null) 
                return null;

            var dict = new Dictionary<string, object>();
            dict["score"] = s.score;
            dict["user"] = SerializeUtils.SerializeObject(s.user, FacebookUser.ToDict);
            return dict;
        }

        public static object FromDict(object obj)
        {
            var dict = obj as Dictionary<string, object>;
            if(dict == null)
                return null;

            var s = new FacebookScore();
            s.score = (int)SerializeUtils.JsonToInt(dict["score"]);
            s.user = SerializeUtils.DeserializeObject<FacebookUser>(dict["user"], FacebookUser.FromDict);
            return s;
        }
    }

    public class FacebookScoreResult
    {
        public List<FacebookScore> data;

        public static object ToDict(object obj)
        {
            var r = obj as FacebookScoreResult;
            if(r == null)
                return null;

            var dict = new Dictionary<string, object>();
            dict["data"] = SerializeUtils.SerializeArray(r.data, FacebookScore.ToDict);
            return dict;
        }    

        public static object FromDict(object obj)
        {
            var dict = obj as Dictionary<string, object>;
            if(dict == null)
                return null;

            var o = new FacebookScoreResult();
            // A data value that is not an IList reaches DeserializeArray as null.
            o.data = SerializeUtils.DeserializeArray<FacebookScore>(dict["data"] as IList, FacebookScore.FromDict);
            return o;
        }
    }

    public class FastSecurityFile<T> where T : class, new()
    {
        public string fileName;
        public T content;        

        public FastSecurityFile(string name)
        {
            fileName = name;
            // Reload runs during construction, so content is loaded or defaulted before the
            // constructor returns.
            Reload();
        }

        public virtual void Save()
        {
            Common.SavePersistFile(fileName, EasySerializer.SerializeObject(content));
        }

        /// <summary>
        /// Content ends non-null in every case: a missing file, a deserialization exception or a
        /// stored object that is not a T all leave the default new T().
        /// </summary>
        public virtual void Reload()
        {
            content = null;
            byte[] data = Common.GetPersistFileBytes(fileName);
            try
            {
                if (data != null)            
                    content = EasySerializer.DeserializeObject(data) as T;                
            }
            catch(System.Exception e)
            {
                Debug.Log(e.Message);
            }

            if (content == null)            
                content = new T();            
        }
    }
    public class FacebookManager : SingletonAuto<FacebookManager>
    {
        public static event System.Action<bool> onFacebookLogined;
        public static event System.Action onFacebookLogout;

        private FastSecurityFile<FacebookScoreRecordFile> file;

        /// <summary>
        /// Null until the first successful score query, and again after Logout.
        /// </summary>
        public FacebookScoreRecord[] friendScores
        {
            get { return file.content.friendScores; }
        }

        private void Awake()
        {
            // The cache is read here, independent of any Facebook session, so friendScores
            // reflects the last saved query.
            file = new FastSecurityFile<FacebookScoreRecordFile>("facebook.bin");
            FB.Init(() => Debug.Log("Facebook initialized"));
        }

        public void Login()
        {
            // A failed or cancelled login raises onFacebookLogined(false). On success myId is set
            // in memory only; it reaches disk with the Save that follows a successful score query,
            // and the true event fires after the query whether it succeeded or not.
            FB.Login("publish_actions", (result) => {
                if (!FB.IsLoggedIn)
                {
                    if (onFacebookLogined != null) onFacebookLogined(false);
                    return;
                }
                file.content.myId = FB.UserId;
                QueryScores(() => {
                    if (onFacebookLogined != null) onFacebookLogined(true);
                });
            });
        }

        public void Logout()
        {
            // The cached identity and scores are cleared and saved before onFacebookLogout is
            // raised.
            FB.Logout();
            file.content.myId = null;
            file.content.friendScores = null;
            file.Save();
            if (onFacebookLogout != null) onFacebookLogout();
        }

        /// <summary>
        /// Skips the post when the cached entry for myId already has an equal or higher score: with
        /// 120 cached, reporting 100 or 120 does nothing while 150 is posted. With no cached list
        /// every score is posted. A successful post is followed by a fresh query so the cache shows
        /// the new score.
        /// </summary>
        public void ReportScore(int score)
        {
            if (!FB.IsLoggedIn)
                return;

            if (friendScores != null)
                foreach (var record in friendScores)
                    if (record.id == file.content.myId && record.score >= score)
                        return;

            var form = new Dictionary<string, string>();
            form["score"] = score.ToString();
            FB.API("/me/scores", Facebook.HttpMethod.POST, (result) => {
                if (result.Error == null) QueryScores(null);
            }, form);
        }

        private void QueryScores(System.Action onDone)
        {
            FB.API("/app/scores", Facebook.HttpMethod.GET, (result) => {
                if (result.Error == null)
                {
                    var scores = SerializeUtils.DeserializeObjectFromJson<FacebookScoreResult>(result.Text, FacebookScoreResult.FromDict);
                    // Each score becomes a flat record of user id, name and score, replacing the
                    // whole cached array before it is saved.
                    file.content.friendScores = scores.data.ConvertAll(s => new FacebookScoreRecord { id = s.user.id, name = s.user.name, score = s.score }).ToArray();
                    file.Save();
                }
                else
                {
                    Debug.Log("Facebook scores: " + result.Error);
                }
                // onDone runs after both success and error, so Login always raises its event once
                // the query returns.
                if (onDone != null) onDone();
            });
        }
    }
}
