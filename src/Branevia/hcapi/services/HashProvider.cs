/*
 * Signs and checks request payloads with MD5. The property strings are joined without separators,
 * the configured AppSecret is added at the end, and the lowercase hex digest is the hash.
 * ValidateHash rebuilds this value from the request's properties and compares it with the hash the
 * request carries.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using Branevia.hcapi.model;
using Branevia.hcapi.model.request;

namespace Branevia.hcapi.services
{
	public class HashProvider
	{
		private GoogleCloudSettings config;

		public HashProvider(GoogleCloudSettings config)
		{
			this.config = config;
		}

		public string StringToMD5(string valor)
		{
			MD5 md5 = MD5.Create();
			byte[] data = System.Text.Encoding.UTF8.GetBytes(valor);
			byte[] hash = md5.ComputeHash(data);
			// BitConverter gives values like "0A-1B-…"; removing the dashes and lowering the case
			// leaves a 32-character lowercase hex string.
			string md5String = BitConverter.ToString(hash).Replace("-", String.Empty).ToLower();
			return md5String;
		}

		public string BuildHash(string[] properties)
		{
			// A null or empty property array gives null instead of a hash of the secret alone.
			if (properties != null && properties.Length > 0)
			{
				StringBuilder sb = new StringBuilder();
				foreach (string property in properties)
				{
					sb.Append(property);
				}
				sb.Append(config.AppSecret);
				return StringToMD5(sb.ToString());
			}

			return null;
		}

		public string BuildHash(Request request)
		{
			if (request != null)
			{
				return BuildHash(request.GetProperties());
			}
			return null;
		}

		public bool ValidateHash(Request request)
		{
			if(request != null && !String.IsNullOrEmpty(request.hash))
			{
				// An ordinal, case-sensitive comparison, so a hash in uppercase hex fails even
				// when the bytes match.
				return request.hash.Equals(BuildHash(request.GetProperties()));
			}
			return false;
		}
	}
}
