/*
 * Shows a single big-sale boost offer and records whether the player took it. SetData must be
 * called before the object is enabled, because OnEnable fills the title, text, icon and price from
 * that boost. Both buttons hand control back to Mgr_Base through its StartGame message, which
 * reads hasChosen to decide whether to charge for the boost and add it.
 */
using UnityEngine;
using System.Collections.Generic;

public class Mgr_BigSell:MonoBehaviour
{
	public BoostDesc mBoostDesc;
	public bool hasChosen;
	public Dictionary<int,string> mIdSpriteMap;
	tk2dTextMesh tm_title,tm_name,tm_detail,tm_prompt,tm_num;
	tk2dSprite sp_icon,sp_costicon;

	void Awake()
	{
		mIdSpriteMap=new Dictionary<int, string>();
		// Only ids 5 to 9 have icons, and any other id makes the lookup in OnEnable throw.
		mIdSpriteMap.Add(5,"maingame_item_fire");
		mIdSpriteMap.Add(6,"maingame_item_color");
		mIdSpriteMap.Add(7,"maingame_item_chain");
		mIdSpriteMap.Add(8,"maingame_item_smoke");
		mIdSpriteMap.Add(9,"maingame_item_ball_colleciton");
		sp_icon=GameExtension.RecursiveFindType<tk2dSprite>(transform,"Sprite_icon");
		sp_costicon=GameExtension.RecursiveFindType<tk2dSprite>(transform,"Sprite_costicon");
		tm_title=GameExtension.RecursiveFindType<tk2dTextMesh>(transform,"TextMesh_title");
		tm_name=GameExtension.RecursiveFindType<tk2dTextMesh>(transform,"TextMesh_name");
		tm_detail=GameExtension.RecursiveFindType<tk2dTextMesh>(transform,"TextMesh_detail");
		tm_prompt=GameExtension.RecursiveFindType<tk2dTextMesh>(transform,"TextMesh_prompt");
		tm_num=GameExtension.RecursiveFindType<tk2dTextMesh>(transform,"TextMesh_num");
	}
	void OnEnable()
	{
		hasChosen=false;
		tm_title.text=mBoostDesc.name;
		tm_name.text=mBoostDesc.name;
		tm_detail.text=GameTool.instance.CutString(mBoostDesc.Description,28);
		// The count label appears only for bundles of more than one.
		tm_num.gameObject.SetActive(mBoostDesc.num>1);
		tm_num.text="x "+mBoostDesc.num;
		sp_icon.SetSprite(mIdSpriteMap[mBoostDesc.Id]);
		// The price is in stars whenever the star price is positive, and in gold otherwise.
		bool isStar=mBoostDesc.star>0;
		tm_prompt.text=isStar?mBoostDesc.star.ToString():mBoostDesc.gold.ToString();
		string resource=isStar?"icon_star_s":"icon_gold_s";
		sp_costicon.SetSprite(resource);
	}

	void OnYesPress()
	{
		string key=mBoostDesc.star>0?"Stars":"Coins";
		int value=mBoostDesc.star>0?mBoostDesc.star:mBoostDesc.gold;

		// The check adds the chooser's total in the same currency, so a 5-star offer plus 10 stars
		// of chosen boosts needs 15 stars.
		if(Lanroro.StoreManager.Instance.CanConsumeProduct(key,value+(mBoostDesc.star>0?Mgr_ChooseBoost.Instance.TotalCost_Star:Mgr_ChooseBoost.Instance.TotalCost_Coin)))
		{
			// This is set before StartGame runs, because StartGame reads it to charge for the
			// boost and add it.
			hasChosen=true;
			Mgr_Base.Instance.SendMessage("StartGame");
			gameObject.SetActive(false);
		}
		else
		{
			NativeUtils.ShowMessage(string.Empty,"Not enough "+key,"OK");
			hasChosen=false;
		}
	}

	void OnNoPress()
	{
		hasChosen=false;
		Mgr_Base.Instance.SendMessage("StartGame");
		gameObject.SetActive(false);
	}

	public void SetData(BoostDesc bd)
	{
		mBoostDesc=bd;
	}
}
