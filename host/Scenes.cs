/*
 * Builds the game's scenes as object trees, one method per scene, which Program registers with
 * Player as scene callbacks. Init makes a root holding ConfigsBootstrapper and three inactive
 * groups of service objects, then hands those groups to the bootstrapper. Game builds camera, UI
 * menu, shop and the game controller, wiring manager fields and button click messages to each
 * other, and reads the prefab fields that Prefabs.Build must already have filled. The test flag
 * only changes which parts start active and adds TestGameStart pointing at the controller.
 */
using System;
using UnityEngine;
using Lanroro;
using M = Make;

// The game's scenes as the editor would have saved them: scene 0 "Init" (configs and services), scene 1 "Game"
// (menu and game) and "Test" (the game started at once by TestGameStart).
static class Scenes
{
	public static void Init(string server)
	{
		// The root carries DoNotDestroy and the bootstrapper; every other Init object hangs under
		// one of its three groups.
		GameObject root = M.Obj("Lanroro", null, typeof(DoNotDestroy), typeof(ConfigsBootstrapper));
		// Each group is created inactive, so Unity runs no Awake on its children at creation; the
		// bootstrapper is given the three groups at the end of this method.
		GameObject common = M.Off(M.Obj("common", root.transform));
		M.Obj("LocalizationManager", common.transform, typeof(LocalizationManager));
		// The client receives the server string that GameServer.Start returned in Program.Start.
		M.Obj("LanroroClient", common.transform, typeof(LanroroClient)).GetComponent<LanroroClient>().server = server;

		GameObject configs = M.Off(M.Obj("configs", root.transform));
		M.Obj("GameCenter", configs.transform, typeof(GameCenter));
		M.Obj("ShareManager", configs.transform, typeof(ShareManager));
		M.Obj("OfferWallManager", configs.transform, typeof(OfferWallManager)).GetComponent<OfferWallManager>().configName = "offerwall_1.0";
		M.Obj("StoreManager", configs.transform, typeof(StoreManager));

		GameObject autoStarts = M.Off(M.Obj("autoStarts", root.transform));
		M.Obj("UserData", autoStarts.transform, typeof(UserData));
		M.Obj("FlurryManager", autoStarts.transform, typeof(FlurryManager));
		M.Obj("FacebookManager", autoStarts.transform, typeof(FacebookManager));
		FacebookTournament tournament = M.Obj("FacebookTournament", autoStarts.transform, typeof(FacebookTournament)).GetComponent<FacebookTournament>();
		// Five fake friends, each a name and a sprite name, the last being "Me".
		tournament.fakeFriends = new FakeFriend[] { Friend("Tom", "friend_tom"), Friend("Amy", "friend_amy"), Friend("Bob", "friend_bob"), Friend("Lily", "friend_lily"), Friend("Me", "friend_me") };

		// Group references are assigned only after all children exist, so the bootstrapper
		// receives complete groups.
		ConfigsBootstrapper bootstrapper = root.GetComponent<ConfigsBootstrapper>();
		bootstrapper.common = common;
		bootstrapper.configs = configs;
		bootstrapper.autoStarts = autoStarts;
	}

	static FakeFriend Friend(string name, string sprite)
	{
		FakeFriend friend = new FakeFriend();
		friend.name = name;
		friend.spriteName = sprite;
		return friend;
	}

	public static void Game(bool test)
	{
		// The camera sits at z -10, behind the UI and game objects, which stay at z 0 unless
		// moved.
		M.At(M.Obj("Main Camera", null, typeof(Camera)), 0, 0, -10);
		GameObject ui = M.Obj("UI", null);
		GameObject menu = M.Obj("Menu", ui.transform);
		GameObject shop = Shop(ui.transform);
		Mgr_Base mgr = Menu(menu, shop);
		// The controller is built once and stored both on Mgr_Base and in the local used below.
		GameController controller = mgr.mGamecontroller = GameScene(ui.transform, mgr.gameObject);
		// In test mode the menu is hidden, the HUD shown and TestGameStart is given the
		// controller; otherwise the whole controller tree starts inactive.
		if (test)
		{
			menu.SetActive(false);
			controller.gameHud.gameObject.SetActive(true);
			M.Obj("TestGameStart", null, typeof(TestGameStart)).GetComponent<TestGameStart>().gameController = controller;
		}
		else controller.gameObject.SetActive(false);
	}

