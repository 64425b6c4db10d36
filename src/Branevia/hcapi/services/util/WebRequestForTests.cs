using System;
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.hcapi.services.util {
    public class WebRequestForTests : IWebRequestHelper {

        private WWW m_request;

        public event Action<IWebRequestHelper> OnRequestComplete;

        private WWW Request { get { return m_request; } }

        public WebRequestForTests() { }

        public void StartRequest(string p_url) {
            throw new NotSupportedException();
        }

        public void StartRequest(string p_url, WWWForm p_data) {
            throw new NotSupportedException();
        }

        public void StartRequest(string p_url, byte[] p_data) {
            throw new NotSupportedException();
        }

        public void StartRequest(string p_url, byte[] p_data, Dictionary<string, string> p_headers) {
            m_request = new WWW(p_url, p_data, p_headers);

            // Spins on the calling thread until the download finishes.
            while (!m_request.isDone) { }

            // Handlers are not cleared afterwards, so they stay subscribed for later requests on
            // this instance.
            if (OnRequestComplete != null) {
                OnRequestComplete(this);
            }
        }

        public WWW GetRequest() {
            return Request;
        }
    }
}
