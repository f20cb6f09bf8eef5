/*
 * Applies per-language values to members of sibling components when the object wakes. Localize
 * picks the language index from the localization manager, PrepareLocalize parses the JSON field
 * map and that language's value profile, and ApplyLocalizeProfile writes each value through
 * reflection; entries flagged true are applied in Awake and the rest in Start, after which the
 * component removes itself in play mode.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Lanroro
{
    [Serializable]
    public class LocalizeObjectProfile
    {
        /// <summary>
        /// keys and values are parallel lists: values[i] is the object for keys[i], so values needs
        /// at least as many items as keys.
        /// </summary>
        public List<string> keys = new List<string>();
        public List<UnityEngine.Object> values = new List<UnityEngine.Object>();

        private Dictionary<string, UnityEngine.Object> dict;

        public UnityEngine.Object GetObject(string key)
        {
            // The lookup is built once on first use, so later edits to the lists are not seen;
            // with duplicate keys the last one wins.
            if (dict == null)
            {
                dict = new Dictionary<string, UnityEngine.Object>();
                for (var i = 0; i < keys.Count; i++)
                {
                    dict[keys[i]] = values[i];
                }
            }
            UnityEngine.Object ret = null;
            if (dict.TryGetValue(key, out ret))
            {
                return ret;
            }
            return null;
        }
    }

    public class LocalizeGameObject : MonoBehaviour
    {
        public string fieldTypeStr;
        public List<SystemLanguage> languages;
        public List<string> profiles;

        public List<LocalizeObjectProfile> objectProfiles;

        private Dictionary<string, object> dict;
        private Dictionary<string, bool> fieldTypes;
        private LocalizeObjectProfile currentObjectProfile;

        // Use this for initialization
        void Awake()
        {
            Localize();
        }

        void Start()
        {
            // dict is still null if Localize returned early, and then the Start pass is skipped.
            if (dict != null)
            {
                ApplyLocalizeProfile(false);
            }
            if (Application.isPlaying)
            {
                Destroy(this);
            }
        }

        public void Localize()
        {
			var localizationManager = LocalizationManager.Instance;
			if (localizationManager == null)
			{
				return;
			}

            var index = languages.IndexOf(localizationManager.currentLanguage);
            if (index == -1)
            {
                index = languages.IndexOf(localizationManager.startingLanguage);
            }
            if (index == -1)
            {
                Debug.LogError("Can not find proper language profile of " + name);
                return;
            }

            PrepareLocalize(index);

            ApplyLocalizeProfile(true);
        }

        public void PrepareLocalize(int language)
        {
            // fieldTypes maps each member key to the pass that applies it, true for Awake and
            // false for Start; dict maps the same keys to that language's values.
            fieldTypes = SerializeUtils.DeserializeDictionaryFromJson<bool>(fieldTypeStr, SerializeUtils.JsonToObject<bool>);
            dict = SerializeUtils.DeserializeDictionaryFromJson(profiles[language]);
            // Object profiles are optional per language; without one, keys that have no JSON value
            // are skipped.
            if (objectProfiles.Count > language)
            {
                currentObjectProfile = objectProfiles[language];
            }
            else
            {
                currentObjectProfile = null;
            }
        }

        public void ApplyLocalizeProfile(bool awake)
        {
            Component component = null;
            System.Type type = null;
            string lastType = null;
            foreach (KeyValuePair<string, bool> item in fieldTypes)
            {
                if (item.Value != awake)
                {
                    continue;
                }

                object val = null;
                // JSON values take precedence; only keys missing from dict fall back to the object
                // profile, and a key found in neither is skipped. A key present in dict with a
                // null value is still written.
                if (!dict.TryGetValue(item.Key, out val))
                {
                    if (currentObjectProfile != null)
                    {
                        val = currentObjectProfile.GetObject(item.Key);
                    }
                    if (val == null)
                    {
                        continue;
                    }
                }

                // Keys have the form Type:member, so "Label:text" targets the member text of the
                // Label component on this object.
                var split = item.Key.Split(':');
                // The resolved type and component are reused while consecutive keys name the same
                // type.
                if (split[0] != lastType)
                {
                    lastType = split[0];
                    // Looks in the main script assembly first and then in the first-pass one.
                    type = UnityEngine.Types.GetType(lastType, "Assembly-CSharp");
                    if (type == null)
                    {
                        type = UnityEngine.Types.GetType(lastType, "Assembly-CSharp-firstpass");
                    }
                    component = GetComponent(type);
                }
                if (component == null)
                {
                    Debug.LogError(string.Format("Can not find component {0} of {1}", split[0], name));
                    continue;
                }
                // A public property of that name is preferred; a public field is used only when no
                // property matches.
                PropertyInfo prop = type.GetProperty(split[1]);
                if (prop != null)
                {
                    prop.SetValue(component, val, null);
                }
                else
                {
                    FieldInfo field = type.GetField(split[1]);
                    if (field != null)
                    {
                        field.SetValue(component, val);
                    }
                    else
                    {
                        Debug.LogError(string.Format("Can not find field {0} in {1} of {2}", split[1], split[0], name));
                    }
                }
            }
        }
    }
}
