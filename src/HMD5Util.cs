using System;
using System.Security.Cryptography;
using System.Text;

public class HMD5Util
{
    #region MD5

    /// <summary>   Md 5 hash. </summary>
    ///
    /// <param name="str_md5_in">   The md 5 in. </param>
    ///
    /// <returns>   A string. </returns>
    public static string MD5_Hash(string str_md5_in)
    {
        MD5 md5 = new MD5CryptoServiceProvider();
        // The text is hashed as UTF-8, and a null string throws.
        byte[] md5data = md5.ComputeHash(Encoding.UTF8.GetBytes(str_md5_in));
        md5.Clear();
        string str_md5_out = BitConverter.ToString(md5data);
        str_md5_out = str_md5_out.Replace("-", "");
        // Dashes are removed and letters lowered, so "0A-1B" becomes "0a1b". MD5 yields 32 hex
        // characters and SHA-1 yields 40.
        return str_md5_out.ToLower();
    }

    /// <summary>   Sha 1 hash. </summary>
    ///
    /// <param name="str_sha1_in">  The sha 1 in. </param>
    ///
    /// <returns>   A string. </returns>
    public static string SHA1_Hash(string str_sha1_in)
    {
        SHA1 sha1 = new SHA1CryptoServiceProvider();
        byte[] sha1data = sha1.ComputeHash(Encoding.UTF8.GetBytes(str_sha1_in));
        sha1.Clear();
        string str_sha1_out = BitConverter.ToString(sha1data);
        str_sha1_out = str_sha1_out.Replace("-", "");
        return str_sha1_out.ToLower();
    }
    #endregion
}
