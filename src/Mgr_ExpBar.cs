/*
 * Shows the player's level and the progress within it on a label and a progress bar, reading both
 * from UserData. Awake fills the bar and the percent label from the current data and stores the
 * level in lastLevel. UpdateUI animates toward newer data. UpdateUIImmediately writes only the
 * labels and lastLevel, not the bar value, so the next UpdateUI compares against the level last
 * written.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class Mgr_ExpBar : Singleton<Mgr_ExpBar> {
		
		OutlineTextmesh otm_level;
		tk2dTextMesh tm_percent;
		tk2dUIProgressBar pb_progress;
		
		int lastLevel;
		
		void Awake () {
				
				otm_level = transform.RecursiveFindType<OutlineTextmesh>("TextMesh_settlelevel");
				tm_percent = transform.RecursiveFindType<tk2dTextMesh>("TextMesh_levelpercent");
				pb_progress = transform.RecursiveFindType<tk2dUIProgressBar>("ProgressBar_exp");
				
				lastLevel = SingletonAuto<UserData>.Instance.level;
				tm_percent.text = Mathf.RoundToInt(SingletonAuto<UserData>.Instance.GetLevelPercentage()*100f) + "%";
				pb_progress.Value = SingletonAuto<UserData>.Instance.GetLevelPercentage();
				
		}
		
		public IEnumerator UpdateUI () {
				
				float duration = 0.5f;
				
				int currLevel = SingletonAuto<UserData>.Instance.level;
				
				// If the level rose, the bar fills to 1, snaps to 0, then rises to the new
				// fraction. For example, 0.8 at level 3 moving to 0.2 at level 4 plays 0.8→1, then
				// 0→0.2. Only one wrap plays even if several levels were gained.
				if (currLevel > lastLevel) {
						HOTween.To (pb_progress, duration, "Value", 1f);
						yield return new WaitForSeconds(duration);
						
						pb_progress.Value = 0f;
						yield return HOTween.To (pb_progress, duration, "Value", SingletonAuto<UserData>.Instance.GetLevelPercentage()).WaitForCompletion();
				}else{
						yield return HOTween.To (pb_progress, duration, "Value", SingletonAuto<UserData>.Instance.GetLevelPercentage()).WaitForCompletion();
				}
				
				UpdateUIImmediately(currLevel, SingletonAuto<UserData>.Instance.GetLevelPercentage());
				
		}
		
		public void UpdateUIImmediately (int level, float expPercent) {
				otm_level.text = level.ToString ();
				tm_percent.text = Mathf.RoundToInt(expPercent*100f) + "%";
				lastLevel = level;
		}
}