	static GameObject Shop(Transform ui)
	{
		// The shop starts inactive; its rows come from Prefabs.upgradeItem under Items, and the
		// close button sends OnClosePress to the shop itself.
		GameObject shop = M.Off(M.Obj("Shop", ui, typeof(Mgr_Shop)));
		Mgr_Shop mgr = shop.GetComponent<Mgr_Shop>();
		mgr.itemPrefab = Prefabs.upgradeItem;
		mgr.itemsRoot = M.Obj("Items", shop.transform).transform;
		M.Button(shop.transform, "Button_close", shop, "OnClosePress");
		return shop;
	}

	static Mgr_Base Menu(GameObject menu, GameObject shop)
	{
		// Base carries both Mgr_Base and Mgr_QuitGame and is the click target of all four bottom
		// buttons and of Button_ok.
		GameObject baseObj = M.Obj("Base", menu.transform, typeof(Mgr_Base), typeof(Mgr_QuitGame));
		Mgr_Base mgr = baseObj.GetComponent<Mgr_Base>();
		Transform t = baseObj.transform;
		mgr.otm_level = M.Outline(t, "TextMesh_level");
		mgr.tm_levelPercent = M.Text(t, "TextMesh_levelpercent", "");
		mgr.pb_exp = M.Bar(t, "ProgressBar_exp");
		mgr.nl_coin = M.Number(t, "NL_coin");
		mgr.nl_star = M.Number(t, "NL_star");
		mgr.mShopObj = shop;
		GameObject title = M.Obj("TextMesh_title", t, typeof(tk2dTextMesh), typeof(LocalizeGameObject));
		LocalizeGameObject localize = title.GetComponent<LocalizeGameObject>();
		// fieldTypeStr marks tk2dTextMesh.text as localized, and profiles runs parallel to
		// languages: index 0 holds the English title, index 1 the Chinese one.
		localize.fieldTypeStr = "{\"tk2dTextMesh:text\": true}";
		localize.languages = new System.Collections.Generic.List<SystemLanguage> { SystemLanguage.English, SystemLanguage.Chinese };
		localize.profiles = new System.Collections.Generic.List<string> { "{\"tk2dTextMesh:text\": \"Bubble Puppy Shooter\"}", "{\"tk2dTextMesh:text\": \"泡泡小狗\"}" };
		localize.objectProfiles = new System.Collections.Generic.List<LocalizeObjectProfile>();
		mgr.selfBottomUIRoot = M.Obj("BottomUI", t);
		Transform bottom = mgr.selfBottomUIRoot.transform;
		M.Button(bottom, "Button_play", baseObj, "OnPlayPress");
		M.Button(bottom, "Button_shop", baseObj, "OnShopPress");
		M.Button(bottom, "Button_setting", baseObj, "OnSettingPress");
		M.Button(bottom, "Button_moregames", baseObj, "OnMoreGamesPress");
		GameObject offerWall = M.Obj("Button_offerwall", bottom, typeof(Mgr_Offerwall), typeof(tk2dUIItem));
		// The click target is looked up by name when this scene is built, so it depends on which
		// objects of the Init scene exist at that moment.
		offerWall.GetComponent<tk2dUIItem>().sendMessageTarget = GameObject.Find("OfferWallManager");
		offerWall.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "ShowOfferWall";

		GameObject choose = M.Off(M.Obj("Frame_ChooseBoost", menu.transform, typeof(Mgr_ChooseBoost)));
		Mgr_ChooseBoost chooseMgr = choose.GetComponent<Mgr_ChooseBoost>();
		// Four toggles, Toggle_boost1 to Toggle_boost4, each with its own name and cost texts and
		// sending OnTogglePress to itself.
		chooseMgr.boostToggles = new Mgr_ChooseBoostToggle[4];
		for (int i = 0; i < 4; i++)
		{
			GameObject toggle = M.Obj("Toggle_boost" + (i + 1), choose.transform, typeof(Mgr_ChooseBoostToggle), typeof(tk2dUIToggleControl), typeof(tk2dUIToggleButton), typeof(tk2dUIItem));
			toggle.GetComponent<tk2dUIItem>().sendMessageTarget = toggle;
			toggle.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "OnTogglePress";
			Mgr_ChooseBoostToggle item = toggle.GetComponent<Mgr_ChooseBoostToggle>();
			item.tm_name = M.Text(toggle.transform, "TextMesh_name", "");
			item.tm_cost = M.Text(toggle.transform, "TextMesh_cost", "");
			chooseMgr.boostToggles[i] = item;
		}
		chooseMgr.nl_totalcostStar = M.Number(choose.transform, "NL_coststar");
		chooseMgr.nl_totalcostGold = M.Number(choose.transform, "NL_costgold");
		chooseMgr.tm_detail = M.Text(choose.transform, "TextMesh_detail", "");
		chooseMgr.mChooseBoostDetailObj = M.Off(M.Obj("Detail", choose.transform));
		// The boost chooser keeps a reference to the shop's Mgr_Shop built earlier in Game.
		chooseMgr.mShopMgr = shop.GetComponent<Mgr_Shop>();
		// Button_ok sends OnPlayPress to Base, the same message as Button_play, while
		// Button_cancel goes to the chooser frame.
		M.Button(choose.transform, "Button_ok", baseObj, "OnPlayPress");
		M.Button(choose.transform, "Button_cancel", choose, "OnCancelPress");
		mgr.mChooseBoostMgr = chooseMgr;

		GameObject sale = M.Off(M.Obj("Frame_BigSale", menu.transform, typeof(Mgr_BigSell)));
		M.Sprite(sale.transform, "Sprite_icon", "");
		M.Sprite(sale.transform, "Sprite_costicon", "");
		// Five empty text meshes for the sale frame, filled later by Mgr_BigSell.
		foreach (string name in new string[] { "TextMesh_title", "TextMesh_name", "TextMesh_detail", "TextMesh_prompt", "TextMesh_num" })
			M.Text(sale.transform, name, "");
		M.Button(sale.transform, "Button_yes", sale, "OnYesPress");
		M.Button(sale.transform, "Button_no", sale, "OnNoPress");
		// The sale, weekly record and setting frames all start inactive and are only referenced
		// from Mgr_Base.
		mgr.mBigSaleMgr = sale.GetComponent<Mgr_BigSell>();

		GameObject week = M.Off(M.Obj("WeeklyRecord", menu.transform, typeof(Mgr_WeeklyRecord)));
		Mgr_WeeklyRecord weekMgr = week.GetComponent<Mgr_WeeklyRecord>();
		// Weekly rows come from Prefabs.weekRecordItem and are placed under Items.
		weekMgr.itemPrefab = Prefabs.weekRecordItem;
		weekMgr.itemsRoot = M.Obj("Items", week.transform).transform;
		weekMgr.tm_leftTime = M.Text(week.transform, "TextMesh_lefttime", "");
		mgr.mWeeklyRecordObj = week;

		GameObject setting = M.Off(M.Obj("Setting", menu.transform, typeof(Mgr_Setting)));
		// Setting reuses the pause panel layout and then adds its own Facebook, leaderboard and
		// achievement buttons.
		PausePanel(setting, menu);
		M.Text(setting.transform, "TextMesh_facebookdetail", "");
		M.Sprite(setting.transform, "Sprite_star", "icon_star_s");
		M.Button(setting.transform, "Button_facebook", setting, "OnFaceBookPress");
		M.Button(setting.transform, "Button_leaderboard", setting, "OnBillbordPress");
		M.Button(setting.transform, "Button_achievement", setting, "OnAchievementPress");
		mgr.mSettingObj = setting;
		return mgr;
	}

