/*
 * Shows the weekly leaderboard. While enabled, Refresh is subscribed to play updates, next-week
 * syncs and Facebook logout, and it also runs once on enable. Refresh destroys the previous rows,
 * builds records from friend scores when Facebook is available or from the fake records otherwise,
 * ranks them by score and places one row per record. It then shows the days and hours left.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Lanroro;

public class Mgr_WeeklyRecord : MonoBehaviour
{
	public Mgr_WeekRecordItem itemPrefab;
	public Transform itemsRoot;
	public Vector3 itemOffset = new Vector3(0, -1, 0);
	public tk2dTextMesh tm_leftTime;

	List<Mgr_WeekRecordItem> items = new List<Mgr_WeekRecordItem>();

	void OnEnable()
	{
		FacebookTournament.Instance.onPlaysUpdated += Refresh;
		FacebookTournament.Instance.onNextWeekSync += Refresh;
		FacebookManager.onFacebookLogout += Refresh;
		Refresh();
	}

	void OnDisable()
	{
		FacebookTournament.Instance.onPlaysUpdated -= Refresh;
		FacebookTournament.Instance.onNextWeekSync -= Refresh;
		FacebookManager.onFacebookLogout -= Refresh;
	}

	void Refresh()
	{
		foreach(Mgr_WeekRecordItem item in items)
		{
			Destroy(item.gameObject);
		}
		items.Clear();

		List<WeeklyRecord> records = GetRecords();
		for(int i = 0; i < records.Count; i++)
		{
			Mgr_WeekRecordItem item = Instantiate(itemPrefab) as Mgr_WeekRecordItem;
			item.name = "WeekRecord" + records[i].rank;
			item.transform.parent = itemsRoot;
			// Rows are spaced by itemOffset; with the default (0, -1, 0), the third row (i = 2)
			// sits at y = -2.
			item.transform.localPosition = itemOffset * i;
			item.SetData(records[i]);
			item.gameObject.SetActive(true);
			items.Add(item);
		}

		TimeSpan left = FacebookTournament.Instance.LeftTime();
		tm_leftTime.text = string.Format(LocalizationManager.Localize("{0}d {1}h left"), left.Days, left.Hours);
	}

	List<WeeklyRecord> GetRecords()
	{
		FacebookTournament tournament = FacebookTournament.Instance;
		List<WeeklyRecord> records = new List<WeeklyRecord>();
		bool online = tournament.IsFacebookAvailable();
		FacebookScoreRecord[] scores = online ? FacebookManager.Instance.friendScores : tournament.data.fakeFriendRecords;
		// Null scores are treated as an empty board.
		foreach(FacebookScoreRecord score in scores ?? new FacebookScoreRecord[0])
		{
			WeeklyRecord record = new WeeklyRecord();
			record.id = score.id;
			record.name = score.name;
			record.score = score.score;
			record.isFake = !online;
			// Online, the local player is matched by id; offline, by the name "Me".
			record.isMe = online ? score.id == tournament.data.userId : score.name == "Me";
			if(!online)
			{
				// Every offline record name, including "Me", must match an entry in fakeFriends,
				// because the found friend is dereferenced.
				record.spriteName = Array.Find(tournament.fakeFriends, friend => friend.name == score.name).spriteName;
			}
			records.Add(record);
		}

		// Sorts in descending order; List.Sort is unstable, so equal scores may come out in any
		// order.
		records.Sort((a, b) => b.score - a.score);
		for(int i = 0; i < records.Count; i++)
		{
			// Ranks follow sorted position starting at 1, so scores 30, 50, 40 get ranks 3, 1, 2,
			// and tied scores still get different ranks.
			records[i].rank = i + 1;
		}
		return records;
	}
}
