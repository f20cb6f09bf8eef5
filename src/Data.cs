/*
 * Serializable container holding the arrays of level entries and boost entries.
 */
using System;

[Serializable]
public class Data
{
	public LevelInfo[] levels;
	public BoostDesc[] boosts;
}
