using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lanroro
{
    public class ClientRequest
    {
        public string url;
        public Dictionary<string, object> data = new Dictionary<string, object>();
        public Action<WWW> onDone;
    }
}
