/*
 * Keeps player progress in a UserInfo saved to userdata.bin, while coins, stars and one-time
 * markers are product counts held by StoreManager. Spending and granting currency goes through
 * StoreManager and raises the static change events. Experience raises the level, boosts unlock by
 * level and upgrade with coins, and progress is reported to GameCenter achievements. The class
 * also grants one-off star rewards for first launch, first Facebook login and app review, and
 * applies sound settings to MasterAudio.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Lanroro;

[Serializable]
public class UserInfo
{
	public int level;
	public int exp;
	public int highscore;
	
	public bool reviewed;
	public bool reviewing;
	
	public int earnedCoins;
	
	public List<int> boosts;
	public Dictionary<int, int> boostLevels;

	public bool soundOn = true;
	public bool musicOn = true;

	/// <summary>
	/// Defaults for a new save. Awake also replaces null collections after loading, in case a
	/// stored save lacks them.
	/// </summary>
	public UserInfo ()
	{
		level = 1;
		boosts = new List<int>();
		boostLevels = new Dictionary<int, int>();
	}
}

public class UserData :SingletonAuto<UserData> 
{
	/// <summary>
	/// Static, so subscribers do not depend on an instance. They are raised after currency changes
	/// here and after StoreManager purchases.
	/// </summary>
	public static Action onCoinsChanged;
	public static Action onStarsChanged;
	public static Action onExpChanged;
	
	
	FastSecurityFile<UserInfo> file;
	UserInfo info;

	

	/// <summary>
	/// Resolved on first use rather than in Awake.
	/// </summary>
	public GameData gameData {
		get{
			if (_gameData == null){
				_gameData = SingletonAuto<GameData>.Instance;
			}
			
			return _gameData;
		}
	}

	GameData _gameData;


	public int level {
		get {
			return info.level;
		}
	}

	
	public int exp {
		get {
			return info.exp;
		}
	}
	
	
	public bool soundOn {
		get {
			return info.soundOn;
		}
	}
	
	/// <summary>
	/// Reads the musicOn flag that SetMusicOn writes.
	/// </summary>
	public bool challengeOn {
		get {
			return info.musicOn;
		}
	}
	
	public float levelCompletionRate {
		get {
			return GetLevelPercentage();
		}
	}
	
	
	/// <summary>
	/// Coins and stars are not stored in UserInfo; they come from StoreManager product counts.
	/// </summary>
	public int coins {
		get {
			return StoreManager.Instance.GetProductCount ("Coins");
		}
	}
	
	public int stars {
		get {
			return StoreManager.Instance.GetProductCount ("Stars");
		}
	}
	
	public int highscore {
		get {
			return info.highscore;
		}
	}
	
	
	/// <summary>
	/// Stored as a 'Facebook' product count. Setting false has no effect, so once true it stays
	/// true.
	/// </summary>
	public bool everLoginedFacebook {
		
		get{
			return StoreManager.Instance.GetProductCount ("Facebook") > 0;
		}
		
		set {
			if (value) {
				StoreManager.Instance.BonuseProduct ("Facebook", 1);
			}
		}
	}

	
	void Awake()
	{
		// First-run grant of 20 stars, guarded by the 'first_stars' marker product.
		if ( StoreManager.Instance.GetProductCount("first_stars") == 0)
		{
			StoreManager.Instance.BonuseProduct("Stars",20);
            StoreManager.Instance.BonuseProduct("first_stars", 1);
		}

		file = new FastSecurityFile<UserInfo>("userdata.bin");
		StoreManager.onPurchased += (key)=>{
			MasterAudio.PlaySound("se-pay");
			if (UserData.onStarsChanged != null){
				UserData.onStarsChanged();
			}
			if (UserData.onCoinsChanged != null){
				UserData.onCoinsChanged();
			}
		};
		// info must be set before RefreshSoundStatus and OnRateDone below, because both read it.
		info = file.content;
		if (info.boosts == null){
			info.boosts = new List<int>();
		}
		if (info.boostLevels == null){
			info.boostLevels = new Dictionary<int, int>();
		}
		
		
		// The 50-star bonus is given only on the first successful login, tracked by
		// everLoginedFacebook.
		FacebookManager.onFacebookLogined += (obj)=>{
			if (obj){
				if (!everLoginedFacebook){
					everLoginedFacebook = true;
					BonusStars(50);
				}
			}
		};

		RefreshSoundStatus();
		
		// Grants a pending review reward if the app stopped while a review was in progress.
		OnRateDone();

		OfferWallManager.onOfferWallEarned += (stars)=>{
			BonusStars (stars);
		};
	}
	
	public void Save()
	{
		file.Save();
	}
	
	public void SetSoundOn(bool b)
	{
		info.soundOn = b;
		Save();
		RefreshSoundStatus();
	}
	
	public void SetMusicOn(bool b)
	{
		info.musicOn = b;
		Save();

		RefreshSoundStatus();

	}
	
	public void RefreshSoundStatus()
	{
		MasterAudio.PlaylistsMuted = !info.musicOn;
		if (info.soundOn){
			MasterAudio.UnmuteBus("sfx");
		}else{
			MasterAudio.MuteBus("sfx");
		}
	}
	
	
	/// <summary>
	/// Picks at random among big-sale boosts the player's level has reached; returns null when none
	/// qualify.
	/// </summary>
	public BoostDesc GetBigSalesBoost()
	{
		List<BoostDesc> list = new List<BoostDesc>();
		foreach (BoostDesc desc in  gameData.data.boosts){
			if (desc.Level > 0 && level >= desc.Level && desc.bigSales){
				list.Add (desc);
			}
		}
		
		if (list.Count == 0){
			return null;
		}

		return list.Random ();
	}
	
	public BoostDesc[] GetAvailableBoosts()
	{
		// Returns null, not an empty array, when no boosts are unlocked.
		if (info.boosts.Count == 0){
			return null;
		}
		BoostDesc[] arr = new BoostDesc[info.boosts.Count];
		for (int i=0;i<arr.Length;i++){
			arr[i] = gameData.GetBoost (info.boosts[i]);
		}
		
		return arr;
	}
	
	
	public bool IsBoostAvailable (int boostId)
	{
		bool found = false;
		info.boosts.ForEach (Id=>{
			if (Id == boostId){
				found = true;
			}
		});
		return found;
	}
	
	/// <summary>
	/// Adds each boost whose Level the player has reached and that is not yet owned. Returns only
	/// the boosts added by this call, so an immediate second call returns an empty array.
	/// </summary>
	public BoostDesc[] UnlockNewBoosts()
	{
		List<BoostDesc> list = new List<BoostDesc>();
		foreach (BoostDesc desc in  gameData.data.boosts){
			if (desc.Level > 0 && level >= desc.Level && !desc.bigSales && info.boosts.IndexOf(desc.Id) < 0){
				list.Add (desc);
			}
		}
		
		foreach (BoostDesc desc in list){
			info.boosts.Add (desc.Id);
		}
		
		return list.ToArray();
	}

	public int GetBoostLevel (int boostIndex)
	{
		int ret = 0;
		if (info.boostLevels.TryGetValue(boostIndex, out ret)){
			return ret;
		}
		return 0;
	}
	
	/// <summary>
	/// At the top level it returns int.MaxValue, which makes any coin check fail.
	/// </summary>
	public int GetBoostUpgradeCoins (int boostIndex)
	{
		UpgradableBoost boost = gameData.GetUpgradeBoost (boostIndex);
		int currentLevel = GetBoostLevel (boostIndex);
		if (currentLevel >= boost.prices.Length){
			return int.MaxValue;
		}
		return boost.prices[currentLevel];
	}
	
	public void IncBoostLevel (int boostIndex)
	{
		info.boostLevels[boostIndex] = GetBoostLevel (boostIndex) + 1;
		Save();
		ReportBoostAchievements();
		SingletonAuto<FlurryManager>.Instance.LogEvent("INC_BOOST", new Dictionary<string, string>(){
			{"level", info.boostLevels[boostIndex].ToString()},
			{"id", boostIndex.ToString()}
		});
		
	}
	
	/// <summary>
	/// Returns false for an unknown boost, a maxed boost, or too few coins. With prices [100, 200]
	/// and level 1, the upgrade costs 200; a level-2 boost cannot upgrade.
	/// </summary>
	public bool UpgradeBoost (int boostIndex)
	{
		
		UpgradableBoost boost = gameData.GetUpgradeBoost (boostIndex);
		if (boost == null){
			return false;
		}
		
		int currentLevel = GetBoostLevel (boostIndex);
		if (currentLevel >= boost.prices.Length){
			return false;
		}
		
		int price = boost.prices[currentLevel];
		if (ConsumeCoins (price)){
			IncBoostLevel (boostIndex);
			return true;
		}
		return false;
	}




	public void BonusStars (int stars)
	{
		StoreManager.Instance.BonuseProduct ("Stars", stars);
		MasterAudio.PlaySound("se-pay");
		if (onStarsChanged != null){
			onStarsChanged();
		}
	}
	
	/// <summary>
	/// Checks before consuming, so a failed call changes nothing and fires no event.
	/// </summary>
	public bool ConsumeStars (int stars)
	{
		if (StoreManager.Instance.CanConsumeProduct("Stars", stars)) {
			StoreManager.Instance.ConsumeProduct ("Stars", stars);
			MasterAudio.PlaySound("se-pay");
		
			if (onStarsChanged != null) {
				onStarsChanged ();
			}	
		
			return true;
		}
		return false;
	}

	public bool ConsumeCoins (int cost)
	{
		if (StoreManager.Instance.CanConsumeProduct ("Coins", cost)) {
			StoreManager.Instance.ConsumeProduct ("Coins", cost);
			MasterAudio.PlaySound("se-pay");
			if (onCoinsChanged != null) {
				onCoinsChanged ();
			}
			
			return true;
		}
		return false;
	}
	
	public void BonusCoins(int count, bool playSound)
	{
		if (playSound){
			MasterAudio.PlaySound("se-pay");
		}
		StoreManager.Instance.BonuseProduct ("Coins", count);
		if (onCoinsChanged != null) {
			onCoinsChanged ();
		}
	}
	
	public void BonusCoins(int count)
	{
		BonusCoins (count, true);
	}
	
	
	/// <summary>
	/// The loop allows several level-ups from one gain, and the threshold is recomputed each pass
	/// because it grows with level. From level 1 with 0 exp, a gain of 700 spends 302 for level 2
	/// and 309 for level 3, leaving 89 below the 324 needed next.
	/// </summary>
	public void IncExp (int exp)
	{
		bool levelup = false;
		info.exp += exp;
		while (info.exp >= GetUpgradeExp()) {
			info.exp -= GetUpgradeExp();
			info.level++;
			levelup = true;
		}
		Save();
		
		if (levelup) {
			
			ReportLevelAchievements();
			
			SingletonAuto<FlurryManager>.Instance.LogEvent("NEW_LEVEL", new Dictionary<string, string>(){
				{"level", info.level.ToString()}
			});
		}
	}

	
	public int GetUpgradeExp()
	{
		return Mathf.RoundToInt (Mathf.Pow (info.level, 2.5f) * 1.5350899f + 300);
	}
	
	public bool UpdateHighScore (int score)
	{
		if (score > info.highscore) {
			info.highscore = score;
			Save();
			return true;
		}
		return false;
	}
	

	
	/// <summary>
	/// Fraction of the current level's threshold, clamped to 0..1.
	/// </summary>
	public float GetLevelPercentage ()
	{
		return Mathf.Clamp01 (exp * 1.0f / GetUpgradeExp());
	}
	
	
	public bool ShouldShowReview()
	{
		// Past level 3 and until a review is completed, it asks on about half of the calls.
		if (info.level > 3 && !info.reviewed && UnityEngine.Random.value < 0.5f){
			return true;
		}
		return false;
	}

	
	public void Review()
	{
		info.reviewing = true;
		file.Save ();
		ShareManager.Instance.RateApp();
		// Removing first keeps a single subscription however often Review is called.
		ShareManager.onRateDone -= OnRateDone;
		ShareManager.onRateDone += OnRateDone;
	}
	
	
	void OnRateDone()
	{
		// Acts only while a review is pending. It also runs from Awake and on resume, so the 50
		// stars arrive once from whichever runs first, and reviewed stops further prompts.
		if (info.reviewing){
			BonusStars(50);
			info.reviewing = false;
			info.reviewed = true;
			Save();
		}
	}
	
	public void IncEarnedCoins (int coins)
	{
		info.earnedCoins += coins;
		file.Save ();
		ReportCoinAchievements();
	}
	
	public void ReportCoinAchievements()
	{
		for (int i=0;i<gameData.coinAchievementsRequire.Length;i++){
			// Reports partial progress as a percentage: 500 coins earned against a requirement of
			// 1000 reports 50.
			GameCenter.Instance.ReportAchievement ("shooter_coins_"+(i+1), 100.0f * Mathf.Clamp01 (1.0f * info.earnedCoins / gameData.coinAchievementsRequire[i]));
		}
	}
	
	public void ReportStageAchievements (int stage)
	{
		for (int i=0;i<gameData.stageAchievementsRequire.Length;i++){
			// Stage achievements are all-or-nothing; unreached ones are not reported.
			if (gameData.stageAchievementsRequire[i] <= stage){
				GameCenter.Instance.ReportAchievement ("shooter_stages_"+(i+1), 100.0f);
			}
		}
	}
	
	public void ReportBoostAchievements()
	{
		float total = 0;
		foreach (KeyValuePair<int, int> kv in info.boostLevels){
			total += kv.Value;
		}
		// Average level over all upgradable boosts, counting missing ones as 0. Levels 3 and 1
		// over two boosts give 2, which reports 50 against a requirement of 4.
		total /= gameData.upgradeBoosts.Length;
		for (int i=0;i<gameData.boostAchievementsRequire.Length;i++){
			GameCenter.Instance.ReportAchievement ("shooter_boosts_"+(i+1), 100.0f * Mathf.Clamp01 (1.0f * total / gameData.boostAchievementsRequire[i]));
		}
	}
	
	
	
	public void ReportLevelAchievements()
	{
		for (int i=0;i<gameData.levelAchievementsRequire.Length;i++){
			GameCenter.Instance.ReportAchievement ("shooter_levels_"+(i+1), 100.0f * Mathf.Clamp01 (1.0f * info.level / gameData.levelAchievementsRequire[i]));
		}
	}
	
	
	void OnApplicationPause (bool pause)
	{
		// On resume, checks for a finished review.
		if (!pause){
			OnRateDone();
		}
	}
	
}
