/*
 * A pause panel that toggles two audio settings stored in UserData, opens a localized help view
 * and returns to the menu after a native confirmation dialog. The labels are read again from
 * UserData on each enable and after each toggle. Subclasses reuse these handlers.
 */
using UnityEngine;
using Lanroro;

public class Mgr_Pause : MonoBehaviour {
		
		public GameObject mMenuRootObj;
		
		tk2dTextMesh tm_sound;
		tk2dTextMesh tm_challenge;
		tk2dTextMesh tm_help;
		
		tk2dSprite sp_help;
		
		GameObject mHelpObj;
		
		protected virtual void Awake () {
				
				tm_sound = transform.RecursiveFindType<tk2dTextMesh>("TextMesh_sound");
				tm_challenge = transform.RecursiveFindType<tk2dTextMesh>("TextMesh_challenge");
				tm_help = transform.RecursiveFindType<tk2dTextMesh>("TextMesh_help");
				
				mHelpObj = transform.RecursiveFindObject("help").gameObject;
				sp_help = transform.RecursiveFindType<tk2dSprite>("Sprite_help");
				
		}
		
		protected virtual void OnEnable () {
				
				// An exact type test is used here, not "is", so Mgr_Setting, which derives from
				// this class, opens without pausing the music playlist.
				if (GetType() == typeof(Mgr_Pause)) {
						MasterAudio.PausePlaylist();
				}
				
				RefreshSoundLabel();
				RefreshChallengeLabel();
		}
		
				
				
		protected void OnSoundPress () {
				print("sound");
				
				bool soundOn = SingletonAuto<UserData>.Instance.soundOn;
				SingletonAuto<UserData>.Instance.SetSoundOn(!soundOn);
				
				RefreshSoundLabel();
		}
		
		protected void OnChallengePress () {
				print("challenge");
				
				bool challengeOn = SingletonAuto<UserData>.Instance.challengeOn;
				SingletonAuto<UserData>.Instance.SetMusicOn(!challengeOn);
				
				RefreshChallengeLabel();
		}
		
		protected void OnHelpPress () {
				
				sp_help.SetSprite(LocalizationManager.Localize("help-en"));
				tm_help.text = LocalizationManager.Localize("Help");
				mHelpObj.SetActive (true);
				
		}
		
		protected void OnHelpClosePress () {
				mHelpObj.SetActive (false);
		}
		
	
		
		void BackToMenu () {
				print ("back to Menu");
				// The last two arguments name the object and the method, ConfirmReply, that
				// receive the answer later as a string.
				NativeUtils.ShowAlert(string.Empty, LocalizationManager.Localize("Back to main menu will lose the unfinished progress, are you sure?"), LocalizationManager.Localize("No"), LocalizationManager.Localize("Yes"), "Pause", "ConfirmReply" );
				
		}
		
		void ConfirmReply ( string reply ) {
				// Only the reply "1" closes the game and brings back the menu root. Any other
				// reply leaves the pause panel as it is.
				if ( reply == "1" ) {
						Singleton<GameController>.Instance.CloseGame();
						mMenuRootObj.SetActive(true);
						gameObject.SetActive(false);
				}
		}
		
		
		
		protected void OnClosePress () {

				// This mirrors OnEnable: only the exact base type resumes the playlist that it
				// paused.
				if (GetType() == typeof(Mgr_Pause)) {
						MasterAudio.ResumePlaylist();
				}
				
				gameObject.SetActive(false);
		}
		
		
		
		protected void RefreshSoundLabel () {
				tm_sound.text = SingletonAuto<UserData>.Instance.soundOn ? LocalizationManager.Localize("Sound On") :  LocalizationManager.Localize("Sound Off");
		}
		
		protected void RefreshChallengeLabel () {
				tm_challenge.text = SingletonAuto<UserData>.Instance.challengeOn ? LocalizationManager.Localize("Music On") :  LocalizationManager.Localize("Music Off");
		}
		
}
