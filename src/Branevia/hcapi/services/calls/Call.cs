/*
 * Base class for API calls that send one typed request and report the result through a ReturnWS
 * callback. The endpoint URL is built once from the base address, version and path, and the web
 * request helper is injected by the caller.
 */
using System;
using Branevia.hcapi.model;
using Branevia.hcapi.model.request;
using Branevia.hcapi.services.util;

namespace Branevia.hcapi.services.calls {

	public abstract class Call<R> where R : Request {

		protected readonly string BaseUrl;
		protected readonly string Version;
		protected readonly string Path;

		protected readonly string URL;

		/// <summary>
		/// Subclasses store the callback passed to Process here and invoke it when the request
		/// completes.
		/// </summary>
		protected Action<model.response.ReturnWS> m_onScoreSet;
		protected IWebRequestHelper webRequest;

		public Call(string baseUrl, string version, string path, IWebRequestHelper webRequest) {
			
			this.BaseUrl = baseUrl;
			this.Version = version;
			this.Path = path;

			// For example, version "v1" and path "getScore" give baseUrl + "/v1/getScore".
			this.URL = BaseUrl + "/" + Version + "/" + Path;

			this.webRequest = webRequest;
		}

		public abstract void Process(R request, Action<model.response.ReturnWS> scoreCallback);
	}
}