	static void PausePanel(GameObject panel, GameObject menu)
	{
		Transform t = panel.transform;
		// The panel must carry a component that GetComponent<Mgr_Pause> finds; it is given the
		// menu root.
		panel.GetComponent<Mgr_Pause>().mMenuRootObj = menu;
		M.Text(t, "TextMesh_sound", "");
		M.Text(t, "TextMesh_challenge", "");
		// The help subpanel starts inactive and has its own close button sending OnHelpClosePress
		// to the panel.
		GameObject help = M.Off(M.Obj("help", t));
		M.Text(help.transform, "TextMesh_help", "");
		M.Sprite(help.transform, "Sprite_help", "");
		M.Button(help.transform, "Button_helpclose", panel, "OnHelpClosePress");
		M.Button(t, "Button_sound", panel, "OnSoundPress");
		M.Button(t, "Button_music", panel, "OnChallengePress");
		M.Button(t, "Button_help", panel, "OnHelpPress");
		M.Button(t, "Button_close", panel, "OnClosePress");
	}

	static GameController GameScene(Transform ui, GameObject baseObj)
	{
		// GameController is a scene root beside UI, so its children's positions are world
		// positions: Board at y 9 is at world y 9.
		GameObject root = M.Obj("GameController", null, typeof(GameController));
		GameController controller = root.GetComponent<GameController>();
		Transform t = root.transform;

		controller.game = M.Obj("Game", t, typeof(Game)).GetComponent<Game>();
		// The locker sits at z -5, nearer the camera than the board, starts inactive and gets a
		// 100 by 100 box collider.
		controller.game.locker = M.Off(M.At(M.Obj("Locker", controller.game.transform), 0, 0, -5));
		M.Box<BoxCollider>(controller.game.locker, Vector3.zero, new Vector3(100, 100, 1));

		// The factory receives the ball prefabs in BallCategory order.
		M.Obj("GameFactory", t, typeof(GameFactory)).GetComponent<GameFactory>().ballPrefabs = Prefabs.balls;

		Board board = controller.board = M.At(M.Obj("Board", t, typeof(Board)), 0, 9, 0).GetComponent<Board>();
		// Each ball takes 1 by 1 units; the board area is 11.5 wide and 18 high.
		board.ballSize = new Vector2(1, 1);
		board.boardSize = new Vector2(11.5f, 18);
		board.scroller = M.Obj("Scroller", board.transform).transform;
		board.ceiling = M.Obj("Ceiling", board.transform);
		// Top and bottom walls get x 1, y -1, left and right walls get x -1, y 1; Wall reads the
		// two values.
		board.topWall = Wall("TopWall", board.transform, 1, -1);
		board.bottomWall = Wall("BottomWall", board.transform, 1, -1);
		board.leftWall = Wall("LeftWall", board.transform, -1, 1);
		board.rightWall = Wall("RightWall", board.transform, -1, 1);
		// Offsets are relative to the board at y 9, so Attackers lands at world y 3 and DropSlot
		// at world y -9.
		board.attackersRoot = M.At(M.Obj("Attackers", board.transform), 0, -6, 0).transform;
		board.dropSlot = M.At(M.Obj("DropSlot", board.transform), 0, -18, 0).transform;
		board.popBonus = Prefabs.popBonus;
		board.dropBonus = Prefabs.dropBonus;

		GameObject shooterObj = M.At(M.Obj("Shooter", t, typeof(Shooter)), 0, -7, 0);
		// The aim area is an 11 by 1 box centred at (0, 1, -2) on the shooter at y -7, so
		// Program.Shoot presses at world (0, -6, -2).
		Shooter shooter = controller.shooter = M.Box<Shooter>(shooterObj, new Vector3(0, 1, -2), new Vector3(11, 1, 1));
		shooter.idleAnimation = M.Obj("Idle", shooterObj.transform, typeof(Animation)).GetComponent<Animation>();
		// Seven loop names for the idle animation, including win and dieLoop.
		shooter.idleAnimation.loops = new string[] { "idle01", "idle02", "idle03", "idle04", "idle05", "win", "dieLoop" };
		// The shoot animation starts inactive and lasts 0.3 seconds.
		shooter.shootAnimation = M.Off(M.Obj("ShootAnim", shooterObj.transform, typeof(Animation))).GetComponent<Animation>();
		shooter.shootAnimation.length = 0.3f;
		// Button_swap sends SendSwap to the shooter object itself.
		shooter.swapButton = M.Button(shooterObj.transform, "Button_swap", shooterObj, "SendSwap").gameObject;

		// Spawner at (-2, -7.5) and BoostManager at (2, -8), both left and below the shooter's y
		// of -7 on either side.
		controller.shootSpawner = M.At(M.Obj("ShootSpawner", t, typeof(ShootSpawner)), -2, -7.5f, 0).GetComponent<ShootSpawner>();
		BoostManager boosts = controller.boostManager = M.At(M.Obj("BoostManager", t, typeof(BoostManager)), 2, -8, 0).GetComponent<BoostManager>();
		boosts.activeBoostPrefab = Prefabs.activeBoost;
		// Active boosts are made from Prefabs.activeBoost, with an offset of 1.2 on x handed to
		// BoostManager.
		boosts.activeBoostOffset = new Vector3(1.2f, 0, 0);

		GameObject power = M.At(M.Obj("Power", t, typeof(Mgr_Power)), -4.5f, -8, 0);
		Mgr_Power powerMgr = controller.powerManager = power.GetComponent<Mgr_Power>();
		// One power bar renderer and three power sprites, Sprite_power1 to Sprite_power3, each
		// with an Animation.
		powerMgr.renderers = new MeshRenderer[] { M.Obj("PowerBar", power.transform, typeof(MeshRenderer)).GetComponent<MeshRenderer>() };
		powerMgr.mPowerSprite = new tk2dSprite[3];
		for (int i = 0; i < 3; i++)
			powerMgr.mPowerSprite[i] = M.Obj("Sprite_power" + (i + 1), power.transform, typeof(tk2dSprite), typeof(Animation)).GetComponent<tk2dSprite>();
		// exBallRoot is the transform of the EX ball button, whose click sends OnExBallPress to
		// the power object.
		powerMgr.exBallRoot = M.Button(power.transform, "Button_exball", power, "OnExBallPress").transform;

		// The buy-more-balls panel starts inactive with a countdown label and buy and close
		// buttons sending to itself.
		GameObject revive = M.Off(M.Obj("BuyMoreBalls", t, typeof(Mgr_BuyMoreBalls)));
		M.Number(revive.transform, "TextMesh_countdown");
		M.Button(revive.transform, "Button_buy", revive, "OnBuyPress");
		M.Button(revive.transform, "Button_close", revive, "OnClosePress");
		controller.reviveManager = revive.GetComponent<Mgr_BuyMoreBalls>();

		controller.gameHud = Hud(ui, baseObj);
		return controller;
	}

