/*
 * Routes sharing and app-rating requests to whichever platform plugin the config names, through
 * static delegates the plugin fills in when registered. Setup registers the plugin, hands it this
 * object's name and the config, then registers Weixin when both a handler and an id exist.
 * Screenshot sharing runs as coroutines that capture the screen to PNG and pass the bytes to the
 * plugin with the configured share link.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lanroro
{
    public class ShareManager : Config<ShareManager, Dictionary<string, object>>
    {
        public static Action<string, Dictionary<string, object>> _SetupShare;
        public static Action<string, string> _Share;
        public static Action _RateApp;
        public static Func<bool> _CanShareWithWeixin;
        public static Action<string> _RegisterWeixin;
        public static Action<string, string> _ShareWithWeixin;
        public static Action<byte[], string, string> _ShareImage;
        public static Action<byte[], string, string> _ShareImageWithWeixin;
        public static Action<string, string, string> _ShareWebpageWithWeixin;

        public static event Action onShareDone;

        public static event Action onRateDone;

        void Reset()
        {
            // Unity calls Reset when the component is added in the editor, giving a default config
            // name.
            configName = "share_1.0";
        }

        protected override void Setup()
        {
            RegisterPlugin((string)content["plugin"]);
            _SetupShare(name, content);
            RegisterWeixin();
        }

        public void Share(string text, string url)
        {
            // Share and RateApp call their delegates without a null check, so a plugin must have
            // subscribed them; the Weixin methods below tolerate a missing handler.
            _Share(text, url);
        }

        public void ShareWithURL(string text)
        {
            // Needs a share_link entry in the config; a missing key throws.
            Share(text, (string)content["share_link"]);
        }

        public void RateApp()
        {
            _RateApp();
        }

        public void ShowDeveloperPage()
        {
            Application.OpenURL((string)content["developer_link"]);
        }

        void OnShareDone()
        {
            if (onShareDone != null)
            {
                onShareDone();
            }
        }

        void AppiraterWillPresentModalView()
        {
            if (onRateDone != null)
            {
                onRateDone();
            }
        }

        public bool CanShareWithWeixin()
        {
            if (_CanShareWithWeixin == null)
            {
                return false;
            }
            return _CanShareWithWeixin();
        }

        public void RegisterWeixin()
        {
            if (_RegisterWeixin != null)
            {
                string weixinId = null;
                // weixinId is optional; an absent or empty id means Weixin is not registered.
                if (content.ContainsKey("weixinId"))
                {
                    weixinId = (string)content["weixinId"];
                }
                if (!string.IsNullOrEmpty(weixinId))
                {
                    _RegisterWeixin(weixinId);
                }
            }
        }

        public void ShareWeixinWithUrl(string text)
        {
            ShareWithWeixin(text, (string)content["share_link"]);
        }

        public void ShareWithWeixin(string text, string url)
        {
            if (_ShareWithWeixin != null)
            {
                _ShareWithWeixin(text, url);
            }
        }

        public System.Collections.IEnumerator TakeScreenshot(Action<byte[]> onDone)
        {
            // Waiting for the end of the frame lets rendering finish before the screen pixels are
            // read.
            yield return new WaitForEndOfFrame();
 
            var width = Screen.width;
            var height = Screen.height;
            var tex = new Texture2D(width, height, TextureFormat.RGB24, false);
            // Read screen contents into the texture
            tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            tex.Apply();

            // Encode texture into PNG
            onDone(tex.EncodeToPNG());

            var texHash = tex.GetHashCode();
            tex = null;
            GC.Collect();

            // Destroys the texture by matching the saved hash code against every loaded Texture2D.
            var op = FindObjectsOfType<Texture2D>();
            foreach (var t in op)
            {
                if (t.GetHashCode() == texHash)
                {
                    Destroy(t);
                }
            }
        }

        public System.Collections.IEnumerator ShareScreenshot(string text)
        {
            // With no image handler nothing is captured; otherwise the coroutine waits for the
            // screenshot and then shares the bytes with the share link. Start it with
            // StartCoroutine.
            if (_ShareImage != null)
            {
                byte[] bytes = null;
                yield return StartCoroutine(TakeScreenshot((b) => bytes = b));
                _ShareImage(bytes, text, (string)content["share_link"]);
            }
        }

        public System.Collections.IEnumerator ShareWeixinScreenshot(string text)
        {
            if (_ShareImageWithWeixin != null)
            {
                byte[] bytes = null;
                yield return StartCoroutine(TakeScreenshot((b) => bytes = b));
                _ShareImageWithWeixin(bytes, text, (string)content["share_link"]);
            }
        }

        public void ShareWebpageWithWeixin(string title, string desc)
        {
            if (_ShareWebpageWithWeixin != null)
            {
                _ShareWebpageWithWeixin((string)content["share_link"], title, desc);
            }
        }
    }
}
