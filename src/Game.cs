/*
 * Holds one game's state: stage number, displayed and real scores, remaining steps, the running
 * target and the current level's tuned data. NewStage advances the stage and derives steps and the
 * next target from the level. UpdateScore, IncScore and ConsumeStep change state and push it to
 * the HUD, and ShowGameOver turns the final score into rewards and reports. Clear must run before
 * the first NewStage so stages count from 1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Game : Singleton<Game>
{	
	public int stage = 0;
	public int score = 0;
	public int steps = 0;
	public int realScore = 0;
	public int targetScore = 0;
	/// <summary>
	/// Set by BoostManager.ApplyBoosts and added to every stage's step count.
	/// </summary>
	public int extraBalls = 0;
	public float extraBonus = 0;
	public LevelInfo stageInfo;
	
	public GameObject locker;
	public bool newHighScore = false;
	
	UserData _userData;
	public UserData userData
	{
		get
		{
			if(_userData == null) _userData = SingletonAuto<UserData>.Instance;
			return _userData;
		}
	}
	
	GameHUD _hud;
	public GameHUD hud
	{
		get
		{
			if(_hud == null) _hud = Singleton<GameHUD>.Instance;
			return _hud;
		}
	}
	
	public void UpdateHUD()
	{
		hud.SetLevel(stage);
		hud.SetScore(score, newHighScore);
		hud.SetTarget(targetScore);
		hud.SetProgress(GetStageProgress());
		hud.SetSteps(steps);
	}
	
	public float GetStageProgress()
	{
		if(stageInfo == null) return 0;
		// targetScore minus the level's TargetScore is the score at stage start: starting at 1500
		// with a target of 1000, targetScore is 2500 and a score of 2000 gives 0.5; the result is
		// capped at 1.
		return Mathf.Min(1, (score - (targetScore - stageInfo.TargetScore)) * 1f / stageInfo.TargetScore);
	}
	
	public void Clear()
	{
		stage = 0;
		score = 0;
		realScore = 0;
		
		stageInfo = null;
		
		newHighScore = false;
		
		UpdateHUD();
	}
	
	public void Revive()
	{
		steps += 10;
		UpdateHUD();
	}
	
	public void NewStage()
	{	
		stage++;
		// The level is round-tripped through EasySerializer so the multiplications below act on
		// the deserialized object, not on the one GameData returns. Each rate grows 20% per boost
		// level, so level 2 multiplies it by 1.4.
		stageInfo = EasySerializer.DeserializeObject(EasySerializer.SerializeObject(SingletonAuto<GameData>.Instance.GetLevel(stage))) as LevelInfo;
		stageInfo.BonusBall *= userData.GetBoostLevel(10) * 0.2f + 1;
		stageInfo.BombBall *= userData.GetBoostLevel(4) * 0.2f + 1;
		stageInfo.FireBall *= userData.GetBoostLevel(5) * 0.2f + 1;
		stageInfo.ColorBall *= userData.GetBoostLevel(6) * 0.2f + 1;
		stageInfo.ChainBall *= userData.GetBoostLevel(7) * 0.2f + 1;
		
		// Steps reset each stage rather than carrying over, while the target builds on the score
		// reached so far.
		steps = stageInfo.BallNums + extraBalls;
		targetScore = score + stageInfo.TargetScore;
		UpdateHUD();
	}
	
	public IEnumerator PlayGameStart()
	{
		yield return StartCoroutine(hud.PlayGameStart());
	}
	
	public IEnumerator PlayGameWin()
	{
		MasterAudio.PlaySound ("se-levelup");
		yield return StartCoroutine(hud.PlayGameWin());
	}
	
	public void Lock()
	{
		locker.SetActive(true);
	}
	
	public void Unlock()
	{
		locker.SetActive(false);
	}
	
	public float GetLevelBonus()
	{
		return userData.level * 0.01f;
	}
	
	public void ShowGameOver()
	{
		MasterAudio.PausePlaylist();
		MasterAudio.PlaySound ("se-game-end");
		
		int lastLevel = userData.level;
		
		float bonus = GetLevelBonus();
		
		// Score is raised 1% per player level: 10000 at level 4 becomes 10400, and this adjusted
		// value is what gets reported and rewarded.
		int adjustScore = Mathf.RoundToInt(score * (1.0f + bonus));
		SingletonAuto<Lanroro.GameCenter>.Instance.ReportAscScore("score", adjustScore);
		SingletonAuto<Lanroro.FacebookManager>.Instance.ReportScore(adjustScore);
		Singleton<FacebookTournament>.Instance.CommitScore(adjustScore);
		
		// This local shadows the field and holds UpdateHighScore's result.
		bool newHighScore = userData.UpdateHighScore(adjustScore);
		
		int lastCoins = userData.coins;
		// At stage 3 with 10400 adjusted, coins are 90 + 26 = 116, doubled to 232 with the
		// double-gold purchase, and experience below is 30 + 52 = 82.
		int earnedCoins = Mathf.RoundToInt(30 * stage + adjustScore / 400.0f);
		
		bool doubled = (SingletonAuto<Lanroro.StoreManager>.Instance.IsPurchased("shooter.doublegold"));
		if(doubled)
		{
			earnedCoins *= 2;
		}
		
		userData.IncEarnedCoins(earnedCoins);
		userData.ReportStageAchievements(stage);
		
		int earnedExp = Mathf.RoundToInt(10 * stage + adjustScore / 200.0f);
		// At player level 1 the experience is raised to at least what remains up to GetUpgradeExp.
		if(userData.level == 1)
		{
			earnedExp = Mathf.Max(userData.GetUpgradeExp() - userData.exp, earnedExp);
		}
		
		userData.BonusCoins(earnedCoins);
		int adjustedCoins = userData.coins;
		// Level and percentage are read before and after IncExp so the HUD can show the change.
		float lastExpPercentage = userData.GetLevelPercentage();
		userData.IncExp(earnedExp);
		int currentLevel = userData.level;
		float currentExpPercentage = userData.GetLevelPercentage();
		
		hud.ShowGameOver(score, adjustScore, bonus, earnedCoins, doubled, newHighScore, earnedExp, lastCoins, adjustedCoins, lastLevel, lastExpPercentage, 
		                 currentLevel, currentExpPercentage, userData.stars);
		
		Dictionary<string, string> param = new Dictionary<string, string>{
							{"level", userData.level.ToString()},
							{"score", adjustScore.ToString()}};
		
		// Each picked boost slot i is logged as b_(i+1), matching the 1-based ids used in
		// StartGame.
		for(int i = 0; i < Singleton<BoostManager>.Instance.boosts.Length; i++)
		{
			if(Singleton<BoostManager>.Instance.boosts[i] > 0)
			{
				param.Add("b_" + (i + 1), "1");
			}
		}
		
		SingletonAuto<Lanroro.FlurryManager>.Instance.LogEvent("GAME_OVER", param);
	}
	
	// Use this for initialization
	void Start () 
	{
		
	}
	
	public void UpdateScore(int s)
	{
		score = s;
		int highscore = userData.highscore;
		// A highscore of 0 counts as none; the sound plays once per game because newHighScore
		// stays set until Clear.
		if(highscore != 0 && highscore < score && !newHighScore)
		{
			newHighScore = true;
			MasterAudio.PlaySound ("se-high-score");
		}
		StartCoroutine(hud.AnimateScore(score, newHighScore));
		
		StartCoroutine(hud.AnimateProgress(GetStageProgress()));
	}
	
	public void IncScore(int s)
	{
		UpdateScore(score + s);
	}
	
	public void ConsumeStep()
	{
		steps--;
		hud.SetSteps(steps);
		// The reminder plays when the count lands exactly on 10 with the target still unmet.
		if(steps == 10 && score < targetScore)
		{
			StartCoroutine(hud.PlayLeftAnimation());
		}
	}
}
