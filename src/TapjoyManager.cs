/*
 * Connects to Tapjoy at Awake and turns earned tap points into an in-game reward. After connect
 * and after an offer view closes, it queries the balance. Charge spends the whole balance, and the
 * spent-points callback raises tapjoyEarnedHandler with that amount. Charging is skipped while the
 * offer wall is open.
 */
using UnityEngine;

public class TapjoyManager : MonoBehaviour {
	
	// Edit for your own values
	public string iOS_appId;
	public string iOS_secret;
	public string android_appId;
	public string android_secret;
	
	public static TapjoyManager instance;
	public event OnTapjoyEarned tapjoyEarnedHandler;
	
	public delegate void OnTapjoyEarned(int coins);
	
	/// <summary>
	/// Amount of the spend in flight. Nonzero means a spend is pending, so Charge starts no second
	/// one.
	/// </summary>
	private int charging;
	private bool showingOffer = false;
	
	void Awake ()
	{
		instance = this;
		
		#region Register for events
		TapjoyPlugin.connectCallSucceeded += TapjoyConnectSuccess;
		TapjoyPlugin.getFullScreenAdSucceeded += FullScreenAdLoaded;
		TapjoyPlugin.viewClosed += TapjoyViewClosed;
		TapjoyPlugin.getDailyRewardAdSucceeded += DailyRewardAdLoaded;
		TapjoyPlugin.getTapPointsSucceeded += TapPointsLoaded;
		TapjoyPlugin.spendTapPointsSucceeded += TapPointsSpent;
		#endregion
			
		#region Initial Setup
		// Set Debug Logging
		TapjoyPlugin.EnableLogging(true);
		
		// Request TapjoyConnect Call

		TapjoyPlugin.RequestTapjoyConnect(android_appId, android_secret);
		#endregion

	}
	
	public void ShowOffers() {
		TapjoyPlugin.ShowOffers();
		showingOffer = true;
	}
	
	void TapjoyConnectSuccess() {
		// Check the value of the user TAP points, set
		TapjoyPlugin.GetTapPoints();
	}

	void FullScreenAdLoaded()
	{
		TapjoyPlugin.ShowFullScreenAd();
	}
	void TapjoyViewClosed(TapjoyViewType type)
	{
		showingOffer = false;
		TapjoyPlugin.GetTapPoints();
	}
	
	void DailyRewardAdLoaded()
	{
	}
	
	void TapPointsLoaded( int points )
	{
		Debug.Log("Tap Points: " + TapjoyPlugin.QueryTapPoints());
		// Points loaded while the offer wall is open are left alone. TapjoyViewClosed queries
		// again once it closes.
		if ( showingOffer == false ) {
		Charge();
		}
	}
	void TapPointsSpent( int points ) {
		if ( tapjoyEarnedHandler != null ) {
			tapjoyEarnedHandler( charging );
		}
		charging = 0;
		// Charges again in case points arrived during the spend. If the new balance is 0, the loop
		// stops.
		Charge();
	}
	
	void Charge() {
		if ( charging == 0 ) {
			
			charging = TapjoyPlugin.QueryTapPoints();
			if ( charging != 0 ) {
				TapjoyPlugin.SpendTapPoints( charging );
			}
		}
	}
}
