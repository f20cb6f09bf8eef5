/*
 * Base for singleton config components that load a content object of type Y and then run Setup.
 * Awake starts Initialize, which raises Common.initializingConfigsCount, starts the read chain and
 * polls every frame until content is set, then calls Setup, sets ready and lowers the counter. The
 * chain tries the persisted copy, then streaming assets asynchronously, then resources; if
 * resources give nothing usable it requests Application.Quit when content is still null and starts
 * the remote load when readFromRemote is set.
 */
using UnityEngine;
using System.Collections;
using System.Reflection;

namespace Lanroro
{
    public abstract class Config<T, Y> : SingletonAuto<T>
        where T : MonoBehaviour
        where Y : class
    {
        public string configName;
        public bool readFromStreaming;
        public bool readFormPersist;
        public bool readFromRemote;

        [System.NonSerialized]
        public bool ready = false;

        [System.NonSerialized]
        public Y content;

        private void Awake()
        {
            name = GetType().Name;
            StartCoroutine(Initialize());
        }

        private IEnumerator Initialize()
        {
            // StartCoroutine runs this body up to the first yield at once, so the counter rises
            // inside Awake and anything waiting on it sees the change in the same frame.
            Common.initializingConfigsCount++;            

            name = GetType().Name;
            ready = false;

            ReadConfig1();
            // If no source ever sets content, Setup never runs and the counter stays raised.
            while (content == null)
                yield return null;
            Setup();
            ready = true;

            Common.initializingConfigsCount--;

            yield break;
        }

        /// <summary>
        /// Subclasses can override to convert the raw object; returning false makes the read chain
        /// move on to the next source. The default cast throws if obj is not a Y.
        /// </summary>
        protected virtual bool ParseContent(System.Object obj)
        {
            content = (Y)obj;
            return true;
        }

        private void ReadConfig1()
        {
            ready = false;

            if (readFormPersist)
            {
                // This local shadows the content field; the field is set only through
                // ParseContent.
                System.Object content = Common.LoadPersistConfig(configName);
                if(content != null && ParseContent(content))
                    return;
            }

            if (readFromStreaming)
                StartCoroutine(Common.GetStreamingAssetConfigString(configName, (obj) => {
                    if(obj != null && ParseContent(obj))
                        return;

                    // roll back to second one
                    ReadConfig2();
                }));
            else ReadConfig2();
        }

        private void ReadConfig2()
        {            
            System.Object content = Common.LoadResourceConfig(configName);
            if (content != null && ParseContent(content))            
                return;
            
            if (this.content == null)
                Application.Quit();

            if (readFromRemote)
                StartCoroutine(Common.LoadRemoteConfig(configName));
        }

        protected abstract void Setup();

        protected void RegisterPlugin(string pluginName)
        {
            System.Type ty = System.Type.GetType(pluginName);
            if (ty == null)
            {
                Debug.LogError("Can not find plugin: " + pluginName);
                return;
            }

            MethodInfo m = ty.GetMethod("Register");
            
            if (m == null)
            {
                Debug.LogError("Can not register plugin: " + pluginName);
                return;
            }

            // Register is invoked with no target and no arguments, so it has to be a public static
            // method taking no parameters.
            m.Invoke(null, null);
            
        }
    }
}
