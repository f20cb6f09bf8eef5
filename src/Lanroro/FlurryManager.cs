/*
 * Opens a Flurry analytics session for the lifetime of this singleton and forwards events to
 * FlurryAgent. Awake renames the GameObject to targetName, reads the API key from Common.config
 * once per process through the static initialised flag, and starts the session; OnDestroy ends it
 * after the base cleanup.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Lanroro
{
    public class FlurryManager : SingletonAuto<FlurryManager>
    {    
        public static string apiKey;    
        public static string targetName = "FlurryManger";

        private static bool initialised;

        public void Initialise()
        {
            if (initialised)
                return;

            initialised = true;
            apiKey = Common.config.flurry;
        }

        private void Awake()
        {
            name = targetName;

            if (!initialised)
                Initialise();
            FlurryAgent.Instance.onStartSession(apiKey);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            FlurryAgent.Instance.onEndSession();
        }

        public void LogEvent(string eventName)
        {        
            FlurryAgent.Instance.logEvent(eventName);
        }

        public void LogEvent(string eventName, Dictionary<string, string> dict)
        {        
            FlurryAgent.Instance.logEvent(eventName, dict);
        }
    }
}
