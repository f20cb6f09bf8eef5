/*
 * Runs a five-second revive countdown that ends in OnUserCancelled unless the player pays 10 stars
 * to trigger OnUserRevived. Enabling the object restarts the tween. Buying or closing pauses it,
 * and a failed purchase either opens the shop or resumes the countdown through the native alert
 * reply sent to Confirm.
 */
using UnityEngine;
using Holoville.HOTween;

public class Mgr_BuyMoreBalls : Singleton<Mgr_BuyMoreBalls>
{
	public System.Action OnUserCancelled;
	public System.Action OnUserRevived;

	int reviveTimes;
	int cost;
	NumberLabel nl_countDown;

	Tweener tweener;

	void Awake()
	{
		cost=10;
		nl_countDown=GameExtension.RecursiveFindType<NumberLabel>(transform,"TextMesh_countdown");
	}

	void OnEnable()
	{
		// A tween left over from an earlier showing is stopped, so only one countdown drives the
		// label.
		if(tweener!=null)
		{
			if(!tweener.isComplete)
			{
				tweener.Kill();
			}
			tweener=null;
		}
		reviveTimes=1;
		nl_countDown.Number=5;
		// Starting at -1 makes the first update play the tick, and after that it plays each time
		// the whole number drops, as from 5 to 4.
		int old=-1;
		tweener=HOTween.To(nl_countDown,5,new TweenParms().
		                   Prop("Number",0).
		                   Ease(EaseType.Linear).
		                   OnComplete(OnCountdownComplete).
		                   OnUpdate(()=>
		         {
			int cur=(int)nl_countDown.Number;
			if(old!=cur)
			{
				old=cur;
				MasterAudio.PlaySound("se-timeleft");
			}
		}));
	}

	public bool CanRevive()
	{
		// Returns true only after Clear sets the counter to 0; OnEnable sets it to 1.
		return reviveTimes==0;
	}

	public void Clear()
	{
		reviveTimes=0;
		if(tweener!=null&&!tweener.isComplete)
			tweener.Kill();
		tweener=null;
	}

	void PauseCountdown()
	{
		if(tweener!=null && !tweener.isComplete)
			tweener.Pause();
	}

	void ResumeCountdown()
	{
		if(tweener!=null)
		tweener.Play();
	}

	void OnCountdownComplete()
	{
		if(OnUserCancelled!=null)
			OnUserCancelled();
	}

	void OnClosePress()
	{
		// The countdown is paused first, so its completion cannot raise the cancel callback a
		// second time.
		PauseCountdown();
		if(OnUserCancelled!=null)
			OnUserCancelled();
	}

	void OnBuyPress()
	{
		PauseCountdown();
		if(Lanroro.StoreManager.Instance.CanConsumeProduct("Stars",cost))
		{
			Lanroro.StoreManager.Instance.ConsumeProduct("Stars",cost);
			if(OnUserRevived!=null)
				OnUserRevived();
		}
		else
		{
			// The alert's answer goes back through the named object and the Confirm method below.
			NativeUtils.ShowAlert(string.Empty,"Stars not enough, buy some ?","Cancel","OK","BuyMoreBalls","Confirm");
		}

	}

	public void BuyStarsConfirm()
	{
		// Checks the balance again after the shop visit, and resumes the countdown if it is still
		// too low.
		if(Lanroro.StoreManager.Instance.CanConsumeProduct("Stars",cost))
		{
			Lanroro.StoreManager.Instance.ConsumeProduct("Stars",cost);
			if(OnUserRevived!=null)
				OnUserRevived();
		}
		else
		{
			ResumeCountdown();
		}
	}

	void Confirm(string reply)
	{
		// A reply of "1" opens the shop and "0" resumes the countdown.
		if(reply=="1"){
			GameHUD.Instance.ShowShop();
			
		}else if(reply=="0"){
			ResumeCountdown();
		}
	}

}
