/*
 * Sends queued JSON requests to the server one at a time, chaining coroutines so a request and all
 * its retries finish before the next is dequeued. Each body carries the token from the previous
 * response plus a sign derived from it, and each response replaces the token and secret from its
 * headers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Lanroro
{
    public class LanroroClient : Singleton<LanroroClient>
    {
        public string server;
        public Queue<ClientRequest> requests = new Queue<ClientRequest>();
        private string token = string.Empty;
        private bool sending;
        private string secret;
        private byte[] secretMap;

        void Awake()
        {
            secretMap = Common.secret;
        }

        public void EnqueueRequest(ClientRequest request)
        {
            this.requests.Enqueue(request);
            StartCoroutine(Flush());
        }

        private string GetSign()
        {
            if (string.IsNullOrEmpty(token))
            {
                return string.Empty;
            }
            var len = token.Length;
            var sign = string.Empty;
            // Each pair of hex digits of the token is XORed with the secret byte at the same
            // offset and with the secretMap entry that secret byte indexes; a four-digit token
            // yields a four-digit sign, so the secret must be at least as long as the token.
            for (var i = 0; i < len; i += 2)
            {
                var tnum = Convert.ToInt32(token.Substring(i, 2), 16);
                var snum = Convert.ToInt32(secret.Substring(i, 2), 16);
                var smap = secretMap[snum];
                sign += (tnum ^ snum ^ smap).ToString("x2");
            }
            return sign;
        }

        private IEnumerator Flush()
        {
            // Every EnqueueRequest starts a Flush, so one started while a request is in flight
            // exits here and the running chain reaches the new request later.
            if (sending || requests.Count == 0)
            {
                yield break;
            }
            sending = true;
            yield return StartCoroutine(Apply(requests.Dequeue()));
            sending = false;

            StartCoroutine(Flush());
        }

        private IEnumerator Apply(ClientRequest request)
        {
            Hashtable headers = new Hashtable();
            headers.Add("Content-Type", "application/json");
            // token is null when the last response lacked the header, hence the fallback; GetSign
            // returns an empty sign in that case too.
            request.data["n_token"] = token ?? string.Empty;
            request.data["n_sign"] = GetSign();
            byte[] data = null;
            if (request.data != null)
            {
                string jsonString = SerializeUtils.SerializeObjectToJson(request.data);
                data = Encoding.UTF8.GetBytes(jsonString);
            }
            WWW www = new WWW(server + request.url, data, headers);

            yield return www;

            // Clearing first means a response without these headers leaves both null or empty, so
            // the next request, a retry included, goes out with an empty token and sign.
            token = string.Empty;
            secret = string.Empty;
            www.responseHeaders.TryGetValue("N_TOKEN", out token);
            www.responseHeaders.TryGetValue("N_SECRET", out secret);

            // A successful reply without a token discards every pending request and skips onDone.
            if (string.IsNullOrEmpty(token) && string.IsNullOrEmpty(www.error))
            {
                Clear();
                yield break;
            }
            if (string.IsNullOrEmpty(www.error))
            {
                if (request.onDone != null)
                {
                    request.onDone(www);
                }
            }
            else
            {
                Debug.Log("www error: " + www.error);
                // Retries the same request every three seconds for as long as it fails, with
                // sending still true, so queued requests wait behind it.
                yield return new WaitForSeconds(3);
                yield return StartCoroutine(Apply(request));
            }
        }

        private void Clear()
        {
            requests.Clear();
            sending = false;
        }
    }
}
