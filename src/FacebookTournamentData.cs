/*
 * Serializable tournament state. Mgr_WeeklyRecord compares userId against friend score ids to mark
 * the local player, and uses fakeFriendRecords as the leaderboard when Facebook is unavailable.
 * The three dictionaries start empty, not null.
 */
using System;
using System.Collections.Generic;
using Lanroro;

[Serializable]
public class FacebookTournamentData
{
	public string userId;
	public string accessToken;
	public int weekScore;
	public int localPlays;
	public FacebookScoreRecord[] fakeFriendRecords;
	public DateTime fakeDate;
	public DateTime nextWeekTime;
	public Dictionary<string, int> playTimes = new Dictionary<string, int>();
	public Dictionary<string, int> initTimes = new Dictionary<string, int>();
	public Dictionary<string, int> awardedTimes = new Dictionary<string, int>();
}
