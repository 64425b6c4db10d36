using UnityEngine;
using System;
using System.IO;
using System.Text;
using Ionic.Zlib;

public class HFileUtil: MonoBehaviour
{

	
    public static string DataCachingPath  {
        get {
            return System.IO.Path.Combine(Application.persistentDataPath, "Bundles");
        }
    }

    public static bool WriteFile(string path, byte[] bytes)
    {
        try
        {
            FileInfo fi = new FileInfo(path);
            // File.WriteAllBytes does not create directories, so the parent is created first.
            if (!fi.Directory.Exists)
            {
                fi.Directory.Create();
            }

            File.WriteAllBytes(path, bytes);
            return true;
        }
        catch (Exception e)
        {
            HDebug.LogError("Write File Error: " + path);
        }

        return false;
    }

    public static bool WriteFile(string path, string content)
    {
        try
        {
            FileInfo fi = new FileInfo(path);
            if (!fi.Directory.Exists)
            {
                fi.Directory.Create();
            }

            File.WriteAllText(path, content);
            return true;
        }
        catch (Exception e)
        {
            HDebug.LogError("Write File Error: " + path);
        }

        return false;
    }


    public static byte[] ReadFile(string path)
    {
        try
        {
            FileInfo fi = new FileInfo(path);
            // Only the parent directory is checked; a missing file throws, is caught, and yields
            // null.
            if (fi.Directory.Exists)
            {
                return File.ReadAllBytes(path);
            }

        }
        catch (Exception e)
        {
            HDebug.LogError("Write File Error: " + path);
        }

        return null;
    }
    public static string ReadFileAsString(string path)
    {
        try
        {
            FileInfo fi = new FileInfo(path);
            if (fi.Directory.Exists)
            {
                return File.ReadAllText(path);
            }

        }
        catch (Exception e)
        {
            HDebug.LogError("Write File Error: " + path);
        }

        return null;
    }

    /// <summary>
    /// 压缩字符串
    /// </summary>
    /// <param name="content">原始字符串</param>
    public static byte[] Compress(string content)
    {
        return GZipStream.CompressString(content);
    }

    /// <summary>
    /// 解压字符串
    /// </summary>
    /// <param name="bytes">压缩后的数据</param>
    public static string Uncompress(byte[] bytes)
    {
        return GZipStream.UncompressString(bytes);
    }

	public static void DownloadFile(string remoteUri, string localPath, Action<bool> callback)
	{
		HWWWManager.instance.Send(remoteUri, (down) =>
		                                     {
			// The callback runs exactly once: false for no response, a status other than 200, or a
			// failed write.
			if (down == null || down.status != 200)
			{
				callback(false);
				return;
			}

			if (HFileUtil.WriteFile(localPath, down.Bytes))
			{
				callback(true);
				return;
			}
			callback(false);
		}, 15);
	}

    public static void ValidateCachedFiles()
    {
        DirectoryInfo cacheDirectory = new DirectoryInfo(DataCachingPath);
        if (!cacheDirectory.Exists)
        {
            HDebug.Log("Cache doesn't exist, nothing to validate");
            return;
        }

        foreach (FileInfo file in cacheDirectory.GetFiles())
        {
            try
            {
                // Any top-level file that cannot be opened for reading is deleted; subdirectories
                // are never checked.
                file.OpenRead().Dispose();
            }
            catch
            {
                HDebug.Log("Cleaning orphaned symbolic link at " + file);
                // A failed delete is only logged, so the loop goes on with the next file.
                try
                {
                    file.Delete();
                }
                catch
                {
                    HDebug.Log("Failed to delete symbolic link at " + file);
                }
            }
        }
    }
    public static string GetUTF8String(byte[] buffer)
    {
        if (buffer == null)
        {
            return null;
        }
        // Buffers of three bytes or fewer skip the BOM check and are decoded whole.
        if (buffer.Length <= 3)
        {
            return Encoding.UTF8.GetString(buffer);
        }
        byte[] UTF8_BOM = new byte[] {0xEF, 0xBB, 0xBF};
        if (buffer[0] == UTF8_BOM[0] && buffer[1] == UTF8_BOM[1] && buffer[2] == UTF8_BOM[2])
        {
            // Skips the three BOM bytes; a 5-byte buffer with a BOM decodes only its last 2 bytes.
            return new UTF8Encoding(false).GetString(buffer, 3, buffer.Length-3);
        }
        else
        {
            return Encoding.UTF8.GetString(buffer);
        }
    }
}
