/*
 * Posts a GetScoreRequest as JSON to the v1 getScore endpoint and converts the reply into a
 * ReturnWS whose data holds a Leaderboard. Process stores the callback, subscribes to the helper's
 * completion event and starts the request. WebRequestComplete then parses the response and invokes
 * the callback with the result, or with null on a transport error.
 */
using System;
using System.Collections.Generic;
using LitJson;
using Branevia.hcapi.model;
using Branevia.hcapi.model.request.leaderboard;
using Branevia.hcapi.services.util;
using Branevia.hcapi.model.response.leaderboard;

namespace Branevia.hcapi.services.calls.leaderboard {
    public class CallGetScore : Call<GetScoreRequest> {

        private static string VERSION = "v1";
        private static string PATH = "getScore";

        public CallGetScore(string baseUrl, IWebRequestHelper webRequest) : base(baseUrl, VERSION, PATH, webRequest) { }

        public override void Process(GetScoreRequest request, Action<model.response.ReturnWS> scoreCallback) {

            m_onScoreSet = scoreCallback;

            string json = JsonMapper.ToJson(request);
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Content-Type", "application/json");
            // The JSON body is encoded as ASCII bytes, and it is sent with a JSON content-type
            // header.
            byte[] data = System.Text.Encoding.ASCII.GetBytes(json.ToCharArray());

            // The handler is subscribed before the request starts, because a synchronous helper
            // such as WebRequestForTests raises completion inside StartRequest itself.
            webRequest.OnRequestComplete += WebRequestComplete;
            webRequest.StartRequest(URL, data, headers);
        }

        private void WebRequestComplete(IWebRequestHelper p_sender) {
            var www = p_sender.GetRequest();

            if (m_onScoreSet != null)
            { //Solve NullPointerException when the game scene was changed in the meantime and this callback is no longer available

                if (www != null && www.error == null)
                {
                    // The body is parsed twice. The first pass reads the generic ReturnWS,
                    // including success. Only on success is the raw "data" node parsed again as a
                    // Leaderboard, replacing returnWS.data.
                    model.response.ReturnWS returnWS = JsonMapper.ToObject<model.response.ReturnWS>(www.text);
                    if (returnWS.success)
                    {
                        JsonData jdata = JsonMapper.ToObject(www.text);
                        returnWS.data = JsonMapper.ToObject<Leaderboard>(jdata["data"].ToJson());
                    }
                    m_onScoreSet(returnWS);
                }
                else
                {
                    // A missing request or a set error string reaches the caller as a null result,
                    // not as a ReturnWS.
                    m_onScoreSet(null);
                }
            }
            else
            {
                HDebug.LogError("Can not find callback action");
            }
        }
    }
}
