/*
 * Builds, once, every prefab the scenes need as inactive-held assets under Player.assets and
 * publishes them through static fields and Player.resources. Program.Start calls Build before
 * loading level 0, and Scenes.Game reads balls, activeBoost, popBonus, dropBonus and both row
 * prefabs, so Build must run before any scene is built. Balls, items and upgrades are plain data
 * filled field by field, and the ball array follows BallCategory order.
 */
using System;
using UnityEngine;

// The prefabs that Unity would load from the project's assets, kept under the player's inactive asset holder.
static class Prefabs
{
	/// <summary>
	/// Filled in BallCategory order, so balls[(int)category] is the prefab of that category; index
	/// 2 is FireBall.
	/// </summary>
	public static Ball[] balls;
	public static ActiveBoost activeBoost;
	public static Transform popBonus, dropBonus;
	public static Mgr_UpgradeItem upgradeItem;
	public static Mgr_WeekRecordItem weekRecordItem;

	static GameObject Asset(string name, params Type[] types)
	{
		return Make.Obj(name, Player.assets.transform, types);
	}

	static Attacker Attacker(Type type)
	{
		// Creates an asset named after the component type, adds that single component and returns
		// it cast to the abstract base that Ball.attackerPrefab holds.
		return (Attacker)Asset(type.Name, type).GetComponent(type);
	}

	static Ball Ball(string name, BallCategory category, Attacker attacker, params Type[] extra)
	{
		// Every ball prefab carries Ball, BallView and a SphereCollider; extra types such as
		// FireBall or EXBall are added after these three.
		GameObject go = Asset(name, typeof(Ball), typeof(BallView), typeof(SphereCollider));
		foreach (Type type in extra) go.AddComponent(type);
		Ball ball = go.GetComponent<Ball>();
		ball.category = category;
		ball.attackerPrefab = attacker;
		BallView view = go.GetComponent<BallView>();
		view.sprite = Make.Sprite(go.transform, "Sprite", "ball");
		// The bonus overlay starts inactive; BallView.Refresh turns it on only when the ball's
		// bonus flag is set.
		view.bonusSprite = Make.Off(Make.Sprite(go.transform, "Bonus", "ball_bonus").gameObject);
		// Only the six non-normal categories get a Preface child, so a normal ball's
		// BallView.preface stays null and BallView's null checks skip it.
		if (category != BallCategory.NormalBall)
			view.preface = Make.Off(Make.Obj("Preface", go.transform, typeof(tk2dSprite), typeof(Animation)));
		return ball;
	}

	static Transform Bonus(string name)
	{
		GameObject go = Asset(name);
		// Each bonus prefab is an empty object whose only child is a NumberLabel named NL_bonus.
		Make.Number(go.transform, "NL_bonus");
		return go.transform;
	}

