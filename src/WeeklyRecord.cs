/*
 * Serializable leaderboard row; Mgr_WeeklyRecord fills it and sets rank from sorted position.
 */
using System;

[Serializable]
public class WeeklyRecord
{
	public string id;
	public string name;
	public int score;
	public int rank;
	public bool isMe;
	public bool isFake;
	public string spriteName;
}
