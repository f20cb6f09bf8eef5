/*
 * Holds static game configuration used by other singletons. The item and upgradable-boost tables
 * and the achievement thresholds come from the GameData resource asset. Level settings, boost
 * descriptions and board layouts are read in Awake from the 'data' and 'boards' resource files.
 * Lookups built on Array.Find return null when nothing matches.
 */
using UnityEngine;
using System;
using Lanroro;

[Serializable]
public class ItemDesc
{
	public string name;
	public BallCategory category;
	public string spriteName;
	public int boostIndex;
}

[Serializable]
public class UpgradableBoost
{
	public int boostIndex;
	public int[] prices;
	public string desc;
}

public class GameData : SingletonAuto<GameData>
{

	[NonSerialized]
	public Data data;
	
	public ItemDesc[] items;
	public UpgradableBoost[] upgradeBoosts;
	
	[NonSerialized]
	public byte[][][] boards;

	public int[] stageAchievementsRequire;
	public int[] boostAchievementsRequire;
	public int[] levelAchievementsRequire;
	public int[] coinAchievementsRequire;

	/// <summary>
	/// Instantiates a copy of the GameData asset from Resources, and that copy's Awake loads data
	/// and boards.
	/// </summary>
	public static GameData Create()
	{
		return UnityEngine.Object.Instantiate (Resources.Load ("GameData", typeof(GameData))) as GameData;
	}

	/// <summary>
	/// Index of the last board returned; -1 lets any board be picked on the first call.
	/// </summary>
	int oldBoardIndex = -1;
	
	/// <summary>
	/// Levels are 1-based: level 1 reads data.levels[0].
	/// </summary>
	public LevelInfo GetLevel (int level)
	{
		return data.levels [level - 1];
	}
	
	public ItemDesc GetItem (string itemName)
	{
		return Array.Find (items, (ItemDesc item) => {
			return  item.name == itemName;
		});
	}

	public ItemDesc GetItem (int boostIndex)
	{
		return Array.Find (items, (ItemDesc item) => {
			return  item.boostIndex == boostIndex;
		});
	}

	public ItemDesc GetItem (BallCategory category)
	{
		return Array.Find (items, (ItemDesc item) => {
			return  item.category == category;
		});
	}
	
	public BoostDesc GetBoost (int id)
	{
		return Array.Find (data.boosts, boost=> boost.Id == id);
	}
	
	public UpgradableBoost GetUpgradeBoost (int boostIndex)
	{
		return Array.Find (upgradeBoosts, boost => boost.boostIndex == boostIndex);
	}
	
	public BoostDesc[] GetConsumableBoosts()
	{
		// Leaves out boosts with Level 0 or below and big-sale boosts, which UserData picks
		// separately.
		return Array.FindAll (data.boosts, boost=> boost.Level > 0 && !boost.bigSales);
	}

	void Awake()
	{	
		boards = Common.GetResourceFile<byte[][][]>("boards");
		data = Common.GetResourceFile<Data> ("data");
		Debug.Log (boards.Length);
	}
	
	public byte[][] GetRandomBoard()
	{
		int num;
		// Redraws until the index differs from the previous one, so two calls in a row return
		// different boards.
		do {
			num = Utils.RandomRange(0, boards.Length-1);
		}while(num == oldBoardIndex);
		oldBoardIndex = num;
		return boards[num];
	}

}
