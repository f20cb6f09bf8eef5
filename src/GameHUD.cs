/*
 * Drives the in-game heads-up display: number labels for level, score, target and steps, a
 * progress bar, and overlays for start, win, time left, pause and the settlement panel. The Set
 * methods change values at once. AnimateScore and AnimateProgress start 0.3-second HOTween tweens
 * and end immediately. Each Play coroutine shows its overlay for one second and then hides it, so
 * a caller that yields on it waits that second. Clear hides every overlay, and ShowGameOver passes
 * all results to Mgr_Settle before showing it.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class GameHUD : Singleton<GameHUD>
{
	public NumberLabel nl_level;
	public NumberLabel nl_score;
	public NumberLabel nl_target;
	public NumberLabel nl_steps;
	public tk2dUIProgressBar pb_progress;
	public GameObject highScoreObj;
	public GameObject gameStartObj;
	public GameObject gameWinObj;
	public GameObject leftObj;
	public GameObject mPauseObj;
	public Mgr_Settle mSettle;

	public void SetLevel(int level)
	{
		nl_level.Number = level;
	}

	public void SetScore(int score, bool newHighScore)
	{
		nl_score.Number = score;
		highScoreObj.SetActive(newHighScore);
	}

	public void SetTarget(int target)
	{
		nl_target.Number = target;
	}

	public void SetProgress(float progress)
	{
		pb_progress.Value = progress;
	}

	public void SetSteps(int steps)
	{
		nl_steps.Number = steps;
	}

	public IEnumerator PlayGameStart()
	{
		gameStartObj.SetActive(true);
		yield return new WaitForSeconds(1);
		gameStartObj.SetActive(false);
	}

	public IEnumerator PlayGameWin()
	{
		gameWinObj.SetActive(true);
		yield return new WaitForSeconds(1);
		gameWinObj.SetActive(false);
	}

	public IEnumerator PlayLeftAnimation()
	{
		// The sound starts before the overlay appears, so both begin together.
		MasterAudio.PlaySound("se-timeleft");
		leftObj.SetActive(true);
		yield return new WaitForSeconds(1);
		leftObj.SetActive(false);
	}

	public IEnumerator AnimateScore(int score, bool newHighScore)
	{
		highScoreObj.SetActive(newHighScore);
		// The tween targets the property by name, so NumberLabel's setter redraws the rounded text
		// on every step; yielding on this coroutine does not wait for the tween to finish.
		HOTween.To(nl_score, 0.3f, "Number", score);
		yield break;
	}

	public IEnumerator AnimateProgress(float progress)
	{
		HOTween.To(pb_progress, 0.3f, "Value", progress);
		yield break;
	}

	public void Clear()
	{
		gameStartObj.SetActive(false);
		gameWinObj.SetActive(false);
		leftObj.SetActive(false);
		mPauseObj.SetActive(false);
		// The settlement panel is hidden through its GameObject; ShowGameOver reactivates it only
		// after SetData has filled it in.
		mSettle.gameObject.SetActive(false);
	}

	public void ShowGameOver(int score, int adjustScore, float bonus, int earnedCoins, bool doubled, bool newHighScore, int earnedExp,
	                         int lastCoins, int adjustedCoins, int lastLevel, float lastExpPercentage, int currentLevel, float currentExpPercentage, int stars)
	{
		mSettle.SetData(score, adjustScore, bonus, earnedCoins, doubled, newHighScore, earnedExp, lastCoins, adjustedCoins,
		                lastLevel, lastExpPercentage, currentLevel, currentExpPercentage, stars);
		mSettle.gameObject.SetActive(true);
	}

	public void ShowShop()
	{
		Singleton<Mgr_Shop>.Instance.gameObject.SetActive(true);
	}

	void OnPausePress()
	{
		mPauseObj.SetActive(true);
	}
}
