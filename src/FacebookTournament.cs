/*
 * Runs a weekly score tournament in two modes, chosen by whether data.userId is set. Without a
 * Facebook user it runs locally: ValidateLocalTime resets the week at Sunday midnight UTC, and
 * UpdateFakeFriends regenerates bot scores from the player's week score once a day. With a user,
 * Sync posts the local play count, fetches the remaining week time and the friends' play counts
 * from the server, and repeats every 60 seconds. Friend play counts feed a reward scheme: each
 * friend's plays since a stored baseline earn 500 coins per target reached. State lives in data,
 * loaded from and saved to tournament.bin.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using Lanroro;

public class FacebookTournament : Singleton<FacebookTournament>
{
	/// <summary>
	/// onNextWeekSync is raised after a server week time is stored. onPlaysUpdated is raised after
	/// friend play counts are stored.
	/// </summary>
	public event Action onNextWeekSync;
	public event Action onPlaysUpdated;
	
	
	/// <summary>
	/// Created in Start, so Start must run before any other method, because they all read data or
	/// call file.Save.
	/// </summary>
	FastSecurityFile<FacebookTournamentData> file;
	[NonSerialized]
	public FacebookTournamentData data;
	
	/// <summary>
	/// Supplies names for the local records. UpdateFakeFriends writes record indices 0 to 3, and
	/// ClearWeekRecords sizes the record array to this array's length.
	/// </summary>
	public FakeFriend[] fakeFriends;
	
	/// <summary>
	/// Keeps at most one 60-second resync coroutine pending, however often Sync is called.
	/// </summary>
	bool syncScheduled;
	
	/// <summary>
	/// Can go negative while logged in, because ValidateLocalTime only resets the week when logged
	/// out and the server time may pass before the next sync.
	/// </summary>
	public TimeSpan LeftTime()
	{
		ValidateLocalTime();
		DateTime now = DateTime.UtcNow;
		return data.nextWeekTime - now;
	}
	
	void Start()
	{
		file = new FastSecurityFile<FacebookTournamentData>("tournament.bin");
		data = file.content;
		ValidateLocalTime();
		
		// Does nothing unless a user id was saved from an earlier login.
		Sync();
		
		// The credentials are stored before Sync because CommitPlay sends them.
		FacebookManager.onFacebookLogined += (success)=>{
			if (success){
				data.userId = FB.UserId;
				data.accessToken = FB.AccessToken;
				file.Save();
				Sync();
			}
		};
		// Clearing the id drops back to the local tournament, and ValidateLocalTime then resets an
		// expired week and refreshes the bots. The 60-second loop ends on its next run, since Sync
		// skips when userId is empty.
		FacebookManager.onFacebookLogout += ()=>{
			data.userId = null;
			data.accessToken = null;
			data.initTimes.Clear();
			data.awardedTimes.Clear();
			data.playTimes.Clear();
			file.Save();
			ValidateLocalTime();
		};
	}
	
	void ValidateLocalTime()
	{
		if (!string.IsNullOrEmpty (data.userId)){
			return;
		}
		
		DateTime now = DateTime.UtcNow;
		if (now >= data.nextWeekTime){
			// Midnight UTC of the coming Sunday. On Wednesday (3) at 15:00 it adds 4 days and
			// subtracts 15 hours. On Sunday it adds 7 days, which gives the following Sunday.
			DateTime nextWeekTime = DateTime.UtcNow.AddDays(7- (int) now.DayOfWeek) - now.TimeOfDay;
			ClearWeekRecords(nextWeekTime);
		}
		UpdateFakeFriends();
	}

	/// <summary>
	/// Ignored while logged in. Creates one zero-score record per fakeFriends entry, using its
	/// index as id. Setting fakeDate to MinValue makes the next UpdateFakeFriends regenerate scores
	/// at once.
	/// </summary>
	public void ClearWeekRecords(DateTime nextWeekTime)
	{
		if (!string.IsNullOrEmpty (data.userId)){
			return;
		}
		
		data.weekScore = 0;
		data.fakeFriendRecords = new FacebookScoreRecord[fakeFriends.Length];
		for (int i=0;i<data.fakeFriendRecords.Length;i++){
			data.fakeFriendRecords[i] = new FacebookScoreRecord();
			data.fakeFriendRecords[i].score = 0;
			data.fakeFriendRecords[i].id = i.ToString();
			data.fakeFriendRecords[i].name = fakeFriends[i].name;
		}
		data.fakeDate = DateTime.MinValue;
		data.nextWeekTime = nextWeekTime;
		file.Save();
	}
	
	
	public void UpdateFakeFriends()
	{
		if (!string.IsNullOrEmpty (data.userId)){
			return;
		}
		// Regenerates at most once per 24 hours after fakeDate. Each bot draws from a range scaled
		// off max(weekScore, 50000): 1.1–1.3, 0.9–1.1, 0.6–0.8 and 0.5–1.5. With weekScore 60000,
		// the first gets 66000–78000. Taking the max against the old score keeps bot scores from
		// falling within a week.
		if ((DateTime.UtcNow - data.fakeDate).TotalDays >= 1){
			
			int score = Mathf.RoundToInt(UnityEngine.Mathf.Max(data.weekScore, 50000) * (1.1f + UnityEngine.Random.value*0.2f));
			data.fakeFriendRecords[0].score = UnityEngine.Mathf.Max(score, data.fakeFriendRecords[0].score);
			
			score = Mathf.RoundToInt(UnityEngine.Mathf.Max(data.weekScore, 50000) * (0.9f + UnityEngine.Random.value*0.2f));
			data.fakeFriendRecords[1].score = UnityEngine.Mathf.Max(score, data.fakeFriendRecords[1].score);
			
			score = Mathf.RoundToInt(UnityEngine.Mathf.Max(data.weekScore, 50000) * (0.6f + UnityEngine.Random.value*0.2f));
			data.fakeFriendRecords[2].score = UnityEngine.Mathf.Max(score, data.fakeFriendRecords[2].score);
			
			score = Mathf.RoundToInt(UnityEngine.Mathf.Max(data.weekScore, 50000) * (0.5f + UnityEngine.Random.value*1.0f));
			data.fakeFriendRecords[3].score = UnityEngine.Mathf.Max(score, data.fakeFriendRecords[3].score);
			
			data.fakeDate = DateTime.UtcNow;
			
			file.Save();
		}
		
		// The record named "Me" stands for the player and follows weekScore on every call, not
		// only on daily regeneration.
		foreach (FacebookScoreRecord record in data.fakeFriendRecords){
			if (record.name == "Me"){
				record.score = data.weekScore;
			}
		}
		
		// Sorts highest score first.
		Array.Sort(data.fakeFriendRecords, delegate(FacebookScoreRecord record1, FacebookScoreRecord record2) {
			return record2.score - record1.score;
		});
	}
	
	/// <summary>
	/// Sends the running localPlays total kept by CommitScore, on every Sync.
	/// </summary>
	void CommitPlay()
	{
		ClientRequest request = new ClientRequest();
		request.data.Add ("userId", data.userId);
		request.data.Add ("accessToken", data.accessToken);
		request.data.Add ("plays", data.localPlays);
		request.url = "/facebook/update_plays";
		LanroroClient.Instance.EnqueueRequest(request);
	}

	public void QueryFriends(string[] ids)
	{
		if (ids == null || ids.Length == 0){
			return;
		}
		
		ClientRequest request = new ClientRequest();
		
		request.data.Add("ids", ids);
		request.url = "/facebook/query_plays";
		// The response maps friend ids to total play counts and replaces playTimes entirely; the
		// player's own entry is then set from localPlays. The first count seen for each friend is
		// kept in initTimes as its award baseline, so only later plays count toward rewards. The
		// local 'data' shadows the field, hence this.data.
		request.onDone += (WWW www)=>{
			Dictionary<string, int> data = SerializeUtils.DeserializeDictionaryFromJson<int>(www.text, SerializeUtils.JsonToInt);
			this.data.playTimes = data;
			this.data.playTimes[this.data.userId] = this.data.localPlays;
			foreach (KeyValuePair<string, int> kv in data){
				if (!this.data.initTimes.ContainsKey(kv.Key) && kv.Key != this.data.userId){
					this.data.initTimes[kv.Key] = kv.Value;
				}	
			}
			file.Save();
			if (onPlaysUpdated != null){
				onPlaysUpdated();
			}
		};
		
		LanroroClient.Instance.EnqueueRequest(request);
	}
	
	
	/// <summary>
	/// Counts every call as a play but raises weekScore only on a new best. ValidateLocalTime runs
	/// first, so the score lands in the new week if the old one expired.
	/// </summary>
	public void CommitScore(int score)
	{
		ValidateLocalTime();
		if (score > data.weekScore){
			data.weekScore = score;
			FacebookManager.Instance.ReportScore(score);
		}
		data.localPlays++;
		file.Save();
		
		UpdateFakeFriends();
		Sync();
	}


	public void QueryFriends()
	{
		if (FacebookManager.Instance.friendScores == null){
			return;
		}
		
		if (FacebookManager.Instance.friendScores.Length == 0){
			return;
		}
		
		string[] ids = new string[FacebookManager.Instance.friendScores.Length];
		int i=0;
		foreach (FacebookScoreRecord record in FacebookManager.Instance.friendScores){
			ids[i++] = record.id;
		}
		
		QueryFriends(ids);
	}
	
	


	/// <summary>
	/// The server replies with the milliseconds left in the week, which are turned into an absolute
	/// UTC time: 3,600,000 gives now plus one hour. A full week, 604,800,000 ms, fits in
	/// Convert.ToInt32.
	/// </summary>
	public void UpdateWeekTime()
	{
		ClientRequest request = new ClientRequest();
		request.url = "/facebook/weektime";
		
		request.onDone += (WWW www)=>{
			object obj = SerializeUtils.DeserializeObjectFromJson(www.text);
			DateTime nextWeekTime = DateTime.UtcNow.AddSeconds(Convert.ToInt32(obj)/1000.0);
			data.nextWeekTime = nextWeekTime;
			file.Save();
			if (onNextWeekSync != null){
				onNextWeekSync();
			}
		};
		LanroroClient.Instance.EnqueueRequest(request);
		return;
	}
	
	public void Award (string Id)
	{
		if (!CanAward (Id)){
			return;
		}
		
		UserData.Instance.BonusCoins (500);
		// Moves the baseline up by one target rather than to the current count, so surplus plays
		// carry over. With baseline 0 and 25 plays, the award sets 10, leaving 15 of the next
		// target, which is 30.
		data.awardedTimes[Id] = LastAwardTimes(Id) + GetAwardTarget(Id);
		file.Save ();
	}
	
	/// <summary>
	/// A friend's baseline is the larger of the first-seen count and the last award point, or 0
	/// when neither exists.
	/// </summary>
	public int LastAwardTimes (string Id)
	{
		int a = 0;
		data.initTimes.TryGetValue (Id, out a);
		
		int b = 0;
		data.awardedTimes.TryGetValue (Id, out b);
		
		return Mathf.Max (a,b);
	}
	
	public bool CanAward (string Id)
	{
		return GetAwardPercent (Id) >= 1.0f;
	}
	
	public int GetPlayTimes (string Id)
	{
		int c = 0;
		data.playTimes.TryGetValue (Id, out c);
		
		// Negative when playTimes is below the baseline; GetAwardPercent clamps that to 0.
		return c - LastAwardTimes(Id);
	}
	
	public float GetAwardPercent (string Id)
	{
		
		int d = GetPlayTimes (Id);
		return Mathf.Clamp01 (1.0f * d / GetAwardTarget (Id));
	}
	
	public int GetAwardTarget (string Id)
	{
		
		// The target rises from 10 to 30 plays once the baseline reaches 10.
		if (LastAwardTimes (Id) >= 10){
			return 30;
		}
		return 10;
	}
	
	
	public void Sync()
	{
		if (!string.IsNullOrEmpty (data.userId)){
			Debug.Log ("Do Sync");
			UpdateWeekTime();
			CommitPlay();
			QueryFriends();
			if (!syncScheduled){
				syncScheduled = true;
				StartCoroutine (DoSyncAgain());
			}
		}
	}

	/// <summary>
	/// Clearing the flag before calling Sync lets Sync schedule the next run, which forms a
	/// repeating 60-second loop while logged in.
	/// </summary>
	IEnumerator DoSyncAgain()
	{
		yield return new WaitForSeconds(60);
		syncScheduled = false;
		Sync();
	}
	
	
	public bool IsFacebookAvailable()
	{		
		return !string.IsNullOrEmpty (data.userId);
	}

}
