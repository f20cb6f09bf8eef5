/*
 * Runs the main menu's play flow and keeps the menu's level, experience, coin and star displays in
 * step with UserData change events. Pressing play advances mPlayProc: step 1 opens the boost
 * chooser when any boost is usable, and step 2 offers the big-sale boost or starts directly.
 * StartGame charges both selections, passes the boost ids to the GameController and hides the
 * menu. The chooser resets mPlayProc to 0 when it is disabled, so play starts over at step 1.
 */
using UnityEngine;
using System.Collections.Generic;

public class Mgr_Base:Singleton<Mgr_Base>
{
	public tk2dTextMesh tm_levelPercent;
	public OutlineTextmesh otm_level;
	public NumberLabel nl_star;
	public NumberLabel nl_coin;
	public tk2dUIProgressBar pb_exp;


	public GameObject mShopObj,selfBottomUIRoot,mSettingObj,mWeeklyRecordObj;
	public Mgr_ChooseBoost mChooseBoostMgr;
	public Mgr_BigSell mBigSaleMgr;

	GameObject mMenuRootObj;

	BoostDesc[]boostArray;
	BoostDesc bigsellBoost;
	List<int>chooseBoostList=new List<int>();

	public GameController mGamecontroller;

	public int mPlayProc;

	void OnEnable()
	{
		mPlayProc=0;
		mWeeklyRecordObj.SetActive(true);
		// The parent is the menu root, which Clear hides once a game starts.
		mMenuRootObj=transform.parent.gameObject;
		// These static-event subscriptions are paired with the removals in OnDisable.
		UserData.onExpChanged+=OnExpPercentChange;
		UserData.onCoinsChanged+=OnCoinChange;
		UserData.onStarsChanged+=OnStarChange;
		// Without a loaded store file the labels are not filled and the Init scene is loaded
		// instead.
		if(Lanroro.StoreManager.storeFile!=null)
		{
			OnExpPercentChange();
			OnCoinChange();
			OnStarChange();
			otm_level.text=UserData.Instance.level.ToString();
		}
		else
		{
			Application.LoadLevel("Init");
		}
	}

	void OnDisable()
	{
		UserData.onExpChanged-=OnExpPercentChange;
		UserData.onCoinsChanged-=OnCoinChange;
		UserData.onStarsChanged-=OnStarChange;
	}

	void OnSettingPress()
	{
		mSettingObj.SetActive(true);
	}

	void OnShopPress()
	{
		mShopObj.SetActive(true);
	}

	void OnPlayPress()
	{
		// Counts play presses: 1 opens the boost chooser and 2 moves on to the big sale; higher
		// values do nothing.
		mPlayProc++;
		Debug.Log("mPlayProc: "+mPlayProc);
		switch(mPlayProc)
		{
		case 1:
			if(boostArray==null)
			{
				boostArray=GetAvailableBoosts();
			}
			
			if(boostArray!=null)
			{
				mChooseBoostMgr.SetBoostsData(boostArray);
				mChooseBoostMgr.gameObject.SetActive(true);
				boostArray=null;
			}
			else
			{
				print("Get Boost null");
				// With no usable boost, the recursion moves straight to step 2 in the same press.
				OnPlayPress();
			}
			break;
		case 2:
			// Holds a reference to the chooser's own list, so later changes to that list show up
			// here.
			chooseBoostList=mChooseBoostMgr.mChosenBoostItemList;
			bigsellBoost=null;
			bigsellBoost=UserData.Instance.GetBigSalesBoost();
			if(bigsellBoost!=null)
			{
				mBigSaleMgr.SetData(bigsellBoost);
				mBigSaleMgr.gameObject.SetActive(true);
			}
			else
			{
				StartGame();
			}
			break;
		}

	}