	static Transform Wall(string name, Transform board, float x, float y)
	{
		Wall wall = M.Obj(name, board, typeof(Wall), typeof(BoxCollider)).GetComponent<Wall>();
		wall.x = x;
		wall.y = y;
		return wall.transform;
	}

	static GameHUD Hud(Transform ui, GameObject baseObj)
	{
		// The menu root is taken as Base's parent, so Base must sit directly under Menu.
		GameObject menu = baseObj.transform.parent.gameObject;
		GameObject hudObj = M.Off(M.Obj("HUD", ui, typeof(GameHUD)));
		GameHUD hud = hudObj.GetComponent<GameHUD>();
		Transform t = hudObj.transform;
		hud.nl_level = M.Number(t, "NL_stage");
		hud.nl_score = M.Number(t, "NL_score");
		hud.nl_target = M.Number(t, "NL_target");
		hud.nl_steps = M.Number(t, "NL_steps");
		hud.pb_progress = M.Bar(t, "ProgressBar_stage");
		// The highscore, start, win and balls-left notices all start inactive inside the inactive
		// HUD.
		hud.highScoreObj = M.Off(M.Sprite(t, "Sprite_highscore", "hud_highscore").gameObject);
		hud.gameStartObj = M.Off(M.Text(t, "TextMesh_gamestart", "Ready Go!").gameObject);
		hud.gameWinObj = M.Off(M.Text(t, "TextMesh_stageclear", "Stage Clear!").gameObject);
		hud.leftObj = M.Off(M.Text(t, "TextMesh_left", "10 balls left!").gameObject);
		M.Button(t, "Button_pause", hudObj, "OnPausePress");
		// Mgr_Escape sends OnPausePress, the same message as Button_pause.
		hudObj.AddComponent<Mgr_Escape>().message = "OnPausePress";

		GameObject pause = M.Off(M.Obj("Pause", ui, typeof(Mgr_Pause)));
		PausePanel(pause, menu);
		M.Button(pause.transform, "Button_back", pause, "BackToMenu");
		// The pause panel gets a 100 by 100 collider at z -5 covering the screen in front of the
		// game.
		M.Box<BoxCollider>(pause, new Vector3(0, 0, -5), new Vector3(100, 100, 1));
		hud.mPauseObj = pause;
		hud.mSettle = Settle(ui, baseObj);
		return hud;
	}

