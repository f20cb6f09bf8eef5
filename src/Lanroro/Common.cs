/*
 * Shared helpers for configs and for files in the app's persistent data folder.
 * SavePersistFile(string, string) XORs text with the static secret table and GetPersistFile
 * reverses it, so LoadRemoteConfig can download a config and store it encrypted, and
 * LoadPersistConfig can later decrypt it and parse it as JSON. Resource configs are read as plain
 * TextAsset JSON, and config builds CommonConfig from the "common" resource on first access.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

namespace Lanroro
{
    public class CommonConfig
    {
        public string flurry;

        /// <summary>
        /// Returns null when obj is not a string-keyed dictionary; a dictionary without a "flurry"
        /// key throws KeyNotFoundException.
        /// </summary>
        public static object FromDict(object obj)
        {
            var dict = obj as Dictionary<string, object>;
            if (dict == null)
                return null;

            var cfg = new CommonConfig();
            cfg.flurry = (string)dict["flurry"];
            return cfg;
        }
    }

    public class Common
    {
        /// <summary>
        /// Built once at type initialization, so every save and load in a run uses the same
        /// 256-byte key.
        /// </summary>
        public static readonly byte[] secret = MakeSecret();
        public static string channel;
        public static string countryCode;
        public static int initializingConfigsCount;
        public static bool configsInitialized;

        private static CommonConfig _config;
        private static AndroidJavaObject _activity;

        public static CommonConfig config
        {
            get
            {
                if (_config == null)
                    _config = SerializeUtils.DeserializeObject<CommonConfig>(LoadResourceConfig("common"), CommonConfig.FromDict);
                return _config;
            }
        }

        /// <summary>
        /// Cached after the first call; the Android activity is read from UnityPlayer's static
        /// currentActivity field.
        /// </summary>
        public static AndroidJavaObject activity
        {
            get
            {
                if (_activity == null)
                    _activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
                return _activity;
            }
        }

        private static byte[] MakeSecret()
        {
            var table = new byte[256];
            for (var i = 0; i < table.Length; i++)
                table[i] = (byte)((i * 167 + 91) % 256);
            return table;
        }

        /// <summary>
        /// XORs each byte with the key, repeating the key every key.Length bytes, so byte 300 uses
        /// key[300 % 256] = key[44]. Running the same XOR again restores the input, and an empty
        /// key throws DivideByZeroException.
        /// </summary>
        public static byte[] Encrypt(string text, byte[] key)
        {
            var data = Encoding.UTF8.GetBytes(text);
            for (var i = 0; i < data.Length; i++)
                data[i] ^= key[i % key.Length];
            return data;
        }

        /// <summary>
        /// Writes into a new array, so the caller's data is left unchanged; the result is decoded
        /// as UTF-8.
        /// </summary>
        public static string Decrypt(byte[] data, byte[] key)
        {
            var plain = new byte[data.Length];
            for (var i = 0; i < data.Length; i++)
                plain[i] = (byte)(data[i] ^ key[i % key.Length]);
            return Encoding.UTF8.GetString(plain);
        }

        private static string PersistPath(string name)
        {
            return Path.Combine(Application.persistentDataPath, name);
        }

        /// <summary>
        /// Stores the encrypted bytes; read them back with GetPersistFile, not GetPersistFileBytes,
        /// to get the text.
        /// </summary>
        public static void SavePersistFile(string name, string content)
        {
            SavePersistFile(name, Encrypt(content, secret));
        }

        public static void SavePersistFile(string name, byte[] data)
        {
            File.WriteAllBytes(PersistPath(name), data);
        }

        public static byte[] GetPersistFileBytes(string name)
        {
            var path = PersistPath(name);
            return File.Exists(path) ? File.ReadAllBytes(path) : null;
        }

        public static string GetPersistFile(string name)
        {
            var data = GetPersistFileBytes(name);
            // A missing file gives null, not an empty string.
            return data == null ? null : Decrypt(data, secret);
        }

        public static T GetResourceFile<T>(string name)
        {
            // The resource must exist, because the loaded asset is dereferenced without a null
            // check; the bytes go through EasySerializer rather than JSON.
            var asset = Resources.Load(name, typeof(TextAsset)) as TextAsset;
            return (T)EasySerializer.DeserializeObject(asset.bytes);
        }

        public static object LoadResourceConfig(string name)
        {
            var asset = Resources.Load(name, typeof(TextAsset)) as TextAsset;
            return asset == null ? null : SerializeUtils.DeserializeObjectFromJson(asset.text);
        }

        public static object LoadPersistConfig(string name)
        {
            var text = GetPersistFile(name);
            return string.IsNullOrEmpty(text) ? null : SerializeUtils.DeserializeObjectFromJson(text);
        }

        /// <summary>
        /// Calls onDone synchronously, with null when the file is missing, before the coroutine's
        /// only yield.
        /// </summary>
        public static IEnumerator GetStreamingAssetConfigString(string name, Action<string> onDone)
        {
            var path = Path.Combine(Application.streamingAssetsPath, name);
            onDone(File.Exists(path) ? File.ReadAllText(path) : null);
            yield break;
        }

        public static IEnumerator LoadRemoteConfig(string name)
        {
            var www = new WWW(LanroroClient.Instance.server + "/config/" + name);
            yield return www;
            // Only a download without error overwrites the saved file, so a failed fetch keeps the
            // previous copy for LoadPersistConfig.
            if (string.IsNullOrEmpty(www.error))
                SavePersistFile(name, www.text);
        }

        public static IEnumerator GetCountryCode()
        {
            // Takes the two-letter code of the device's current region, for example "US".
            countryCode = RegionInfo.CurrentRegion.TwoLetterISORegionName;
            yield break;
        }
    }
}
