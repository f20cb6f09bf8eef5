/*
 * Fills in one weekly leaderboard row from a WeeklyRecord and wires its login and award buttons.
 * SetData must run before the row is enabled, because OnEnable builds the whole row from
 * mWeeklyRecord. Ranks 1 to 3 get medal sprites and others get ordinal text, and the row's own
 * entry has its own background. Award progress appears only for real entries of other players,
 * with a claim button once the tournament allows the award.
 */
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

public class Mgr_WeekRecordItem:MonoBehaviour
{
	public WeeklyRecord mWeeklyRecord;
	tk2dSprite sp_rank,sp_bg;
	GameObject iconObj,awardButtonObj,loginButtonObj;
	tk2dTextMesh tm_rank,tm_name,tm_progress;
	tk2dUIProgressBar pb_progress;
	NumberLabel nl_score;

	GameObject awardkObj;

	Dictionary<int,string>rankSpritenameMap;

	tk2dUIItem mLoginButtonUIITem,mAwardButtonUIItem;
	void Awake()
	{
		sp_bg=GameExtension.RecursiveFindType<tk2dSprite>(transform,"Sprite_bg");
		sp_rank=GameExtension.RecursiveFindType<tk2dSprite>(transform,"Sprite_rank");

		iconObj=GameExtension.RecursiveFindObject(transform,"SpriteTexture_icon").gameObject;
		awardkObj=GameExtension.RecursiveFindObject(transform,"Award").gameObject;
		tm_rank=GameExtension.RecursiveFindType<tk2dTextMesh>(transform,"TextMesh_rank");

		tm_name=GameExtension.RecursiveFindType<tk2dTextMesh>(transform,"TextMesh_name");
		tm_progress=GameExtension.RecursiveFindType<tk2dTextMesh>(transform,"TextMesh_awardProgress");
		awardButtonObj=GameExtension.RecursiveFindObject(transform,"Button_award").gameObject;
		pb_progress=GameExtension.RecursiveFindType<tk2dUIProgressBar>(transform,"ProgressBar_award");
		nl_score=GameExtension.RecursiveFindType<NumberLabel>(transform,"TextMesh_score");
		loginButtonObj=GameExtension.RecursiveFindObject(transform,"Button_facebook").gameObject;
		mLoginButtonUIITem=loginButtonObj.GetComponent<tk2dUIItem>();
		mAwardButtonUIItem=awardButtonObj.GetComponent<tk2dUIItem>();

		rankSpritenameMap=new Dictionary<int, string>();
		// Ranks 1 to 3 use these sprites, and RefreshUI only looks them up for ranks of 3 or less.
		rankSpritenameMap.Add(1,"weeklyRecord_icon_1st");
		rankSpritenameMap.Add(2,"weeklyRecord_icon_2nd");
		rankSpritenameMap.Add(3,"weeklyRecord_icon_3rd");
	}

	void OnEnable()
	{
		RefreshUI();
	}

	void OnDisable()
	{
		mLoginButtonUIITem.OnClick-=FaceBookLoginPress;
		mAwardButtonUIItem.OnClick-=OnAwardPress;
	}

	void RefreshUI()
	{
		// Handlers are removed first, so refreshing again, as OnAwardPress does, never attaches
		// them twice.
		mLoginButtonUIITem.OnClick-=FaceBookLoginPress;
		mAwardButtonUIItem.OnClick-=OnAwardPress;

		sp_rank.gameObject.SetActive(mWeeklyRecord.rank<=3);
		if(sp_rank.gameObject.activeInHierarchy)
		{
			sp_rank.SetSprite(rankSpritenameMap[mWeeklyRecord.rank]);
		}
		tm_rank.gameObject.SetActive(mWeeklyRecord.rank>3);
		if(tm_rank.gameObject.activeInHierarchy)
		{
			int last=mWeeklyRecord.rank%10;
			// Builds the ordinal: 22 has last digit 2 and tens digit 2, giving "22nd", while 12
			// has tens digit 1 and gives "12th".
			tm_rank.text=mWeeklyRecord.rank+(last>=1&&last<=3&&mWeeklyRecord.rank%100/10!=1?new string[]{"st","nd","rd"}[last-1]:"th");
		}

		if(mWeeklyRecord.isMe)
		{
			sp_bg.SetSprite("weeklyRecord_userbar01");
		}
		else
		{
			// Other players' rows alternate backgrounds by rank parity.
			if(mWeeklyRecord.rank%2==0)
			{
				sp_bg.SetSprite("weeklyRecord_userbar02");
			}
			else
			{
				sp_bg.SetSprite("weeklyRecord_userbar03");
			}
		}

		tm_name.text=mWeeklyRecord.isMe?"You":mWeeklyRecord.name;

		nl_score.Number=mWeeklyRecord.score;


		// Placeholder entries use a named sprite, and real entries get their picture through
		// RefreshIconTexture.
		if(mWeeklyRecord.isFake)
		{
			iconObj.GetComponent<tk2dSlicedSprite>().SetSprite(mWeeklyRecord.spriteName);
		}


		// The login button appears only on the player's own placeholder row while Facebook is not
		// available.
		if(mWeeklyRecord.isFake&&mWeeklyRecord.isMe&&!FacebookTournament.Instance.IsFacebookAvailable())
		{
			loginButtonObj.SetActive(true);
			mLoginButtonUIITem.OnClick+=FaceBookLoginPress;
		}
		else
		{
			loginButtonObj.SetActive(false);
		}

		if(mWeeklyRecord.isFake||mWeeklyRecord.isMe)
		{
			awardkObj.SetActive(false);
		}
		else
		{
			awardkObj.SetActive(true);
			float awardPercent=FacebookTournament.Instance.GetAwardPercent(mWeeklyRecord.id);
			int played=FacebookTournament.Instance.GetPlayTimes(mWeeklyRecord.id);
			int target=FacebookTournament.Instance.GetAwardTarget(mWeeklyRecord.id);
			print("playedTime:"+played+":"+target+":"+awardPercent);
			bool canAward=FacebookTournament.Instance.CanAward(mWeeklyRecord.id);
			// The claim button is wired only when claiming is allowed; otherwise a played/target
			// count, such as "3/5", is shown.
			if(canAward)
			{
				mAwardButtonUIItem.sendMessageTarget=gameObject;
				mAwardButtonUIItem.OnClick+=OnAwardPress;
			}
			awardButtonObj.SetActive(canAward);
			pb_progress.Value=awardPercent;
			tm_progress.gameObject.SetActive(!canAward);
			if(!canAward)
			{
				tm_progress.text=played+"/"+target;
			}
		}
		
	}

	void FaceBookLoginPress()
	{
		Debug.Log("FaceBookLoginPress:"+mWeeklyRecord.name);
		Lanroro.FacebookManager.Instance.Login();
	}

	public void RefreshIconTexture(Texture2D tex)
	{
		print("icon refresh");
		if(tex!=null)
		{
			iconObj.GetComponent<tk2dSpriteFromTexture>().texture=tex;
			iconObj.GetComponent<tk2dSpriteFromTexture>().ForceBuild();
		}
		else
		{
			print("icon null");
		}
	}

	public void SetData(WeeklyRecord wr)
	{
		mWeeklyRecord=wr;
	}

	void OnAwardPress()
	{
		print("award!:"+mWeeklyRecord.name);
		FacebookTournament.Instance.Award(mWeeklyRecord.id);
		// Refreshing after the claim rebuilds the award section from the tournament's updated
		// state.
		RefreshUI();
	}
}
