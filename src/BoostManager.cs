/*
 * Tracks the boosts picked for a game and the on-screen ActiveBoost counters built from them.
 * ApplyBoosts turns the boosts slots into game settings and counters. ApplyActiveBoosts spends a
 * counter, either by swapping the shooter's ball for a special ball or by running that boost's
 * attacker at once. ReserveActiveBoost refunds a spend and restores the swapped-out ball, and
 * Collect, with auto-collection on, flies a matching spawner ball into its counter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class BoostManager : Singleton<BoostManager>
{
	public List<ActiveBoost> activeBoosts;
	public ActiveBoost activeBoostPrefab;
	public Vector3 activeBoostOffset;
	
	/// <summary>
	/// Flags indexed by boost id minus one, filled by GameController.StartGame; nonzero means the
	/// boost was picked for this game.
	/// </summary>
	public int[] boosts = new int[20];
	public bool autoCollection = false;
	
	/// <summary>
	/// Original shooter ball hidden while a ball-replacing boost is pending; non-null means that
	/// swap can still be undone.
	/// </summary>
	public Ball replacedBall;
	Shooter _shooter;
	public Shooter shooter
	{
		get
		{
			if(_shooter == null) _shooter = Singleton<Shooter>.Instance;
			return _shooter;
		}
	}
	
	ShootSpawner _shootSpawner;
	public ShootSpawner shootSpawner
	{
		get
		{
			if(_shootSpawner == null) _shootSpawner = Singleton<ShootSpawner>.Instance;
			return _shootSpawner;
		}
	}
	
	/// <summary>
	/// Despawns the held original ball instead of returning it to the shooter.
	/// </summary>
	public void ClearReplacedBall()
	{
		if(replacedBall != null)
		{
			GameFactory.Instance.DespawnBall(replacedBall);
			replacedBall = null;
		}
	}
	
	public void Clear()
	{
		ClearReplacedBall();
		// Destroys every counter object and starts an empty list, so counters from the previous
		// game do not carry over.
		if(activeBoosts != null)
		{
			foreach(ActiveBoost b in activeBoosts)
			{
				Destroy(b.gameObject);
			}
		}
		
		activeBoosts = new List<ActiveBoost>();
	}
	
	public void AddActiveBoost(int Id, int num, bool animated)
	{
		// Merges by Id: an existing counter only gains num, which is how RefreshActiveBoosts'
		// zero-count entries later receive ApplyBoosts' starting counts; a new counter is created,
		// parented here and laid out again.
		ActiveBoost b = GetActiveBoost(Id);
		if(b != null)
		{
			b.num += num;
			b.SendMessage("Refresh", animated);
			return;
		}
		
		b = Instantiate(activeBoostPrefab) as ActiveBoost;
		b.transform.parent = transform;
		b.Id = Id;
		b.num = num;
		activeBoosts.Add(b);
		b.SendMessage("Refresh", animated);	
		
		SortActiveBoosts(animated);
	}
	
	public void SortActiveBoosts(bool animated)
	{
		for(int i = 0; i < activeBoosts.Count; i++)
		{
			// Stacks counters by offset with the last at zero: with three counters, index 0 sits
			// at 2×offset, index 1 at offset and index 2 at the origin.
			activeBoosts[i].transform.localPosition = activeBoostOffset * (activeBoosts.Count - i-1);
		}
	}
	
	public ActiveBoost GetActiveBoost(int Id)
	{
		foreach(ActiveBoost b in activeBoosts)
		{
			if(b.Id == Id) return b;
		}
		
		return null;
	}
	
	public void ApplyActiveBoosts(int Id)
	{
		ActiveBoost b = GetActiveBoost(Id);
		if(b != null)
		{
			// Boosts whose attacker is not auto-active replace the shooter's ball, and cannot do
			// so while it already holds an EXBall.
			if(!b.ball.attackerPrefab.AutoActive() && shooter.ball != null && shooter.ball.category == BallCategory.EXBall) return;
			
			// A replacement is already pending: pressing the boost that produced the current
			// shooter ball cancels it, refunding one use and restoring the original ball.
			if(replacedBall != null && !b.ball.attackerPrefab.AutoActive())
			{
				int shooterBallBoostIndex = SingletonAuto<GameData>.Instance.GetItem(shooter.ball.category).boostIndex;
				if(shooterBallBoostIndex == Id)
				{
					ReserveActiveBoost(Id);
					shooter.EnableSwap();
					return;
				}
				
				// Otherwise, if this boost has stock, the other pending boost is refunded first,
				// which also restores the original ball.
				if(b.num <= 0) return;
				
				ReserveActiveBoost(shooterBallBoostIndex);
			}
			
			if(b.num <= 0) return;
			// The new special ball takes the shooter slot, the original stays hidden in
			// replacedBall for a later refund, a bonus flag carries over and swapping is disabled.
			if(!b.ball.attackerPrefab.AutoActive())
			{
				if(shooter.ball == null) return;
				
				ItemDesc item = SingletonAuto<GameData>.Instance.GetItem(Id);
				Ball newBall = GameFactory.Instance.GenBall(SingletonAuto<GameData>.Instance.GetItem(Id).category);
				replacedBall = shooter.DequeuBall();
				replacedBall.gameObject.SetActive(false);
				if(replacedBall.bonus)
				{
					newBall.bonus = true;
				}
				newBall.SendMessage("Refresh");
				shooter.ReplaceBall(newBall);	
				shooter.DisableSwap();
			}
			else
			{
				// Auto-active boosts act on the board straight away through the attacker Board
				// supplies, attached to this counter's ball.
				Attacker attacker= Singleton<Board>.Instance.GetAttacker(b.ball.attackerPrefab);
				attacker.Attach(b.ball);
				attacker.Apply();
			}
			
			// One use is spent on either path.
			b.num--;
			b.SendMessage("Refresh", true);
		}
	}
	
	/// <summary>
	/// Undoes one spend: adds a use back to Id's counter, if there is one, and returns any held
	/// original ball to the shooter.
	/// </summary>
	public void ReserveActiveBoost(int Id)
	{
		ActiveBoost b = GetActiveBoost(Id);
		if(b != null)
		{
			b.num++;
			b.SendMessage("Refresh", true);
		}
		
		if(replacedBall != null)
		{
			replacedBall.gameObject.SetActive(true);
			shooter.ReplaceBall(replacedBall);
			replacedBall = null;
		}
	}
	
	public void ApplyBoosts()
	{
		// Slot mapping: slot 0 gives 5 extra balls per stage, used by Game.NewStage; slot 2 adds
		// 0.1 extra bonus, slot 1 draws the aim line and slot 8 enables auto-collection.
		Game.Instance.extraBalls = boosts[0] != 0 ? 5: 0;
		if(boosts[2] > 0)
		{
			Game.Instance.extraBonus = 0.1f;
		}
		else
		{
			Game.Instance.extraBonus = 0;
		}
		
		if(boosts[1] > 0)
		{
			shooter.drawAimline = true;
		}
		else 
		{
			shooter.drawAimline = false;
		}
		
		if(boosts[8] > 0)
		{
			autoCollection = true;
		}
		else
		{
			autoCollection = false;
		}
		
		// autoCollection is set above because RefreshActiveBoosts reads it; the loop then gives
		// boost ids 4 to 8, stored at slots 3 to 7, their starting counts from GetBoost, merged
		// into the counters just created.
		RefreshActiveBoosts();
		for(int i = 4; i <= 8; i++)
		{
			if(boosts[i - 1] > 0)
			{
				BoostDesc b = SingletonAuto<GameData>.Instance.GetBoost(i);
				AddActiveBoost(i, b.num, false);
			}
		}
	}
	
	public void RefreshActiveBoosts()
	{
		// Creates empty counters for ids 4 to 7 when the boost was picked, or when auto-collection
		// is on and the level has a nonzero rate for that ball kind; id 8 needs both a level and
		// the pick. During NewGame stageInfo is null, so only picked boosts get counters until
		// GameController.NewStage calls this again.
		LevelInfo s = Game.Instance.stageInfo;
		BoostDesc b = SingletonAuto<GameData>.Instance.GetBoost(4);
		if((s!=null && s.BombBall > 0 && autoCollection) || boosts[3] > 0)
		{
			AddActiveBoost(4, 0, false);
		}
		
		b = SingletonAuto<GameData>.Instance.GetBoost(5);
		if((s!=null && s.FireBall > 0 && autoCollection) || boosts[4] > 0)
		{
			AddActiveBoost(5, 0, false);
		}
		
		b = SingletonAuto<GameData>.Instance.GetBoost(6);
		if((s!=null && s.ColorBall > 0 && autoCollection) || boosts[5] > 0)
		{
			AddActiveBoost(6, 0, false);
		}
		
		b = SingletonAuto<GameData>.Instance.GetBoost(7);
		if((s!=null && s.ChainBall > 0 && autoCollection) || boosts[6] > 0)
		{
			AddActiveBoost(7, 0, false);
		}
		
		if(s!=null && boosts[7] > 0)
		{
			AddActiveBoost(8, 0, false);
		}
	}
	
	public IEnumerator Collect()
	{
		// The spawner's next ball, if it maps to an active boost, is taken, tweened over 0.5 s to
		// that boost's counter, despawned and counted as one more use; a counter for boost.Id must
		// already exist.
		if(!autoCollection) yield break;
		
		ItemDesc item = SingletonAuto<GameData>.Instance.GetItem(shootSpawner.ball.category);
		BoostDesc boost = SingletonAuto<GameData>.Instance.GetBoost(item.boostIndex);
		if(boost.active)
		{
			Ball ball = shootSpawner.DequeueBall();
			ActiveBoost activeBoost = GetActiveBoost(boost.Id);
			yield return StartCoroutine(HOTween.To(ball.cachedTransform, 0.5f, "position", activeBoost.transform.position).WaitForCompletion());
			GameFactory.Instance.DespawnBall(ball);
			activeBoost.num++;
			activeBoost.SendMessage("Refresh", true);
		}
	}
}
