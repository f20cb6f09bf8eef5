/*
 * Serializable fake friend; Mgr_WeeklyRecord looks one up by name to get its spriteName.
 */
using System;

[Serializable]
public class FakeFriend
{
	public string name;
	public string spriteName;
}