	public static void Build()
	{
		// Created once and passed to both BombBall and EXBall, so those two prefabs share the same
		// component instance.
		Attacker bomb = Attacker(typeof(BombAttacker));
		balls = new Ball[] {
			Ball("NormalBall", BallCategory.NormalBall, Attacker(typeof(NormalAttacker))),
			Ball("BombBall", BallCategory.BombBall, bomb),
			Ball("FireBall", BallCategory.FireBall, Attacker(typeof(FireAttacker)), typeof(FireBall)),
			Ball("ColorBall", BallCategory.ColorBall, Attacker(typeof(ColorAttacker))),
			Ball("ChainBall", BallCategory.ChainBall, Attacker(typeof(ChainAttacker))),
			Ball("SmokeBall", BallCategory.SmokeBall, Attacker(typeof(SmokeAttacker))),
			Ball("EXBall", BallCategory.EXBall, bomb, typeof(EXBall)),
		};
		// balls[2] is the FireBall prefab by the array order above; it becomes a sensor with range
		// 20 instead of the default 40 in Ball.
		balls[2].isSensor = true;
		balls[2].range = 20;

		GameObject boost = Asset("ActiveBoost", typeof(ActiveBoost), typeof(tk2dUIItem));
		// A click sends OnBoostPress to the boost's own object, which is ActiveBoost.OnBoostPress.
		boost.GetComponent<tk2dUIItem>().sendMessageTarget = boost;
		boost.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "OnBoostPress";
		activeBoost = boost.GetComponent<ActiveBoost>();
		activeBoost.nl_num = Make.Number(boost.transform, "NL_num");

		popBonus = Bonus("PopBonus");
		dropBonus = Bonus("DropBonus");
		// Two assets carry the same ShootRay component and differ only in their resource key and
		// name.
		Player.resources["ShootRay"] = Asset("ShootRay", typeof(ShootRay));
		Player.resources["ShootRayLinear"] = Asset("ShootRayLinear", typeof(ShootRay));

		// The row is kept inactive; a click on the row sends OnTogglePress to itself, while
		// Button_buy below sends OnBuyPress to the same row.
		GameObject row = Make.Off(Asset("UpgradeItem", typeof(Mgr_UpgradeItem), typeof(tk2dUIToggleButton), typeof(tk2dUIItem)));
		row.GetComponent<tk2dUIItem>().sendMessageTarget = row;
		row.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "OnTogglePress";
		// Root_general, Root_on and Root_off group the row's parts, with Root_off holding only the
		// fold sprite.
		Transform general = Make.Obj("Root_general", row.transform).transform, on = Make.Obj("Root_on", row.transform).transform;
		Make.Sprite(general, "Sprite_icon", "");
		Make.Text(general, "TextMesh_title", "");
		Make.Sprite(general, "Sprite_progress", "");
		Make.Text(on, "TextMesh_detail", "");
		Make.Button(on, "Button_buy", row, "OnBuyPress");
		Make.Sprite(on, "Sprite", "icon_gold_s");
		Make.Number(on, "TextMesh_price");
		Make.Sprite(Make.Obj("Root_off", row.transform).transform, "Sprite_fold", "upgrade_fold");
		upgradeItem = row.GetComponent<Mgr_UpgradeItem>();

		// The weekly row is inactive too, and its two buttons get a null target and an empty
		// method, so their clicks send nothing.
		GameObject week = Make.Off(Asset("WeekRecordItem", typeof(Mgr_WeekRecordItem)));
		Make.Sprite(week.transform, "Sprite_bg", "");
		Make.Sprite(week.transform, "Sprite_rank", "");
		Make.Obj("SpriteTexture_icon", week.transform, typeof(tk2dSlicedSprite), typeof(tk2dSpriteFromTexture));
		Make.Text(week.transform, "TextMesh_rank", "");
		Make.Text(week.transform, "TextMesh_name", "");
		Make.Number(week.transform, "TextMesh_score");
		Make.Button(week.transform, "Button_facebook", null, "");
		Transform award = Make.Obj("Award", week.transform).transform;
		Make.Button(award, "Button_award", null, "");
		Make.Bar(award, "ProgressBar_award");
		Make.Text(award, "TextMesh_awardProgress", "");
		weekRecordItem = week.GetComponent<Mgr_WeekRecordItem>();

		GameData data = Asset("GameData", typeof(GameData)).GetComponent<GameData>();
		// Items follow BallCategory order; boostIndex ties each item to a boost slot, with 0 for
		// EX.
		data.items = new ItemDesc[] {
			Item("normal", BallCategory.NormalBall, "ball_0", 10),
			Item("bomb", BallCategory.BombBall, "ball_bomb", 4),
			Item("fire", BallCategory.FireBall, "ball_fire", 5),
			Item("color", BallCategory.ColorBall, "ball_color", 6),
			Item("chain", BallCategory.ChainBall, "ball_chain", 7),
			Item("smoke", BallCategory.SmokeBall, "ball_smoke", 8),
			Item("ex", BallCategory.EXBall, "ball_ex", 0),
		};
		// The five upgrades use boost indices 4, 5, 6, 7 and 10, the same values the bomb, fire,
		// color, chain and normal items carry.
		data.upgradeBoosts = new UpgradableBoost[] {
			Upgrade(4, "Bomb balls come more often."),
			Upgrade(5, "Fire balls come more often."),
			Upgrade(6, "Color balls come more often."),
			Upgrade(7, "Chain balls come more often."),
			Upgrade(10, "Bonus balls come more often."),
		};
		// Each achievement kind has three ascending thresholds, e.g. stages 3, then 6, then 10.
		data.stageAchievementsRequire = new int[] { 3, 6, 10 };
		data.boostAchievementsRequire = new int[] { 1, 3, 6 };
		data.levelAchievementsRequire = new int[] { 5, 10, 20 };
		data.coinAchievementsRequire = new int[] { 1000, 10000, 100000 };
		// GameData is published under the key "GameData" next to the two ShootRay assets.
		Player.resources["GameData"] = data.gameObject;
	}

	static ItemDesc Item(string name, BallCategory category, string sprite, int boost)
	{
		ItemDesc item = new ItemDesc();
		item.name = name;
		item.category = category;
		item.spriteName = sprite;
		item.boostIndex = boost;
		return item;
	}

	static UpgradableBoost Upgrade(int boost, string desc)
	{
		UpgradableBoost upgrade = new UpgradableBoost();
		upgrade.boostIndex = boost;
		// Six price levels, doubling from 300 to 9600; each upgrade gets its own new array.
		upgrade.prices = new int[] { 300, 600, 1200, 2400, 4800, 9600 };
		upgrade.desc = desc;
		return upgrade;
	}
}
