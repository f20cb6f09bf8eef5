/*
 * Runs each job of the game end to end. Every test boots the program, drives it with the tap,
 * reply, key, shoot and wait commands a player's input would give, and checks scene objects,
 * singletons and the captured console. GameTest gives each test its own save folder and restored
 * statics, and its Dispose fails the test if Player counted any error. Tests that need a known
 * board call Play first, then Lay, Load and ShootAt or PopThree. Some also post to the game server
 * at LanroroClient.server over HTTP, and its answers feed the tournament checks.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text;
using Lanroro;
using UnityEngine;
using Xunit;

// One test a job of the game, played through the host's scenes and commands.
public class JobTests : GameTest
{
	[Fact]
	public void Boot_loads_common_configs_autostarts_then_the_game_scene()
	{
		Boot();
		// Boot waits half a second, and by then the common configs must be loaded and scene 1 must
		// be the current level.
		Assert.Equal(1, Application.loadedLevel);
		Assert.True(Common.configsInitialized);
		Assert.Equal("gamecenter_1.0", SingletonAuto<GameCenter>.Instance.configName);
		Assert.Equal("Lanroro.StorePluginGooglePlay", SingletonAuto<StoreManager>.Instance.content.plugin);
		// Twenty is the starting star balance, and later tests count from it: 70 after the
		// Facebook login bonus, 5 after spending 15.
		Assert.Equal(20, User.stars);
		Assert.True(Active("Base") && Active("LanroroClient") && Active("FacebookTournament"));
	}

	[Fact]
	public void Menu_chooses_boosts_pays_them_and_starts_the_game()
	{
		Boot();
		Assert.Equal(new[] { "1", "0%", "0", "20" }, new[] { "TextMesh_level", "TextMesh_levelpercent", "NL_coin", "NL_star" }.Select(n => Text("Base/" + n)));
		// This leaves 9 stars and adds 1000 coins, so boosts 2 and 3 together cost more coins than
		// are held.
		User.IncExp(302);
		User.ConsumeStars(11);
		StoreManager.Instance.BonuseProduct("Coins", 1000);
		Do("tap Button_play");
		Do("tap Toggle_boost2");
		Do("tap Toggle_boost3");
		// Choosing boost 3 as well raises the coin alert, and reply 1 opens the shop; boost 3
		// stays off, as boosts[2] shows at the end.
		Assert.Contains("Coins not enough", Player.alerts[0][1]);
		Do("reply 1");
		Assert.True(Active("Shop"));
		Do("tap Shop/Button_close");
		Do("tap Toggle_boost1");
		// Boost 1 is paid in stars, and the cost label reads 5.
		Assert.Equal("5", Text("NL_coststar"));
		Do("tap Button_ok");
		// The sale's BoostDesc is read before accepting, because its Id and prices decide the
		// final checks.
		BoostDesc sale = Find("Frame_BigSale").GetComponent<Mgr_BigSell>().mBoostDesc;
		Do("tap Button_yes");
		// With 9 stars the sale cannot be paid, so the console reports it and the frame stays
		// open.
		Assert.Contains("Not enough", output.ToString());
		Assert.True(Active("Frame_BigSale"));
		User.BonusStars(10);
		StoreManager.Instance.BonuseProduct("Coins", 600);
		Do("tap Button_yes");
		Assert.True(Active("GameController") && !Active("Menu"));
		int[] boosts = Singleton<BoostManager>.Instance.boosts;
		// sale.Id counts from 1, hence the minus one.
		Assert.Equal(new[] { 1, 1, 0, 1 }, new[] { boosts[0], boosts[1], boosts[2], boosts[sale.Id - 1] });
		// Stars: 20 - 11 + 10 = 19, less 5 for boost 1 is 14, less the sale. Coins: 1000 + 600 =
		// 1600, less 500 for boost 2 is 1100, less the sale.
		Assert.Equal(new[] { 14 - sale.star, 1100 - sale.gold }, new[] { User.stars, User.coins });
	}

	[Fact]
	public void New_game_fills_the_board_shows_the_hud_and_loads_the_shooter()
	{
		Boot();
		Play(1);
		Assert.True(Board.balls.Count >= 5 && Board.ballCounts.Sum() > 40);
		// Boost 1 was chosen, so there are 35 steps; a game without boosts has 30, which one shot
		// takes down to 29 in the next test.
		Assert.Equal(new[] { "1", "0", "1000", "35" }, new[] { "NL_stage", "NL_score", "NL_target", "NL_steps" }.Select(n => Text("HUD/" + n)));
		Assert.NotNull(Shooter.ball);
		Assert.NotNull(Singleton<ShootSpawner>.Instance.ball);
	}

	[Fact]
	public void Shot_sticks_pops_three_drops_the_loose_ball_and_scores()
	{
		Boot();
		Play();
		// Row 1 holds two 2s at x 0 and 1, and row 2 holds a 3 below them, all under a full row of
		// 1s.
		Lay("11111111111", "22", "3");
		Load(2);
		Player.SetMouse(new Vector3(0, -6, 0), true);
		Do("wait 0.1");
		// For cell (2, 1), ShootAt computes x = 2 + 0.5 + 0.5 - 5.75 = -2.75 and y = 8.433 - 0.866
		// = 7.567, so this drag aims the 2 at that cell.
		Player.SetMouse(new Vector3(-2.75f, 7.57f, 0), true);
		Do("wait 0.1");
		Assert.Equal(3f, Object.FindObjectOfType<ShootRay>().length, 2);
		Player.SetMouse(new Vector3(-2.75f, 7.57f, 0), false);
		Wait(3.5f);
		// The shot 2 joins the two 2s and all three pop. The 3 that hung from them falls, which
		// leaves only the 1s.
		Assert.Equal(new[] { "11111111111", "..........." }, new[] { Row(0), Row(1) });
		Assert.Equal(0, Board.ballCounts[1] + Board.ballCounts[2]);
		// These are the 60 points that PopThree and the tests after it rely on.
		Assert.Equal(60, Game.realScore);
		Assert.Equal("60", Text("HUD/NL_score"));
		Assert.Equal("29", Text("HUD/NL_steps"));
		Ball first = Shooter.ball, second = Singleton<ShootSpawner>.Instance.ball;
		// Swap exchanges the loaded ball with the spawner's next one.
		Do("tap Button_swap");
		Wait(0.5f);
		Assert.Same(second, Shooter.ball);
		Assert.Same(first, Singleton<ShootSpawner>.Instance.ball);
	}

	[Fact]
	public void Aim_line_with_the_aim_boost_follows_the_bounce_off_a_side_wall()
	{
		Boot();
		// The 500 coins pay for boost 2, the same amount the menu test charges for it.
		User.BonusCoins(500);
		Play(2);
		Lay("11111111111");
		Player.SetMouse(new Vector3(0, -6, 0), true);
		Do("wait 0.1");
		// Dragging to (-5.5, -3) aims steeply left, so the line reflects off the wall in three
		// segments with a total length over 20.
		Player.SetMouse(new Vector3(-5.5f, -3, 0), true);
		Do("wait 0.1");
		ShootRay[] rays = Object.FindObjectsOfType<ShootRay>();
		Assert.Equal(3, rays.Length);
		Assert.True(rays.Sum(r => r.length) > 20);
	}

	[Fact]
	public void Stage_clear_drops_the_rest_settles_the_steps_and_starts_the_next_stage()
	{
		Boot();
		Play();
		// Lowering the target to PopThree's 60 points makes that single shot clear the stage.
		Game.targetScore = 60;
		PopThree();
		Wait(6);
		Assert.Equal(2, Game.stage);
		// Each of the 29 steps left is settled at 50 points: 60 + 1450 = 1510.
		Assert.Equal(60 + 50 * 29, Game.score);
		LevelInfo level = SingletonAuto<GameData>.Instance.GetLevel(2);
		// The next target is added to the current score, and the steps are reset to the new
		// level's ball count.
		Assert.Equal(Game.score + level.TargetScore, Game.targetScore);
		Assert.Equal(level.BallNums, Game.steps);
	}

	[Fact]
	public void Out_of_balls_alerts_and_shops_without_stars_and_revives_with_ten()
	{
		Boot();
		// This leaves 5 stars, half the 10 a revive costs, as the end of the test shows.
		User.ConsumeStars(15);
		Play();
		Lay("11111111111");
		Game.steps = 1;
		Load(2);
		// A 2 placed beside the 1s pops nothing and uses the last step, which opens the
		// buy-more-balls offer with a countdown of 1 to 4.
		ShootAt(3, 1);
		Assert.True(Active("BuyMoreBalls"));
		Assert.InRange(int.Parse(Text("TextMesh_countdown")), 1, 4);
		Do("tap BuyMoreBalls/Button_close");
		Assert.True(Active("Settle"));
		Wait(6);
		// Closing the offer leads to Settle, and the game over is logged exactly once.
		Assert.Single(FlurryAgent.Instance.events, "GAME_OVER");
		Do("tap Button_playagain");
		Do("tap Button_ok");
		if (Active("Frame_BigSale")) Do("tap Button_no");
		Wait(4);
		Lay("11111111111");
		Game.steps = 1;
		Load(2);
		ShootAt(3, 1);
		Do("tap BuyMoreBalls/Button_buy");
		// With 5 stars the revive fails, and reply 1 goes to the shop.
		Assert.Contains("Stars not enough", Player.alerts[0][1]);
		Do("reply 1");
		Assert.True(Active("Shop"));
		Do("tap Shop/Button_close");
		User.BonusStars(5);
		Do("tap BuyMoreBalls/Button_buy");
		// With 10 stars the revive succeeds: 10 steps, no stars left and the offer closed.
		Assert.Equal(10, Game.steps);
		Assert.Equal(0, User.stars);
		Assert.False(Active("BuyMoreBalls"));
	}

	[Fact]
	public void Game_over_pays_coins_and_exp_keeps_scores_and_settles()
	{
		Boot();
		Play();
		Game.steps = 1;
		PopThree();
		Wait(6);
		Assert.True(Active("Settle"));
		// 60 * 1.01 = 60.6, which rounds to 61. The coins are 30 + 61 / 400 = 30.15, which rounds
		// to 30.
		int adjusted = Mathf.RoundToInt(60 * 1.01f), coins = Mathf.RoundToInt(30 + adjusted / 400f);
		Assert.Equal(coins, User.coins);
		Assert.Equal(adjusted, User.highscore);
		Assert.Equal(2, User.level);
		// The game center is not signed in, so the score waits in its pool.
		Assert.Equal(adjusted, SingletonAuto<GameCenter>.Instance.GetPoolScore("score").score);
		Assert.Contains("GAME_OVER", FlurryAgent.Instance.events);
		Assert.Equal(adjusted, Singleton<FacebookTournament>.Instance.data.weekScore);
		Wait(6);
		Assert.Equal(adjusted.ToString(), Text("TextMesh_settlescore"));
		Assert.Equal(coins.ToString(), Text("TextMesh_earncoin"));
		// Double coins without the purchase pays nothing more.
		Do("tap Button_doublecoin");
		Assert.Equal(coins, User.coins);
		Do("tap Button_share");
		Assert.Contains("[share] Wooow, I've got my score at " + adjusted, output.ToString());
		Do("tap Button_playagain");
		Assert.True(Active("Frame_ChooseBoost"));
		Assert.False(Active("GameController"));
	}

	[Fact]
	public void Boosts_load_put_back_collect_and_clear_the_board()
	{
		Boot();
		User.BonusStars(100);
		User.IncExp(2000);
		Play(4);
		Assert.Equal("2", Text("ActiveBoost4/NL_num"));
		// A tap loads a bomb and takes one from the count, and a second tap puts it back.
		Do("tap ActiveBoost4");
		Assert.Equal(BallCategory.BombBall, Shooter.ball.category);
		Assert.Equal("1", Text("ActiveBoost4/NL_num"));
		Do("tap ActiveBoost4");
		Assert.Equal(BallCategory.NormalBall, Shooter.ball.category);
		Assert.Equal("2", Text("ActiveBoost4/NL_num"));
		// While the fired ball is in flight, a tap loads nothing and the count stays at 2.
		Do("shoot 0 5");
		Do("tap ActiveBoost4");
		Assert.Equal("2", Text("ActiveBoost4/NL_num"));
		Wait(2);
		Lay("11111111111", "2222222222", "33333333333");
		Do("tap ActiveBoost4");
		ShootAt(5, 3);
		Assert.Equal("11111111111", Row(0));
		// The bomb, shot below row 2, removes two of that row's eleven 3s and leaves the top row
		// whole.
		Assert.Equal(9, Row(2).Count(c => c == '3'));

		Do("tap Button_pause");
		Do("tap Button_back");
		Do("reply 1");
		// After leaving to the menu, the game is started directly with boosts 8 and 9, without the
		// chooser.
		Singleton<GameController>.Instance.StartGame(new[] { 8, 9 });
		Wait(4);
		// With the bomb rate at 1, the cleared spawner refills with bombs, which feed the boost 4
		// count. The rate is then reset to 0.
		Game.stageInfo.BombBall = 1;
		Singleton<ShootSpawner>.Instance.Clear();
		Singleton<GameController>.Instance.SendMessage("PreShoot");
		Wait(2);
		Game.stageInfo.BombBall = 0;
		Wait(1);
		Assert.True(int.Parse(Text("ActiveBoost4/NL_num")) >= 1);
		Ball[] before = Board.balls.SelectMany(r => r).Where(b => b != null).ToArray();
		Do("tap ActiveBoost8");
		Wait(4);
		Assert.Equal("0", Text("ActiveBoost8/NL_num"));
		// Boost 8 replaces the whole board, so no ball that was there before remains.
		Assert.DoesNotContain(Board.balls.SelectMany(r => r), b => b != null && before.Contains(b));
	}

	[Fact]
	public void Popping_shots_fill_the_power_bar_and_the_EX_ball_loads_on_a_tap()
	{
		Boot();
		Play();
		PopThree();
		// One popping shot lights only the first segment of the power bar.
		Assert.True(Active("Sprite_power1") && !Active("Sprite_power2"));
		for (int i = 0; i < 5; i++) Singleton<Mgr_Power>.Instance.Hit();
		Assert.NotNull(Singleton<Mgr_Power>.Instance.exBall);
		Do("tap Button_exball");
		Wait(1);
		Assert.Equal(BallCategory.EXBall, Shooter.ball.category);
		Assert.False(Active("Sprite_power1"));
	}

	[Fact]
	public void Pause_toggles_sound_and_music_shows_help_and_goes_back_to_menu()
	{
		Boot();
		Play();
		Do("tap Button_pause");
		// A shot while paused is ignored, so the steps stay at 30.
		Do("shoot 0 5");
		Wait(2);
		Assert.Equal("30", Text("NL_steps"));
		Do("tap Pause/Button_sound");
		Do("tap Pause/Button_music");
		Assert.Equal("Sound Off", Text("TextMesh_sound"));
		int played = MasterAudio.played.Count;
		MasterAudio.PlaySound("se-shoot");
		// With sound off, playing an effect adds nothing to the played list.
		Assert.Equal(played, MasterAudio.played.Count);
		Assert.True(MasterAudio.PlaylistsMuted);
		Do("tap Pause/Button_help");
		Assert.Equal("How to play", Text("help/TextMesh_help"));
		Do("tap Button_helpclose");
		Do("tap Button_back");
		// Reply 0 cancels leaving and keeps the pause, while reply 1 confirms it.
		Do("reply 0");
		Assert.True(Active("Pause"));
		Do("tap Button_back");
		Do("reply 1");
		Assert.True(Active("Base") && !Active("GameController") && !Active("Pause"));
		// Both sound settings are saved and are still set after a restart.
		Restart();
		Assert.False(User.soundOn);
		Assert.True(MasterAudio.PlaylistsMuted);
	}

	[Fact]
	public void Settings_log_in_and_out_of_Facebook_and_sign_in_for_the_leaderboard()
	{
		Boot();
		Do("tap Button_setting");
		Assert.Equal("Login Facebook for 50 stars", Text("TextMesh_facebookdetail"));
		Do("tap Setting/Button_facebook");
		// The first login pays 50 stars (20 to 70), but logging out and back in pays nothing more.
		Assert.Equal(70, User.stars);
		Assert.Equal("Logout Facebook", Text("TextMesh_facebookdetail"));
		Do("tap Setting/Button_facebook");
		Assert.Equal("Login Facebook", Text("TextMesh_facebookdetail"));
		Do("tap Setting/Button_facebook");
		Assert.Equal(70, User.stars);
		Do("tap Setting/Button_leaderboard");
		Assert.Contains("Sign in with Google", Player.alerts[0][1]);
		Do("reply 0");
		Wait(0.5f);
		// Reply 0 accepts the sign-in alert, and once signed in, achievements open with no alert.
		Assert.True(GameCenter.logined);
		Do("tap Setting/Button_achievement");
		Assert.Empty(Player.alerts);
	}

	[Fact]
	public void Shop_upgrades_a_boost_with_coins_up_to_level_six()
	{
		Boot();
		Do("tap Button_shop");
		Do("tap Upgrade4");
		Do("tap Upgrade4/Button_buy");
		Assert.Contains("Not enough coins", output.ToString());
		User.BonusCoins(20000);
		Do("tap Upgrade4/Button_buy");
		Assert.Equal(1, User.GetBoostLevel(4));
		// The first upgrade costs 300, and the next one is priced at 600.
		Assert.Equal(19700, User.coins);
		Assert.Equal("600", Text("Upgrade4/TextMesh_price"));
		Do("tap Upgrade5");
		Assert.False(Active("Upgrade4/Button_buy"));
		Assert.True(Active("Upgrade5/Button_buy"));
		Do("tap Upgrade4");
		for (int i = 0; i < 5; i++) Do("tap Upgrade4/Button_buy");
		Assert.Equal(6, User.GetBoostLevel(4));
		// Levels 1 to 6 cost 300, 600, 1200, 2400, 4800 and 9600, which is 18900 in all; at level
		// 6 no buy button remains.
		Assert.Equal(20000 - 18900, User.coins);
		Assert.False(Active("Button_buy"));
	}

	[Fact]
	public void Weekly_record_ranks_fake_friends_offline_and_awards_a_friends_plays()
	{
		Boot();
		// Offline, the record still shows five rows, the player among them, along with the time
		// left in the week.
		Assert.Equal(5, Enumerable.Range(1, 5).Count(i => Active("WeekRecord" + i)));
		Assert.Contains("You", Enumerable.Range(1, 5).Select(i => Text("WeekRecord" + i + "/TextMesh_name")));
		Assert.Contains("left", Text("TextMesh_lefttime"));
		FB.API("/2000002/scores", Facebook.HttpMethod.POST, r => { }, new Dictionary<string, string> { { "score", "900" } });
		// Friend 2000002 gets a score of 900 and 3 plays before login. Those plays become the
		// baseline, which is why progress reads 0/10.
		Plays("2000002", 3);
		FacebookLogin();
		Wait(1);
		Assert.Equal("2000002", Text("WeekRecord1/TextMesh_name"));
		Assert.Equal("0/10", Text("TextMesh_awardProgress"));
		// 13 plays are 10 above the baseline, which earns the 500-coin award after the wait of
		// over a minute.
		Plays("2000002", 13);
		Wait(61);
		Do("tap WeekRecord1/Button_award");
		Assert.Equal(500, User.coins);
	}

	static void Plays(string user, int plays)
	{
		// Sets a user's play count on the game server and blocks until the POST completes.
		string url = Object.FindObjectOfType<LanroroClient>().server + "/facebook/update_plays";
		new HttpClient().PostAsync(url, new StringContent("{\"userId\":\"" + user + "\",\"plays\":" + plays + "}", Encoding.UTF8)).Wait();
	}

	[Fact]
	public void Offer_wall_shows_turns_earned_points_into_stars_and_hides_where_it_cannot_show()
	{
		Boot();
		Do("tap Button_offerwall");
		Assert.Contains("offer wall opens", output.ToString());
		Assert.Equal(20, User.stars);
		TapjoyPlugin.points = 30;
		Do("tap Button_offerwall");
		// Opening the wall with no points leaves 20 stars, and 30 earned points then become 30
		// more stars.
		Assert.Equal(50, User.stars);
		OfferWallPluginNone.Register();
		Application.LoadLevel(1);
		Wait(0.5f);
		// With the none plugin registered, reloading scene 1 hides the button.
		Assert.False(Active("Button_offerwall"));
	}

	[Fact]
	public void Game_center_pools_scores_until_signed_in_then_flushes_them()
	{
		Boot();
		SingletonAuto<GameCenter>.Instance.ReportAscScore("score", 500);
		SingletonAuto<GameCenter>.Instance.ReportAscScore("score", 300);
		Assert.False(Social.scores.ContainsKey("CgkI_bps_leaderboard_score"));
		SignIn();
		// Signing in sends the higher pooled score, 500, and empties the pool.
		Assert.Equal(500, Social.scores["CgkI_bps_leaderboard_score"]);
		Assert.Empty(GameCenter.poolFile.content.scores);
	}

	[Fact]
	public void Facebook_login_syncs_plays_with_the_game_server_and_posts_scores()
	{
		Boot();
		FacebookLogin();
		Wait(1);
		Assert.Equal(FB.UserId, Singleton<FacebookTournament>.Instance.data.userId);
		Play();
		Game.steps = 1;
		Load(2);
		// The only step goes on a shot that pops nothing, which ends the game and counts one local
		// play.
		ShootAt(3, 1);
		Wait(6);
		Assert.Equal(1, Singleton<FacebookTournament>.Instance.data.localPlays);
		string url = Object.FindObjectOfType<LanroroClient>().server + "/facebook/query_plays";
		string plays = new HttpClient().PostAsync(url, new StringContent("{\"ids\":[\"" + FB.UserId + "\"]}")).Result.Content.ReadAsStringAsync().Result;
		// The game server must hold the same single play for this user.
		Assert.Equal("{\"" + FB.UserId + "\":1}", plays);
		Assert.Equal(FB.UserId, SingletonAuto<FacebookManager>.Instance.friendScores[0].id);
	}

	[Fact]
	public void Saved_data_survives_a_restart()
	{
		Boot();
		FB.API("/2000002/scores", Facebook.HttpMethod.POST, r => { }, new Dictionary<string, string> { { "score", "900" } });
		FacebookLogin();
		Play();
		Game.steps = 1;
		PopThree();
		Wait(6);
		int coins = User.coins, stars = User.stars;
		Restart();
		// Coins, stars, level 2, the 61 high score and the week score all come back from saved
		// data.
		Assert.Equal(new[] { coins, stars, 2, 61 }, new[] { User.coins, User.stars, User.level, User.highscore });
		Assert.Equal(61, SingletonAuto<GameCenter>.Instance.GetPoolScore("score").score);
		Assert.Equal(61, Singleton<FacebookTournament>.Instance.data.weekScore);
		Assert.Equal(coins.ToString(), Text("Base/NL_coin"));
		Play();
		Game.steps = 1;
		Lay("11111111111", "22", "33");
		Load(2);
		ShootAt(2, 1);
		Wait(12);
		Do("tap Button_close");
		// Friend 2000002 ranks first with 900, followed by the player with a week score of 92,
		// which has replaced the earlier 61.
		Assert.Equal("2000002 900 You 92", string.Join(" ", new[] { 1, 2 }.SelectMany(i => new[] { Text("WeekRecord" + i + "/TextMesh_name"), Text("WeekRecord" + i + "/TextMesh_score") })));
	}

	[Fact]
	public void Texts_follow_the_system_language()
	{
		// The culture is set before Boot so the boot picks Chinese, and Dispose restores it.
		CultureInfo.CurrentUICulture = new CultureInfo("zh-CN");
		Boot();
		Assert.Equal(SystemLanguage.Chinese, SingletonAuto<LocalizationManager>.Instance.currentLanguage);
		Assert.Equal("泡泡小狗", Text("Base/TextMesh_title"));
		Assert.Equal("音效开", LocalizationManager.Localize("Sound On"));
	}

	[Fact]
	public void Escape_pauses_the_game_and_asks_before_quitting_from_the_menu()
	{
		Boot();
		Do("key escape");
		// On the menu, escape asks to quit, and reply 1 declines.
		Do("reply 1");
		Assert.False(Player.quit);
		Play();
		Do("key escape");
		Assert.True(Active("Pause"));
		Do("tap Button_back");
		Do("reply 1");
		Do("key escape");
		// Back on the menu, escape shows the Quit? alert, and reply 0 quits.
		Assert.Equal("Quit?", Player.alerts[0][0]);
		Do("reply 0");
		Assert.True(Player.quit);
	}

	[Fact]
	public void More_games_rate_and_restore_reach_their_services()
	{
		Boot();
		Do("tap Button_moregames");
		Assert.Contains("[chartboost] more games", output.ToString());
		User.Review();
		Assert.Contains("RateApp", output.ToString());
		Do("pause");
		Do("resume");
		// The review request opens the rate page, and coming back from the pause afterwards grants
		// 50 stars: 20 to 70.
		Assert.Equal(70, User.stars);
		bool failed = false;
		StoreRestoreTransaction.NewTransaction(null, e => failed = true);
		Assert.True(failed);
		Assert.Contains("Restore Transactions Failed", output.ToString());
	}

	[Fact]
	public void Test_scene_starts_a_game_at_once()
	{
		// The Test argument boots into scene 2, which starts stage 1 without the menu.
		Boot("Test");
		Wait(4);
		Assert.Equal(2, Application.loadedLevel);
		Assert.False(Active("Menu"));
		Assert.Equal(1, Game.stage);
		Assert.True(Board.ballCounts.Sum() > 0 && Shooter.ball != null);
	}
}
