/*
 * Declares a web request wrapper that starts by URL, with optional form, raw bytes or bytes plus
 * headers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.hcapi.services.util
{
    public interface IWebRequestHelper
    {
        event Action<IWebRequestHelper> OnRequestComplete;

        void StartRequest(string p_url);
        void StartRequest(string p_url, WWWForm p_data);
        void StartRequest(string p_url, byte[] p_data);
        void StartRequest(string p_url, byte[] p_data, Dictionary<string, string> p_headers);
        WWW GetRequest();
    }
}
