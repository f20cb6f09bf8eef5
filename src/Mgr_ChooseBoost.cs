/*
 * Lets the player pick boosts before a round, keeping the running star and coin cost and the
 * chosen ids. OnEnable lays out one toggle per boost that SetBoostsData supplied, so that call has
 * to come first. Each toggle adds or removes a boost after checking the cumulative cost against
 * the balances. When disabled, the chooser clears its state and resets Mgr_Base's play step.
 */
using UnityEngine;
using System.Collections.Generic;

public class Mgr_ChooseBoost:Singleton<Mgr_ChooseBoost>
{
	public Mgr_ChooseBoostToggle[] boostToggles;


	public NumberLabel nl_totalcostStar;
	public NumberLabel nl_totalcostGold;

	public tk2dTextMesh tm_detail;

	public GameObject mChooseBoostDetailObj;
	public Mgr_Shop mShopMgr;

	BoostDesc[] mBoostsItemArray;
	public List<int> mChosenBoostItemList;


	public int TotalCost_Star
	{
		// The running totals live in the number labels themselves and are read back as ints.
		get{return (int)nl_totalcostStar.Number;}
		set
		{
			if(nl_totalcostStar.Number!=value)
			nl_totalcostStar.Number=value;
		}
	}

	public int TotalCost_Coin
	{
		get{return (int)nl_totalcostGold.Number;}
		set
		{
			if(nl_totalcostGold.Number!=value)
			nl_totalcostGold.Number=value;
		}
	}


	void Awake()
	{

		mChosenBoostItemList=new List<int>();
	}

	void OnEnable()
	{
		
		TotalCost_Star=0;
		TotalCost_Coin=0;
		tm_detail.text=Lanroro.LocalizationManager.Localize("Purchase boost to improve \\n your abilities in the game.");
		DisableAllBoostItem();
		// Toggles are filled in array order, so boostToggles must be at least as long as the boost
		// array.
		for(int i=0;i<mBoostsItemArray.Length;i++)
		{
			boostToggles[i].SetData(mBoostsItemArray[i]);
			boostToggles[i].gameObject.SetActive(true);
		}

	}

	void OnDisable()
	{
		mBoostsItemArray=null;
		mChosenBoostItemList.Clear();
		if(Mgr_Base.Instance)
		{
			// Resets the play step so the next play press opens the chooser again.
			Mgr_Base.Instance.mPlayProc=0;
		}
	}

	void OnShowBoostItemDetailPress()
	{
		mChooseBoostDetailObj.SetActive(true);
	}

	void OnHideBoostItemDetailPress()
	{
		mChooseBoostDetailObj.SetActive(false);
	}
	
	void OnCancelPress()
	{
		gameObject.SetActive(false);
	}

	void DisableAllBoostItem()
	{
		foreach(Mgr_ChooseBoostToggle mcbt in boostToggles)
		{
			mcbt.GetComponent<tk2dUIToggleControl>().IsOn=false;
			mcbt.gameObject.SetActive(false);
		}
	}

	void OnBoostItemToggled(int boostItemId)
	{
		BoostDesc boostDesc=GameData.Instance.GetBoost(boostItemId);
		string detailText=Lanroro.LocalizationManager.Localize(boostDesc.Description);
		tm_detail.text=detailText;

		// A boost already in the list is being turned off; any other boost is being turned on.
		bool isToggleOn=!mChosenBoostItemList.Exists(p=>p==boostItemId);
		if(isToggleOn)
		{
			// The checks use running totals, so with 20 stars, 15 already chosen and an 8-star
			// boost, 23 exceeds 20 and the boost is refused.
			bool starEnough=UserData.Instance.stars>=TotalCost_Star+boostDesc.star;
			bool goldEnough=UserData.Instance.coins>=TotalCost_Coin+boostDesc.gold;

			if(starEnough&&goldEnough)
			{
				TotalCost_Star+=boostDesc.star;
				TotalCost_Coin+=boostDesc.gold;
				mChosenBoostItemList.Add(boostItemId);
			}
			else
			{
				string detail=string.Empty;
				// A star shortage is reported ahead of a coin shortage.
				if(!starEnough)
				{
					Debug.Log("star not enough, go to shop store page");
					detail=Lanroro.LocalizationManager.Localize("Your stars not enough, buy some?");
				}
				else if(!goldEnough)
				{
					Debug.Log("Coins not enough, go to shop store page");
					detail=Lanroro.LocalizationManager.Localize("Your Coins not enough, buy some ?");
				}
				NativeUtils.ShowAlert("Alert",detail,Lanroro.LocalizationManager.Localize("Cancel"),Lanroro.LocalizationManager.Localize("OK"),"Frame_ChooseBoost","GoToShop");
				// The refused toggle is turned off again, keeping the UI in step with the list.
				GetToggleObjByBoostId(boostItemId).GetComponent<tk2dUIToggleButton>().IsOn=false;
			}
		}
		else
		{
			mChosenBoostItemList.Remove(boostItemId);
			TotalCost_Star-=boostDesc.star;
			TotalCost_Coin-=boostDesc.gold;
		}
	}

	void GoToShop(string reply)
	{
		if(reply=="1")
		{
			mShopMgr.gameObject.SetActive(true);
		}
	}

	GameObject GetToggleObjByBoostId(int boostId)
	{

		// Returns the first toggle whose boost id matches.
		Mgr_ChooseBoostToggle mcbt=System.Array.Find(boostToggles,item=>item.GetComponent<Mgr_ChooseBoostToggle>().mBoostDesc.Id==boostId);
		return mcbt.gameObject;
	}

	public void SetBoostsData(BoostDesc[] boostsArray)
	{
		mBoostsItemArray=boostsArray;
	}
	
	
}
