/*
 * Keeps one object of type T persisted as JSON, with toJson and fromJson converting between T and
 * the parsed JSON graph. The base class stores it in a persistent file; SecurityKeychain stores it
 * encrypted with Common.secret and base64 encoded in the native keychain. Both load in the
 * constructor and fall back to a new T when nothing usable is stored.
 */
using System;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Lanroro
{
    public class SecurityFile<T> where T : class, new()
    {
        public string fileName;
        public T content;
        protected Func<object, object> toJson;
        protected Func<object, object> fromJson;

        public SecurityFile(string name, Func<object, object> toJson, Func<object, object> fromJson)
        {
            this.fileName = name;
            this.toJson = toJson;
            this.fromJson = fromJson;
            // Reload is virtual, so for SecurityKeychain this runs the keychain version during
            // construction.
            Reload();
        }

        public virtual void Save()
        {
            Common.SavePersistFile(fileName, SerializeUtils.SerializeObjectToJson(content, toJson));
        }

        public virtual void Reload()
        {
            // Reset first so a failed or empty read yields a fresh T rather than the previous
            // content.
            content = null;
            string tmp = Common.GetPersistFile(fileName);
            try
            {
                if (!string.IsNullOrEmpty(tmp))
                {
                    content = SerializeUtils.DeserializeObjectFromJson<T>(tmp, fromJson);
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }

            if (content == null)
            {
                content = new T();
            }
        }
    }

    public class KeychainHelper
    {
        /// <summary>
        /// "__Internal" binds these to native functions linked into the app binary rather than to a
        /// separate library.
        /// </summary>
        [DllImport ("__Internal")]
        public static extern void SetKeychainValue(string key, string value);

        [DllImport ("__Internal")]
        public static extern string GetKeychainValue(string key);

        [DllImport ("__Internal")]
        public static extern void SetKeychainData(string key, string base64Value);

        [DllImport ("__Internal")]
        public static extern string GetKeychainData(string key);
    }

    public class SecurityKeychain<T> : SecurityFile<T> where T : class, new()
    {
        public SecurityKeychain(string name, Func<object, object> toJson, Func<object, object> fromJson)
            : base(name, toJson, fromJson)
        {
        }

        public override void Save()
        {
            KeychainHelper.SetKeychainData(fileName, Convert.ToBase64String(Common.Encrypt(SerializeUtils.SerializeObjectToJson(content, toJson), Common.secret)));
        }

        public override void Reload()
        {
            string value = KeychainHelper.GetKeychainData(fileName);

            // Unlike the base, content is not reset first, so reloading from an empty keychain
            // keeps the current content.
            if (!string.IsNullOrEmpty(value))
            {
                // Base64 decoding and decryption run outside the try, so only deserialization
                // errors are logged and replaced by a fresh T.
                string str = Common.Decrypt(Convert.FromBase64String(value), Common.secret);
                try
                {
                    if (!string.IsNullOrEmpty(str))
                    {
                        content = SerializeUtils.DeserializeObjectFromJson<T>(str, fromJson);
                    }
                }
                catch (Exception e)
                {
                    Debug.Log(e.Message);
                }        
            }

            if (content == null)
            {
                content = new T();
            }
        }
    }
}
