/*
 * When Escape is pressed, shows a localized native quit dialog that replies to QuitGame on this
 * object. Only the reply "0" quits the application.
 */
using UnityEngine;
using Lanroro;

public class Mgr_QuitGame : MonoBehaviour {

		// Use this for initialization
		void Start () {
				
		}
		
		// Update is called once per frame
		void Update () {
						
				if (Input.GetKeyDown(KeyCode.Escape)) {
						
						NativeUtils.ShowAlert( LocalizationManager.Localize("Confirm Exit?"),  LocalizationManager.Localize("Do you want to quit the game?"), LocalizationManager.Localize("Okay"), LocalizationManager.Localize("Cancel"), gameObject.name, "QuitGame" );
				}
				
				
		}
		
		void QuitGame ( string quit ) {
				if ( quit == "0" ) {
						Application.Quit();
				}
		}
}