	static Mgr_Settle Settle(Transform ui, GameObject baseObj)
	{
		GameObject settle = M.Off(M.Obj("Settle", ui, typeof(Mgr_Settle)));
		Mgr_Settle mgr = settle.GetComponent<Mgr_Settle>();
		Transform t = settle.transform;
		mgr.mBaseObj = baseObj;
		// Settle finds the menu root the same way as Hud, through Base's parent.
		mgr.mMenuRootObj = baseObj.transform.parent.gameObject;

		// The experience bar repeats the menu's level, percent and progress bar under ExpBar.
		GameObject expBar = M.Obj("ExpBar", t, typeof(Mgr_ExpBar));
		M.Outline(expBar.transform, "TextMesh_settlelevel");
		M.Text(expBar.transform, "TextMesh_levelpercent", "");
		M.Bar(expBar.transform, "ProgressBar_exp");

		M.Number(t, "TextMesh_settlescore");
		M.Number(t, "NL_settlecoin");
		M.Number(t, "NL_settlestar");
		M.Off(M.Text(t, "TextMesh_scorebonus", "").gameObject);
		M.Off(M.Sprite(t, "Sprite_settlehighscore", "settle_highscore").gameObject);
		M.Text(M.Obj("Evaluate", t).transform, "TextMesh_evaluate", "");
		GameObject reward = M.Obj("Reward", t);
		M.Number(M.Obj("Sprite_earnexp", reward.transform).transform, "TextMesh_earnexp");
		M.Number(M.Obj("Sprite_earncoin", reward.transform).transform, "TextMesh_earncoin");
		M.Button(reward.transform, "Button_doublecoin", settle, "OnX2Press");
		M.Button(t, "Button_playagain", settle, "OnPlayAgainPress");
		M.Button(t, "Button_share", settle, "OnSharePress");
		M.Button(t, "Button_review", settle, "OnReviewPress");
		M.Button(t, "Button_close", settle, "OnClosePress");
		mgr.mExpsTarget = M.Obj("ExpTarget", t).transform;
		mgr.mCoinsTarget = M.Obj("CoinTarget", t).transform;
		// Four exp icons and four coin icons, Exp1 to Exp4 and Coin1 to Coin4, plus one target
		// transform for each kind.
		mgr.mExpsTrans = new Transform[4];
		mgr.mCoinsTrans = new Transform[4];
		for (int i = 0; i < 4; i++)
		{
			mgr.mExpsTrans[i] = M.Sprite(t, "Exp" + (i + 1), "icon_exp").transform;
			mgr.mCoinsTrans[i] = M.Sprite(t, "Coin" + (i + 1), "icon_gold_s").transform;
		}
		return mgr;
	}
}
