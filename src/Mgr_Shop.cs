/*
 * Builds the upgrade list in Awake, one item per GameData boost, and answers the items' messages.
 * A toggle sends Untoggled to every other item. A buy upgrades through UserData, then either
 * refreshes the matching item or shows a localized coins message. Close hides the shop.
 */
using UnityEngine;
using System.Collections.Generic;
using Lanroro;

public class Mgr_Shop : Singleton<Mgr_Shop>
{
	public Mgr_UpgradeItem itemPrefab;
	public Transform itemsRoot;
	public Vector3 itemOffset = new Vector3(0, -1.2f, 0);

	List<Mgr_UpgradeItem> items = new List<Mgr_UpgradeItem>();

	void Awake()
	{
		UpgradableBoost[] boosts = SingletonAuto<GameData>.Instance.upgradeBoosts;
		for(int i = 0; i < boosts.Length; i++)
		{
			Mgr_UpgradeItem item = Instantiate(itemPrefab) as Mgr_UpgradeItem;
			item.name = "Upgrade" + boosts[i].boostIndex;
			item.transform.parent = itemsRoot;
			// Item i sits at itemOffset * i under itemsRoot: with the default offset the third
			// item (i = 2) is at (0, -2.4, 0).
			item.transform.localPosition = itemOffset * i;
			item.SetData(SingletonAuto<GameData>.Instance.GetBoost(boosts[i].boostIndex));
			item.index = i;
			item.gameObject.SetActive(true);
			items.Add(item);
		}
	}

	void OnUpgradeTogglePress(int index)
	{
		foreach(Mgr_UpgradeItem item in items)
		{
			if(item.index != index) item.SendMessage("Untoggled");
		}
	}

	void OnUpgradeBuyPress(int id)
	{
		if(SingletonAuto<UserData>.Instance.UpgradeBoost(id))
		{
			items.Find(item => item.mBoostDesc.Id == id).RefreshUI();
		}
		else
		{
			NativeUtils.ShowMessage(string.Empty, LocalizationManager.Localize("Not enough coins"), LocalizationManager.Localize("OK"));
		}
	}

	void OnClosePress()
	{
		gameObject.SetActive(false);
	}
}