	void StartGame()
	{
		// The chooser totals were already checked against the balances as each boost was toggled.
		if(mChooseBoostMgr.TotalCost_Coin!=0)
		{
			UserData.Instance.ConsumeCoins(mChooseBoostMgr.TotalCost_Coin);
		}
		if(mChooseBoostMgr.TotalCost_Star!=0)
		{
			UserData.Instance.ConsumeStars(mChooseBoostMgr.TotalCost_Star);
		}
		// hasChosen is set only by the big-sale Yes button, after the combined price was checked.
		if(mBigSaleMgr.hasChosen)
		{
			if(bigsellBoost.star>0)
			{
				UserData.Instance.ConsumeStars(bigsellBoost.star);
			}
			if(bigsellBoost.gold>0)
			{
				UserData.Instance.ConsumeCoins(bigsellBoost.gold);
			}
			chooseBoostList.Add(bigsellBoost.Id);
		}
		
		// ToArray copies the ids before Clear hides the chooser, whose OnDisable clears the same
		// list.
		mGamecontroller.StartGame(chooseBoostList.ToArray());
		Clear();
	}

	void OnMoreGamesPress()
	{
		Lanroro.ChartBoostManager.Instance.ShowMoreGames();
	}

	void OnLevelChange()
	{
		otm_level.text=UserData.Instance.level.ToString();
	}

	void OnExpPercentChange()
	{
		float percent=UserData.Instance.GetLevelPercentage();
		// For example, a percentage of 0.456 rounds to 46 and shows as "46%".
		tm_levelPercent.text=Mathf.RoundToInt(percent*100)+"%";
		pb_exp.Value=percent;
	}

	void OnStarChange()
	{
		nl_star.Number=UserData.Instance.stars;
	}
	
	void OnCoinChange()
	{
		nl_coin.Number=UserData.Instance.coins;
	}

	void HideBottomUI()
	{
		selfBottomUIRoot.SetActive(false);
	}

	void ShowBottomUI()
	{
		selfBottomUIRoot.SetActive(true);
	}

	void ShowFastPlay()
	{
		OnPlayPress();
	}

	void Clear()
	{
		chooseBoostList=null;
		mBigSaleMgr.hasChosen=false;
		mChooseBoostMgr.gameObject.SetActive(false);
		mBigSaleMgr.gameObject.SetActive(false);
		mWeeklyRecordObj.SetActive(false);
		// Hiding the menu root disables this object too, so OnEnable sets mPlayProc back to 0 when
		// the menu returns.
		mMenuRootObj.SetActive(false);
	}

	BoostDesc[] GetAvailableBoosts()
	{
		// Newly unlocked boosts are unlocked first, so they count toward the check below.
		UserData.Instance.UnlockNewBoosts();
		BoostDesc[]boostItemArray=GameData.Instance.GetConsumableBoosts();
		bool hasAvailableBoost=false;
		foreach(BoostDesc bd in boostItemArray)
		{
			if(UserData.Instance.IsBoostAvailable(bd.Id))
			{
				hasAvailableBoost=true;
				break;
			}
		}
		// Returns the whole array, unusable entries included, when at least one entry is usable;
		// otherwise returns null.
		if(hasAvailableBoost)
		{
			return boostItemArray;
		}
		else
		{
			return null;
		}
	}

	void CastAnimate(GameObject[] objArray)
	{
		float perDelay=0;
		for(int i=0;i<objArray.Length;i++)
		{
			StartCoroutine(DelayCast(objArray[i],perDelay));
			// Staggers the starts, so three objects begin after 0, 0.1 and 0.2 seconds.
			perDelay+=0.1f;
		}
	}

	System.Collections.IEnumerator DelayCast(GameObject obj,float delay)
	{
		yield return new WaitForSeconds(delay);
		// The delay is appended to the name, turning "Ball" into "Ball0.1".
		obj.name+=delay;
		obj.AddComponent<Mgr_CastBall>();
	}

	BoostDesc GenBoostDescData(int id,string name,string detail,int num,int level,int gold,int star,bool bigsell)
	{
		BoostDesc boostDesc=new BoostDesc();
		boostDesc.Id=id;
		boostDesc.name=name;
		boostDesc.Description=detail;
		boostDesc.num=num;
		boostDesc.Level=level;
		boostDesc.gold=gold;
		boostDesc.star=star;
		boostDesc.bigSales=bigsell;

		return boostDesc;
	}
}
