/*
 * Shows one boost upgrade row in the shop, with its localized name, description, upgrade price,
 * icon and level bar. Pressing the row or its buy button forwards the row index or the boost id to
 * Mgr_Shop by message. Enabling the row refreshes it and folds it, and SetData must be called
 * before enabling because RefreshUI reads mBoostDesc.
 */
using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;

public class Mgr_UpgradeItem : MonoBehaviour
{
	GameObject Root_on,Root_off,Root_general;
	GameObject buyButtonObj,coinSpriteObj,foldSpriteObj;
	tk2dUIToggleButton mToggleButton;
	tk2dSprite sp_icon,sp_progress;

	tk2dTextMesh tm_title,tm_detail;
	NumberLabel nl_price;

	public BoostDesc mBoostDesc;
	public int index;

	
	/// <summary>
	/// The on and off positions differ only in height, so the shared content sits higher when the
	/// row is expanded.
	/// </summary>
	Vector3 OnPos=new Vector3(2.47f,-0.25f,-0.1f);
	Vector3 OffPos=new Vector3(2.47f,-0.5f,-0.1f);

	Dictionary<int,string>mIdIconSpriteMap;
	void Awake()
	{
		Root_on=GameExtension.RecursiveFindObject(transform,"Root_on").gameObject;
		Root_off=GameExtension.RecursiveFindObject(transform,"Root_off").gameObject;
		Root_general=GameExtension.RecursiveFindObject(transform,"Root_general").gameObject;
		buyButtonObj=GameExtension.RecursiveFindObject(transform,"Button_buy").gameObject;
		coinSpriteObj=GameExtension.RecursiveFindObject(transform,"Sprite").gameObject;
		foldSpriteObj=GameExtension.RecursiveFindObject(transform,"Sprite_fold").gameObject;

		mToggleButton=GetComponent<tk2dUIToggleButton>();
		sp_icon=GameExtension.RecursiveFindType<tk2dSprite>(transform,"Sprite_icon");
		sp_progress=GameExtension.RecursiveFindType<tk2dSprite>(transform,"Sprite_progress");
		tm_title=GameExtension.RecursiveFindType<tk2dTextMesh>(transform,"TextMesh_title");
		tm_detail=GameExtension.RecursiveFindType<tk2dTextMesh>(transform,"TextMesh_detail");
		nl_price=GameExtension.RecursiveFindType<NumberLabel>(transform,"TextMesh_price");
		mIdIconSpriteMap=new Dictionary<int, string>();
		// Only ids 4, 5, 6, 7 and 10 have icons, and RefreshUI throws for any other id.
		mIdIconSpriteMap.Add(4,"maingame_item_bomb");
		mIdIconSpriteMap.Add(5,"maingame_item_fire");
		mIdIconSpriteMap.Add(6,"maingame_item_color");
		mIdIconSpriteMap.Add(7,"maingame_item_chain");
		mIdIconSpriteMap.Add(10,"maingame_item_double");
	}
	void OnEnable()
	{
		RefreshUI();
		Untoggled();
	}

	public void RefreshUI()
	{
		tm_title.text=Lanroro.LocalizationManager.Localize(mBoostDesc.name);
		string desc=Lanroro.LocalizationManager.Localize(GameData.Instance.GetUpgradeBoost(mBoostDesc.Id).desc);
		tm_detail.text=GameTool.instance.CutString(desc,28);
		nl_price.Number=UserData.Instance.GetBoostUpgradeCoins(mBoostDesc.Id);
		sp_icon.SetSprite(mIdIconSpriteMap[mBoostDesc.Id]);

		int level=UserData.Instance.GetBoostLevel(mBoostDesc.Id);
		// At level 6 the buy button, price, coin sprite and fold sprite are all hidden.
		buyButtonObj.SetActive(level!=6);
		nl_price.gameObject.SetActive(level!=6);
		coinSpriteObj.SetActive(level!=6);
		foldSpriteObj.SetActive(level!=6);

		sp_progress.SetSprite(GetProgressSpriteNameByLevel(level));
	}

	public void SetData(BoostDesc boostDesc)
	{
		mBoostDesc=boostDesc;
	}

	string GetProgressSpriteNameByLevel(int level)
	{
		// Level 3, for example, gives "upgrade_powerbar03".
		return "upgrade_powerbar0"+level;
	}

	void OnTogglePress()
	{
		// The shop is told this row's index before the row expands itself.
		Mgr_Shop.Instance.SendMessage("OnUpgradeTogglePress",index);
		mToggleButton.IsOn=true;
		Root_on.SetActive(true);
		Root_off.SetActive(false);
		SetRoot_generalPos(true);
	}

	void Untoggled()
	{
		mToggleButton.IsOn=false;
		Root_on.SetActive(false);
		Root_off.SetActive(true);
		SetRoot_generalPos(false);
	}

	void OnBuyPress()
	{
		Mgr_Shop.Instance.SendMessage("OnUpgradeBuyPress",mBoostDesc.Id);

	}

	void SetRoot_generalPos(bool isOn)
	{
		Root_general.transform.localPosition=isOn?OnPos:OffPos;
	}
}
