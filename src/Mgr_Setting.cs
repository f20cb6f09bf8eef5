/*
 * A settings panel built on the pause panel that adds a Facebook login toggle and buttons for the
 * leaderboard and achievements screens. While enabled it listens for Facebook login and logout
 * events and relabels itself; OnDisable removes those handlers.
 */
using UnityEngine;
using Lanroro;

public class Mgr_Setting : Mgr_Pause {

		tk2dTextMesh tm_fackbookDetail;
		
		GameObject starObj;
		
		protected override void Awake () {
				
				base.Awake ();
				
				tm_fackbookDetail = transform.RecursiveFindType<tk2dTextMesh>("TextMesh_facebookdetail");
				starObj = transform.RecursiveFindObject("Sprite_star").gameObject;
				
		}
		
		protected override void OnEnable () {
				
				base.OnEnable();
				
				// These pair with the removals in OnDisable, so repeated enabling leaves one
				// handler of each kind.
				FacebookManager.onFacebookLogined += 
						RefreshFacebook;
				
				FacebookManager.onFacebookLogout +=
						RefreshFacebook;
				
				RefreshFacebook();
		}

		void OnDisable() {
				FacebookManager.onFacebookLogined -= 
						RefreshFacebook;
				
				FacebookManager.onFacebookLogout -=
						RefreshFacebook;
		}

		void OnFaceBookPress () {
				if( Singleton<FacebookTournament>.Instance.IsFacebookAvailable()){
						SingletonAuto<FacebookManager>.Instance.Logout();
						print ("facebook logout");
				}else{
						SingletonAuto<FacebookManager>.Instance.Login();
						print ("facebook login");
				}
		}
		
		void OnBillbordPress () {
				SingletonAuto<GameCenter>.Instance.ShowLeaderboardUI();
		}
		
		void OnAchievementPress () {
				SingletonAuto<GameCenter>.Instance.ShowAchievementsUI();
		}
		
		/// <summary>
		/// This overload has the shape the events need. The success flag is ignored and the label
		/// is read again from the current state.
		/// </summary>
		void RefreshFacebook ( bool isSucc ) {
				RefreshFacebook();
		}
		
		void RefreshFacebook () {
				if( Singleton<FacebookTournament>.Instance.IsFacebookAvailable()){
						tm_fackbookDetail.text = LocalizationManager.Localize("Logout Facebook");
						starObj.SetActive(false);
				}else{
						// The star and the reward text appear only while the user has never logged
						// in before.
						tm_fackbookDetail.text = SingletonAuto<UserData>.Instance.everLoginedFacebook ? LocalizationManager.Localize("Login Facebook") : LocalizationManager.Localize("Login Facebook for 50");
						starObj.SetActive ( !SingletonAuto<UserData>.Instance.everLoginedFacebook );
				}
		}
		
}
