using System;

public static class HStringUtil
{
	/// <summary>
	/// True for an absolute http or https address, e.g. an avatar URL; false for null, empty or a
	/// resource name.
	/// </summary>
	public static bool CheckIsUrlFormat(this string self)
	{
		if (string.IsNullOrEmpty(self))
			return false;
		Uri uri;
		if (!Uri.TryCreate(self.Trim(), UriKind.Absolute, out uri))
			return false;
		return uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps;
	}
}
