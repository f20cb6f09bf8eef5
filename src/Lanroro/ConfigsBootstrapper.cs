/*
 * Runs the startup scene that brings every config up before play. Start reads the channel string,
 * starts the country-code lookup without waiting for it, activates the common group and waits
 * until Common.initializingConfigsCount is zero, then does the same for the configs group. It then
 * marks configs initialized, enables autoStarts and loads the scene to continue to.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

namespace Lanroro
{
    public class ConfigsBootstrapper : MonoBehaviour
    {
        public GameObject configs;
        public GameObject common;
        public GameObject autoStarts;

        public int nextLevel = 1;

        /// <summary>
        /// -1 means no scene sent the player here through LoadConfigs, so Start goes to nextLevel
        /// instead.
        /// </summary>
        public static int preLevel = -1;

        public static void LoadConfigs(int level)
        {            
            if (Common.configsInitialized)
                return;

            Debug.Log("loading default scene");
            preLevel = Application.loadedLevel;
            Application.LoadLevel(level);
        }

        private IEnumerator Start()
        {        
            string channel = null;
            yield return StartCoroutine (Common.GetStreamingAssetConfigString("_channel.bin", (string obj) => {
                channel = obj;
            }));
            Common.channel = channel;

            StartCoroutine(Common.GetCountryCode());

            common.SetActive(true);

			while(Common.initializingConfigsCount != 0)
                yield return null;

            configs.SetActive(true);

            while (Common.initializingConfigsCount != 0)
                yield return null;

            Common.configsInitialized = true;
            autoStarts.SetActive(true);
            Debug.Log("time:" + Time.timeSinceLevelLoad);
			
            if (preLevel == -1)
                Application.LoadLevel(nextLevel);
            else
                Application.LoadLevel(preLevel);
            
            Debug.Log("time:" + Time.timeSinceLevelLoad);

			Holoville.HOTween.HOTween.Init(true, true, true);
			
			Holoville.HOTween.HOTween.EnableOverwriteManager(false);
        }
    }
}
