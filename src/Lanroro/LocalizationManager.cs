using UnityEngine;
using System.Collections.Generic;
using Lanroro;

namespace Lanroro
{
// Class used to localize text
public class LocalizationManager : SingletonAuto<LocalizationManager> {

	public bool forceEditorLanguage = false;
	public SystemLanguage startingLanguage = SystemLanguage.English;
	public SystemLanguage editorLanaguage = SystemLanguage.English;

	Dictionary<string, string> mDictionary;
	SystemLanguage mLanguage;

	public SystemLanguage currentLanguage
	{
		get
		{
			return mLanguage;
		}
		set
		{
			Debug.Log("Setting Language: " + value);

			if (mLanguage != value)
			{
				mLanguage = value;

				TextAsset asset = Resources.Load(value.ToString(), typeof(TextAsset)) as TextAsset;

				if (asset != null)
				{
					mDictionary = new Dictionary<string, string>();
					Load(value, asset);
				}
				else
				{
					mDictionary = null;
				}
			}
		}
	}

	void Awake()
	{
		DontDestroyOnLoad(gameObject);

		if (forceEditorLanguage && Application.isEditor)
		{
			currentLanguage = editorLanaguage;
		}
		else
		{
			var defaultLanguage = Application.systemLanguage;
#if UNITY_ANDROID && !UNITY_EDITOR
			var utilsClass = new AndroidJavaClass("com.lanroro.libs.Utils");
			var language = utilsClass.CallStatic<string>("getLanguage");
			if (language == "zh") defaultLanguage = SystemLanguage.Chinese;
#endif
			currentLanguage = defaultLanguage;
		}

		if (mDictionary == null) currentLanguage = startingLanguage;
		if (mDictionary == null) mDictionary = new Dictionary<string, string>();
	}

	void Load (SystemLanguage language, TextAsset asset)
	{
		mLanguage = language;
		ByteReader br = new ByteReader(asset);
		mDictionary = br.ReadDictionary();
	}

	public string Get (string key)
	{
		string ret = null;
		if (mDictionary == null) return key;
		if (mDictionary.TryGetValue(key + " Mobile", out ret))
		{
			return ret;
		}
		else
		{
			if (mDictionary.TryGetValue(key, out ret))
			{
				return ret;
			}
			else
			{
				return key;
			}
		}
	}

	public static string Localize(string key)
	{
		return Instance != null ? Instance.Get(key) : key;
	}
}
}
