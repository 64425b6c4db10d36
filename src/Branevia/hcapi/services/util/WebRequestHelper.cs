/*
 * Runs one WWW request per component and polls it each frame in Update. Update runs only after a
 * StartRequest call enables the component. When the request finishes, both completion events fire
 * and are cleared. The helper then destroys itself, or its whole GameObject when it was made by
 * CreateRequest.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.hcapi.services.util {
    public class WebRequestHelper : MonoBehaviour, IWebRequestHelper {

        /// <summary>
        /// True only for helpers made by CreateRequest, whose GameObject exists just for that
        /// request.
        /// </summary>
        private bool m_killGameObjectOnDestroy = false;

        /// <summary>
        /// Passed back unchanged through OnPictureRequestComplete; it stays null for ordinary
        /// requests.
        /// </summary>
        private string m_pictureRequestData;

        private WWW m_request;

        internal static WebRequestHelper CreateRequest() {
            // Time.time is added to the GameObject name, so helpers created at different times are
            // easier to tell apart in the hierarchy.
            GameObject go = new GameObject("WebRequest_" + Time.time);
            WebRequestHelper request = go.AddComponent<WebRequestHelper>();
            request.m_killGameObjectOnDestroy = true;
            return request;
        }

        public event Action<IWebRequestHelper> OnRequestComplete;
        public event Action<IWebRequestHelper, string> OnPictureRequestComplete;

        private WWW Request { get { return m_request; } }

        public WebRequestHelper() { }

        public void StartRequest(string p_url) {
            // Each instance handles a single request; while one exists, further StartRequest calls
            // are ignored.
            if (m_request != null) { return; }
            m_request = new WWW(p_url);
            enabled = true;
        }
         
        public void StartPictureRequest(string p_url, string p_data) {
            if (m_request != null) { return; }
            m_request = new WWW(p_url);
            m_pictureRequestData = p_data;
            enabled = true;
        }

        public void StartRequest(string p_url, WWWForm p_data) {
            if (m_request != null) { return; }
            m_request = new WWW(p_url, p_data);
            enabled = true;
        }

        public void StartRequest(string p_url, byte[] p_data) {
            if (m_request != null) { return; }
            m_request = new WWW(p_url, p_data);
            enabled = true;
        }

        public void StartRequest(string p_url, byte[] p_data, Dictionary<string, string> p_headers) {
            if (m_request != null) { return; }
            m_request = new WWW(p_url, p_data, p_headers);
            enabled = true;
        }

        private void Awake() {
            if (m_request == null) {
                // Keeps Update from running, and from destroying the component, before any request
                // has been started.
                enabled = false;
            }
        }

        private void Update() {
            if (m_request == null) {
                // An enabled component with no request removes itself.
                Destroy(this);
            } else if (m_request.isDone) {
                // Both events fire for any finished request, including failed ones, so subscribers
                // must check the WWW error themselves.
                OnRequestComplete.SafeCall(this);
                OnPictureRequestComplete.SafeCall(this, m_pictureRequestData);

                // Handlers are cleared before destruction so the component keeps no references to
                // its subscribers.
                OnRequestComplete = null;
                OnPictureRequestComplete = null;

                if (m_killGameObjectOnDestroy) {
                    UnityEngine.Object.Destroy(gameObject);
                } else {
                    UnityEngine.Object.Destroy(this);
                }
            }
        }

        public WWW GetRequest() {
            return Request;
        }
    }
}
