/*
 * Checks the rules beneath the jobs by calling the game's singletons and helpers directly, with
 * small setups after Boot instead of long play through menus. Values are read back from user data,
 * the store, the game center pools, the tournament and saved files, and a few tests still play a
 * shot through the harness. The client test runs a local HTTP listener on a free port and checks
 * the token and signature of each queued request. The serialization test needs no boot at all.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Lanroro;
using UnityEngine;
using Xunit;

// The rules the jobs rest on: game, user data, store and billing, game center, tournament, client, files, texts, configs.
public class RuleTests : GameTest
{
	[Fact]
	public void Stage_progress_revive_and_level_bonus()
	{
		Boot();
		User.IncExp(2000);
		Play();
		// A score halfway through the stage's own target span gives 0.5, and above the target the
		// progress stops at 1.
		Game.score = Game.targetScore - Game.stageInfo.TargetScore / 2;
		Assert.Equal(0.5f, Game.GetStageProgress(), 3);
		Game.score = Game.targetScore + 10;
		Assert.Equal(1f, Game.GetStageProgress());
		Game.steps = 0;
		Game.Revive();
		Assert.Equal("10", Text("HUD/NL_steps"));
		// A revive from 0 steps gives 10, and level 6 from the 2000 exp gives a level bonus of
		// 0.06.
		Assert.Equal(0.06f, Game.GetLevelBonus(), 3);
	}

	[Fact]
	public void Upgrades_raise_the_special_ball_rates_of_each_stage()
	{
		Boot();
		User.BonusCoins(1000);
		Assert.True(User.UpgradeBoost(4));
		Play();
		LevelInfo level = SingletonAuto<GameData>.Instance.GetLevel(1);
		// After one upgrade of boost 4, costing 300 of the 1000 coins, the stage's bomb rate is
		// the level's rate times 1.2, while the bonus rate stays as the level sets it.
		Assert.Equal(level.BombBall * 1.2f, Game.stageInfo.BombBall, 4);
		Assert.Equal(level.BonusBall, Game.stageInfo.BonusBall, 4);
	}

	[Fact]
	public void Exp_can_climb_several_levels_at_once()
	{
		Boot();
		User.IncExp(2000);
		// 2000 exp climbs to level 6 with 330 left over, and the percentage is that remainder over
		// the exp the current level needs.
		Assert.Equal(6, User.level);
		Assert.Equal(330, User.exp);
		Assert.Equal(330f / User.GetUpgradeExp(), User.GetLevelPercentage(), 4);
	}

	[Fact]
	public void Upgrades_cost_more_each_level_and_stop_at_the_last()
	{
		Boot();
		User.BonusCoins(20000);
		List<int> prices = new List<int>();
		// int.MaxValue marks that no further upgrade exists, which ends the loop.
		while (User.GetBoostUpgradeCoins(5) != int.MaxValue)
		{
			prices.Add(User.GetBoostUpgradeCoins(5));
			Assert.True(User.UpgradeBoost(5));
		}
		// Prices double at each level, and the six buys cost 18900, leaving 1100 of the 20000.
		Assert.Equal(new[] { 300, 600, 1200, 2400, 4800, 9600 }, prices);
		Assert.False(User.UpgradeBoost(5));
		Assert.Equal(20000 - 18900, User.coins);
	}

	[Fact]
	public void Spending_more_than_is_owned_changes_nothing()
	{
		Boot();
		// A new user has no coins and 20 stars. A failed spend changes nothing, while spending
		// exactly all 20 is allowed.
		Assert.False(User.ConsumeCoins(1));
		Assert.False(User.ConsumeStars(21));
		Assert.Equal(20, User.stars);
		Assert.True(User.ConsumeStars(20));
		Assert.Equal(0, User.stars);
	}

	[Fact]
	public void Store_counts_products_and_knows_what_was_bought()
	{
		Boot();
		StoreManager store = SingletonAuto<StoreManager>.Instance;
		store.BonuseProduct("Coins", 5);
		Assert.False(store.CanConsumeProduct("Coins", 6));
		Assert.False(store.ConsumeProduct("Coins", 6));
		Assert.True(store.ConsumeProduct("Coins", 5));
		Assert.Equal(0, store.GetProductCount("Coins"));
		Assert.False(store.IsPurchased("shooter.doublegold"));
		// Restoring the same product twice still counts it only once.
		store.SendMessage("OnRestored", "[\"shooter.doublegold\"]");
		store.SendMessage("OnRestored", "[\"shooter.doublegold\"]");
		Assert.Equal(1, store.GetProductCount("shooter.doublegold"));
	}

	[Fact]
	public void Double_coins_pay_once_the_billing_account_pays()
	{
		Boot();
		StoreGooglePlay.signedIn = true;
		Play();
		Game.steps = 1;
		PopThree();
		Wait(12);
		Do("tap Button_doublecoin");
		Assert.True(SingletonAuto<StoreManager>.Instance.IsPurchased("shooter.doublegold"));
		// With the billing account marked signed in, the doubling is bought. The first game over's
		// 30 coins become 60, and the next game over pays 2 * 30 more.
		Assert.Equal(60, User.coins);
		Do("tap Button_playagain");
		Do("tap Button_ok");
		Do("tap Button_no");
		Wait(4);
		Game.steps = 1;
		Load(2);
		ShootAt(3, 2);
		Wait(6);
		Assert.Equal(60 + 2 * 30, User.coins);
	}

	[Fact]
	public void Failed_reports_wait_in_the_delay_pool_and_merge_back_when_signed_in()
	{
		Boot();
		GameCenter center = SingletonAuto<GameCenter>.Instance;
		center.ReportAscScore("score", 40);
		GameCenter.reporting = 1;
		center.SendMessage("OnScoreReportFailed", new Dictionary<string, object> { { "id", "CgkI_bps_leaderboard_score" }, { "score", 70 }, { "asc", true } });
		// With one report counted as in flight, the failed report of 70 goes to the delay pool
		// file.
		Assert.Equal(70, new FastSecurityFile<GameCenterPool>("gcdelaypool_1.2.bin").content.scores.Single().score);
		SignIn();
		// Signing in sends the higher 70 over the pooled 40 and empties both pools.
		Assert.Equal(70, Social.scores["CgkI_bps_leaderboard_score"]);
		Assert.Empty(GameCenter.delayPoolFile.content.scores);
		Assert.Empty(GameCenter.poolFile.content.scores);
	}

	[Fact]
	public void A_new_week_clears_the_week_score()
	{
		Boot();
		FacebookTournament tournament = Singleton<FacebookTournament>.Instance;
		tournament.CommitScore(5000);
		Assert.Equal(5000, tournament.data.weekScore);
		tournament.data.nextWeekTime = DateTime.UtcNow.AddSeconds(-1);
		// A week end in the past makes LeftTime start a new week, which clears the week score and
		// leaves at most seven days.
		TimeSpan left = tournament.LeftTime();
		Assert.Equal(0, tournament.data.weekScore);
		Assert.InRange(left.TotalDays, 0, 7);
	}

	[Fact]
	public void Fake_friends_score_around_the_week_score_and_rank_with_me()
	{
		Boot();
		FacebookTournament tournament = Singleton<FacebookTournament>.Instance;
		tournament.data.weekScore = 100000;
		tournament.data.fakeDate = DateTime.MinValue;
		// With the fake date at its minimum, the fake records are rebuilt against a week score of
		// 100000: Tom at 110% to 130%, Lily at 50% to 150%, Me exactly, all sorted by score.
		tournament.UpdateFakeFriends();
		FacebookScoreRecord[] records = tournament.data.fakeFriendRecords;
		Assert.InRange(records.Single(r => r.name == "Tom").score, 110000, 130000);
		Assert.InRange(records.Single(r => r.name == "Lily").score, 50000, 150000);
		Assert.Equal(100000, records.Single(r => r.name == "Me").score);
		Assert.Equal(records.OrderByDescending(r => r.score).Select(r => r.name), records.Select(r => r.name));
	}

	[Fact]
	public void Awards_need_ten_new_plays_then_thirty()
	{
		Boot();
		FacebookTournament tournament = Singleton<FacebookTournament>.Instance;
		tournament.data.initTimes["f"] = 5;
		tournament.data.playTimes["f"] = 14;
		Assert.False(tournament.CanAward("f"));
		// Plays count from the init value: 14 - 5 = 9 of 10 gives 0.9, and 15 - 5 = 10 allows the
		// award.
		Assert.Equal(0.9f, tournament.GetAwardPercent("f"), 3);
		tournament.data.playTimes["f"] = 15;
		tournament.Award("f");
		Assert.Equal(500, User.coins);
		// The award pays 500 coins, restarts the count and raises the next target to 30, so a
		// second award at once pays nothing.
		Assert.Equal(0, tournament.GetPlayTimes("f"));
		Assert.Equal(30, tournament.GetAwardTarget("f"));
		tournament.Award("f");
		Assert.Equal(500, User.coins);
	}

	[Fact]
	public void Client_signs_with_the_last_token_retries_errors_and_drops_the_queue_without_a_token()
	{
		Boot();
		// Binding port 0 obtains a free port, which is then released so that the first request to
		// it finds no server.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		LanroroClient client = Singleton<LanroroClient>.Instance;
		client.server = url;
		bool done = false;
		ClientRequest first = new ClientRequest();
		first.url = "/a";
		first.onDone += www => done = true;
		client.EnqueueRequest(first);
		Wait(1);
		HttpListener server = new HttpListener();
		server.Prefixes.Add(url + "/");
		server.Start();
		List<Dictionary<string, object>> bodies = new List<Dictionary<string, object>>();
		// The listener answers three requests in order: a 500 with a token, a 200 with a new
		// token, and a 200 with none.
		string[][] answers = { new[] { "500", "0a0b", "0102" }, new[] { "200", "ff00", "1020" }, new[] { "200", null, null } };
		new Thread(() => {
			foreach (string[] answer in answers)
			{
				HttpListenerContext context = server.GetContext();
				lock (bodies) bodies.Add((Dictionary<string, object>)MiniJSON.Json.Deserialize(new StreamReader(context.Request.InputStream).ReadToEnd()));
				context.Response.StatusCode = int.Parse(answer[0]);
				if (answer[1] != null) { context.Response.Headers["N_TOKEN"] = answer[1]; context.Response.Headers["N_SECRET"] = answer[2]; }
				context.Response.Close();
			}
		}).Start();
		Wait(3);
		Wait(3);
		Assert.True(done);
		client.EnqueueRequest(new ClientRequest { url = "/b" });
		client.EnqueueRequest(new ClientRequest { url = "/c" });
		Wait(1);
		server.Stop();
		// Only three requests arrive: /b is sent with the last token, and /c is dropped after the
		// answer that carried no token.
		Assert.Equal(3, bodies.Count);
		Assert.Equal(new object[] { "", "" }, new[] { bodies[0]["n_token"], bodies[0]["n_sign"] });
		// Each request after the first uses the token and secret from the previous answer, even
		// when that answer was the 500.
		Assert.Equal(new object[] { "0a0b", Sign("0a0b", "0102") }, new[] { bodies[1]["n_token"], bodies[1]["n_sign"] });
		Assert.Equal(new object[] { "ff00", Sign("ff00", "1020") }, new[] { bodies[2]["n_token"], bodies[2]["n_sign"] });
	}

	/// <summary>
	/// For each hex byte, XORs the token byte with the secret byte at the same place and with
	/// Common.secret at the secret byte's value, then writes two hex digits. Token and secret must
	/// be hex strings of the same even length.
	/// </summary>
	static string Sign(string token, string secret)
	{
		StringBuilder sign = new StringBuilder();
		for (int i = 0; i < token.Length; i += 2)
		{
			int t = Convert.ToInt32(token.Substring(i, 2), 16), s = Convert.ToInt32(secret.Substring(i, 2), 16);
			sign.Append((t ^ s ^ Common.secret[s]).ToString("x2"));
		}
		return sign.ToString();
	}

	[Fact]
	public void Saved_files_and_json_round_trip()
	{
		UserInfo info = new UserInfo();
		info.boostLevels[4] = 3;
		info.boosts.Add(7);
		UserInfo back = (UserInfo)EasySerializer.DeserializeObject(EasySerializer.SerializeObject(info));
		Assert.Equal(3, back.boostLevels[4]);
		Assert.Equal(7, back.boosts.Single());
		GameCenterPool pool = new GameCenterPool { scores = new Queue<ScoreRecord>(new[] { new ScoreRecord { id = "score", score = 9 } }) };
		Assert.Equal(9, ((GameCenterPool)EasySerializer.DeserializeObject(EasySerializer.SerializeObject(pool))).scores.Peek().score);
		// The boards resource has rows 11 balls wide, the same width as the rows Lay is given.
		byte[][][] boards = Common.GetResourceFile<byte[][][]>("boards");
		Assert.Equal(11, boards[0][0].Length);
		FacebookScoreResult result = new FacebookScoreResult { data = new List<FacebookScore> { new FacebookScore { score = 12, user = new FacebookUser { id = "1", name = "A" } } } };
		string json = SerializeUtils.SerializeObjectToJson(result, FacebookScoreResult.ToDict);
		FacebookScoreResult read = SerializeUtils.DeserializeObjectFromJson<FacebookScoreResult>(json, FacebookScoreResult.FromDict);
		Assert.Equal("A", read.data[0].user.name);
		Assert.Equal(12, read.data[0].score);
		byte[] secret = Common.Encrypt("week 1", Common.secret);
		Assert.NotEqual(Encoding.UTF8.GetBytes("week 1"), secret);
		Assert.Equal("week 1", Common.Decrypt(secret, Common.secret));
	}

	[Fact]
	public void Texts_fall_back_from_the_mobile_text_to_the_text_to_the_key_and_to_English()
	{
		CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
		Boot();
		// French has no texts, so English is chosen. Keys map to their texts, and a key with no
		// text returns itself.
		Assert.Equal(SystemLanguage.English, SingletonAuto<LocalizationManager>.Instance.currentLanguage);
		Assert.Equal("How to play", LocalizationManager.Localize("Help"));
		Assert.Equal("Quit?", LocalizationManager.Localize("Confirm Exit?"));
		Assert.Equal("Sound On", LocalizationManager.Localize("Sound On"));
		SingletonAuto<LocalizationManager>.Instance.currentLanguage = SystemLanguage.French;
		// With French forced, Help returns the key itself.
		Assert.Equal("Help", LocalizationManager.Localize("Help"));
	}

	[Fact]
	public void Configs_come_from_saved_data_before_resources_and_quit_without_either()
	{
		Boot();
		Common.SavePersistFile("share_1.0", "{\"plugin\":\"Lanroro.SharePluginAndroid\",\"app_id\":\"x\",\"share_link\":\"https://saved\"}");
		// A saved config is used when readFormPersist is set, and the resource otherwise. A config
		// found in neither place makes the game quit.
		Assert.Equal("https://saved", Share("share_1.0", true)["share_link"]);
		Assert.Contains("play.google.com", (string)Share("share_1.0", false)["share_link"]);
		Share("share_0.9", true);
		Assert.True(Player.quit);
	}

	static Dictionary<string, object> Share(string config, bool saved)
	{
		// The component is added while its object is inactive, so Unity defers its Awake until
		// activation, after configName and readFormPersist are set.
		GameObject go = new GameObject("Config");
		go.SetActive(false);
		ShareManager share = go.AddComponent<ShareManager>();
		share.configName = config;
		share.readFormPersist = saved;
		go.SetActive(true);
		return share.content;
	}
}
