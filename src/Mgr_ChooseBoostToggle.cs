/*
 * One entry in the boost list. SetData shows the localized name and either the unlock level, while
 * the boost is unavailable, or its price in stars when star is positive, otherwise in coins. A
 * press flips the toggle button and the toggle control to the same state and sends the boost Id to
 * Mgr_ChooseBoost. Presses on unavailable boosts are ignored, and SetData must run before any
 * press.
 */
using UnityEngine;
using Lanroro;

public class Mgr_ChooseBoostToggle : MonoBehaviour
{
	public BoostDesc mBoostDesc;
	public tk2dTextMesh tm_name;
	public tk2dTextMesh tm_cost;

	public void SetData(BoostDesc boostDesc)
	{
		mBoostDesc = boostDesc;
		tm_name.text = LocalizationManager.Localize(boostDesc.name);
		if(!SingletonAuto<UserData>.Instance.IsBoostAvailable(boostDesc.Id))
		{
			tm_cost.text = LocalizationManager.Localize("Level") + " " + boostDesc.Level;
		}
		else
		{
			tm_cost.text = boostDesc.star > 0 ? boostDesc.star + " " + LocalizationManager.Localize("stars") : boostDesc.gold + " " + LocalizationManager.Localize("coins");
		}
	}

	void OnTogglePress()
	{
		if(!SingletonAuto<UserData>.Instance.IsBoostAvailable(mBoostDesc.Id)) return;

		tk2dUIToggleButton button = GetComponent<tk2dUIToggleButton>();
		button.IsOn = !button.IsOn;
		GetComponent<tk2dUIToggleControl>().IsOn = button.IsOn;
		Mgr_ChooseBoost.Instance.SendMessage("OnBoostItemToggled", mBoostDesc.Id);
	}
}
