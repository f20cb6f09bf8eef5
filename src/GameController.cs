/*
 * Runs the game flow as coroutine steps that hand over to each other by name through SendMessage.
 * NewGame and NewStage build the board, PreShoot loads the shooter and unlocks input, and Shoot
 * fires, then moves on to StageWin, Revive, FillBoard or another PreShoot. The revive dialog's
 * events lead to DoRevive or GameOver. Most steps lock input with game.Lock, and in this class
 * only PreShoot unlocks it.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class GameController : Singleton<GameController>
{	
	public Game game;
	public Board board;
	public Shooter shooter;
	public ShootSpawner shootSpawner;
	public BoostManager boostManager;
	public Mgr_BuyMoreBalls reviveManager;
	public Mgr_Power powerManager;
	public GameHUD gameHud;
	
	// Use this for initialization
	void Start () 
	{
		// Shooter and revive-dialog events are routed into the same named steps.
		shooter.onShoot += (direction) => { SendMessage("Shoot", direction); };
		shooter.onSwap += () => { SendMessage("SwapBall"); };
		reviveManager.OnUserRevived += () => { reviveManager.gameObject.SetActive(false); SendMessage("DoRevive"); };
		reviveManager.OnUserCancelled += () => { reviveManager.gameObject.SetActive(false); SendMessage("GameOver");  };
		// Unity calls OnEnable before Start, so the first OnEnable is skipped by mStarted and
		// replayed here once the handlers are wired; later re-enabling, as StartGame does, begins
		// a new game.
		mStarted = true;
		OnEnable();
	}
	
	bool mStarted = false;
	void OnEnable()
	{
		if(!mStarted) return;
		SendMessage("NewGame");
	}
	
	public void StartGame(int[] boosts)
	{
		// Boost ids are 1-based, so id 1 sets slot 0 and an id outside 1 to 20 throws; a fresh
		// array drops the previous game's picks.
		boostManager.boosts = new int[20];
		foreach(int boost in boosts)
		{
			boostManager.boosts[boost - 1] = 1;
		}
		
		gameObject.SetActive(true);
		gameHud.gameObject.SetActive(true);
		gameHud.Clear();
		SingletonAuto<Lanroro.FlurryManager>.Instance.LogEvent("START_GAME");
	}
	
	public void CloseGame()
	{
		gameHud.gameObject.SetActive(false);
		gameObject.SetActive(false);
	}
	
	public IEnumerator NewGame()
	{
		MasterAudio.ChangePlaylistByName ("game-bgm", true);
		game.Lock();
		// Order matters: Clear resets the stage to 0 so NewStage opens stage 1, boostManager.Clear
		// rebuilds the counter list before ApplyBoosts fills it, and ApplyBoosts sets extraBalls
		// before NewStage computes steps.
		game.Clear();
		shooter.Clear();
		boostManager.Clear();
		board.Clear();
		powerManager.Clear();
		boostManager.ApplyBoosts();
		game.NewStage();
		shooter.DisableSwap();
		board.RefreshBallMappings();
		reviveManager.gameObject.SetActive(false);
		yield return StartCoroutine(game.PlayGameStart());
		SendMessage("NewStage");
	}
	
	public IEnumerator StageWin()
	{
		game.Lock();
		
		MasterAudio.PausePlaylist();
		MasterAudio.PlaySound ("se-stage-clear");
		yield return StartCoroutine(board.CleanLeft());
		shooter.PlayWinAnimation();
		// Remaining steps are settled before game.NewStage resets them.
		yield return StartCoroutine(shootSpawner.SettleBalls(game.steps));
		yield return StartCoroutine(game.PlayGameWin());
		
		game.NewStage();
		
		MasterAudio.ResumePlaylist();
		SendMessage("NewStage");
	}
	
	public IEnumerator Revive()
	{
		MasterAudio.PlaySound("se-nobubble");
		// With a revive available the dialog is shown and its events continue the flow; otherwise
		// the game ends.
		if(reviveManager.CanRevive())
		{
			StartCoroutine(shooter.PlayLoseAnimation());
			reviveManager.gameObject.SetActive(true);
		}
		else 
		{
			SendMessage("GameOver");
		}
		
		yield break;
	}
	
	public IEnumerator DoRevive()
	{
		// game.Revive adds ten steps.
		game.Revive();
		reviveManager.gameObject.SetActive(false);
		shooter.PlayIdleAnimation(3);
		SendMessage("PreShoot");
		yield break;
	}
	
	public IEnumerator GameOver()
	{
		StartCoroutine(shooter.PlayLoseAnimation());
		reviveManager.gameObject.SetActive(false);
		game.ShowGameOver();
		yield break;
	}
	
	public IEnumerator NewStage()
	{	
		game.Lock();
		shooter.DisableSwap();
		
		board.Clear();
		
		board.NewBoard();
		
		
		shooter.Clear();
		shootSpawner.Clear();
		
		reviveManager.Clear();
		reviveManager.gameObject.SetActive(false);
		
		boostManager.RefreshActiveBoosts();
		
		yield return StartCoroutine(board.ShowFullBoard());
		SendMessage("PreShoot");
	}
	
	public IEnumerator FillBoard()
	{
		game.Lock();
		board.Clear();
		board.NewBoard();
		yield return StartCoroutine(board.ShowFullBoard());
		SendMessage("PreShoot");
	}
	
	public IEnumerator PreShoot()
	{	
		game.Lock();
		// The board animation runs alongside ball loading and is awaited at the end, before input
		// is unlocked.
		Coroutine co = StartCoroutine(board.ShowFullBoard());
		shootSpawner.ValidateBall();
		shooter.ValidateBall();
		// Spawns until a ball exists somewhere; Collect may fly a fresh spawner ball into a boost
		// counter and leave the spawner empty again, hence the loop.
		while(game.steps > 0 && shootSpawner.ball == null && shooter.ball == null)
		{
			shootSpawner.NewBall();
			yield return StartCoroutine(boostManager.Collect());
		}
		
		yield return StartCoroutine(shooter.FillBall());

		// A second, swappable ball is prepared only while more than one step remains.
		if(game.steps > 1)
		{
			shooter.EnableSwap();
			while(game.steps > 1 && shootSpawner.ball == null)
			{
				shootSpawner.NewBall();
				yield return StartCoroutine(boostManager.Collect());
			}
		}
		else 
		{
			shooter.DisableSwap();
		}
		
		yield return co;
		game.Unlock();
	}
	
	public IEnumerator Shoot(Vector3 direction)
	{
		Ball ball = shooter.DequeuBall();
		board.Shoot(ball, direction);	
		game.ConsumeStep();
		Coroutine coroutine = StartCoroutine(PlayShoot(direction));	
		string nextAction = null;
		// Outcome order: target reached on realScore, then out of steps, then an empty board;
		// otherwise the next shot follows after 0.25 s.
		if(game.realScore >= game.targetScore)
		{
			nextAction = "StageWin";
		}
		else if(game.steps <= 0)
		{
			nextAction = "Revive";
		}
		else if(board.CheckEmpty())
		{
			nextAction = "FillBoard";
		}
		if(nextAction != null)
		{
			game.Lock();
			// PlayShoot holds chaningCount up during its delay; once it ends, any remaining chains
			// are waited out, plus half a second, before moving on.
			yield return coroutine;
			if(board.chaningCount != 0)
			{
				while(board.chaningCount != 0)
				{
					yield return null;
				}
				yield return new WaitForSeconds(.5f);
			}
			SendMessage(nextAction);			
		}
		else
		{
			yield return new WaitForSeconds(0.25f);
			SendMessage("PreShoot");
		}
	}
	
	public IEnumerator PlayShoot(Vector3 direction)
	{
		
		// Counts as a running chain for 0.25 s while the shooter animates, then starts the board's
		// shoot event without awaiting it.
		board.chaningCount++;
		StartCoroutine(shooter.PlayShoot(direction));
		yield return new WaitForSeconds(0.25f);
		StartCoroutine(board.PerformShootEvent());
		board.chaningCount--;
	}
	
	public void Settle()
	{
		
		// Applies Shoot's outcome order at once, without waiting on chains.
		game.Lock();
		if(game.realScore >= game.targetScore)
		{
			SendMessage("StageWin");
		}
		else if(game.steps <= 0)
		{
			SendMessage("Revive");
		}
		else if(board.CheckEmpty())
		{
			SendMessage("FillBoard");
		}
		else
		{
			SendMessage("PreShoot");
		}
	}
	
	public IEnumerator ReplaceBall()
	{
		yield break;
	}
	
	public IEnumerator SwapBall()
	{
		game.Lock();
		yield return StartCoroutine(shooter.SwapBalls());
		SendMessage("PreShoot");
	}
	
	public IEnumerator Smoke()
	{
		game.Lock();
		yield break;
	}
}
