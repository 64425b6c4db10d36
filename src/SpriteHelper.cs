/*
 * Resolves UI sprites and photo textures for the game's screens and fits them into UI elements.
 * Sprites come from a name-keyed table that is filled from the UITexture resources the first time
 * any sprite is asked for. Photos and remote images go through one chain of lookups: a URL is
 * tried in the in-memory image cache, then in a disk file named by the MD5 of the URL, then
 * downloaded. A value that is not a URL is loaded as a local texture. Each result reaches the
 * caller through a callback, and SetAvatars runs these loads one after another inside a coroutine.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using UnityEngine.UI;
using com.branevia.retroracers.model.item.player;

public class SpriteHelper
{

	private static SpriteHelper m_instance = new SpriteHelper();

	private const string UI_SPRITE_ROOT_PATH = "UITexture";
	//fullName
	Dictionary<string, Sprite> m_fullNameAll = new Dictionary<string, Sprite>();

	public SpriteHelper()
	{
	}

	public static Sprite LoadSprite(string atlasName, string spriteName)
	{
		return m_instance._LoadSprite(atlasName, spriteName);
	}

	public static Sprite LoadSprite(string spriteName)
	{
		return m_instance._LoadSprite("common", spriteName);
	}

	void _PreLoadSprite()
	{
		// Loading happens only while the table is empty, so when UITexture yields no sprites the
		// resource load is repeated on every lookup.
		if (m_fullNameAll.Count == 0)
		{
			Sprite[] spriteList = Resourcer.LoadSprites(UI_SPRITE_ROOT_PATH);
			for (int i = 0; i < spriteList.Length; i++)
			{
				// Dictionary.Add throws if two sprites share both texture name and sprite name,
				// because they would produce the same key.
				m_fullNameAll.Add(string.Format("{0}_{1}", spriteList[i].texture.name, spriteList[i].name), spriteList[i]);
			}
		}
	}

	/// <summary>
	/// Builds the same "atlas_sprite" key that _PreLoadSprite stores, so atlasName must match the
	/// sprite's texture name; an unknown key returns null rather than throwing.
	/// </summary>
	Sprite _LoadSprite(string atlasName, string spriteName)
	{
		_PreLoadSprite();
		string fullName = string.Format("{0}_{1}", atlasName, spriteName);
		if (m_fullNameAll.ContainsKey(fullName))
		{
			return m_fullNameAll[fullName];
		}
		else
		{
			return null;
		}

	}

	public static void SetPhoto(RawImage image, string url, bool writeEnable = true)
	{
		LoadPhoto((texture) => {
			if (image != null)
			{
				image.texture = texture;
			}
		}, url, writeEnable);
	}

	public static void LoadPhoto(HDelegateReference reference, string url, bool writeEnable = true)
	{
		LoadPhoto((texture) => {
			reference.SafeCall(texture);
		}, url, writeEnable);
	}

	/// <summary>
	/// A URL goes to LoadImage with the "Photo" cache folder and memory caching on. A non-empty
	/// string that is not a URL is treated as a resource path. Null or empty input reports a null
	/// texture at once.
	/// </summary>
	public static void LoadPhoto(Action<Texture> onComplete, string url, bool writeEnable = true)
	{
		if (HStringUtil.CheckIsUrlFormat(url))
		{
			LoadImage(onComplete, url, "Photo", true, writeEnable);
		}
		else if (!string.IsNullOrEmpty(url))
		{
			// The car preview id "elite275" is rewritten to "elite_275" so it matches the
			// underscored name GetCarSprite also uses.
			if (url == "car_previews/elite275")
			{
				url = "car_previews/elite_275";
			}

			// ResourceAdditional is checked first, using the path with its "car_previews/" prefix
			// removed. Resourcer receives the full path only when that check returns null.
			var texture = ResourceAdditional.Instance.GetTuxture(url.Replace("car_previews/", string.Empty)); //getTexture from additional
			if(texture == null)
			{
				texture = Resourcer.LoadTexture(url);
			}

			if (onComplete != null)
			{
				onComplete(texture);
			}
		}
		else
		{
			if (onComplete != null)
			{
				onComplete(null);
			}
		}
	}

	public static void SetImage(RawImage image, string url, bool cacheEnable)
	{
		LoadImage((texture) => {
			if (image != null)
			{
				image.texture = texture;
			}
		}, url, "Images", cacheEnable, true);
	}

	public static void LoadImage(HDelegateReference reference, string url, string cachePath, bool cacheEnable = true, bool writeEnable = true)
	{
		LoadImage((texture) => {
			reference.SafeCall(texture);
		}, url, cachePath, cacheEnable, writeEnable);
	}

	/// <summary>
	/// A URL is looked up in three places, stopping at the first hit: the memory cache (only when
	/// cacheEnable is set), then the disk file (only when writeEnable is set), then the network.
	/// Input that is not a URL reports null. Every path ends in exactly one onComplete call.
	/// </summary>
	public static void LoadImage(Action<Texture> onComplete, string url, string cachePath, bool cacheEnable = true, bool writeEnable = true)
	{
		if (HStringUtil.CheckIsUrlFormat(url))
		{
			if (cacheEnable)
			{
				Texture cache = HImageCacheManager.instance.Get(url);
				if (cache != null)
				{
					HImageCacheManager.instance.Cache(url, cache);
					onComplete.SafeCall(cache);
					return;
				}
			}

			string localPath = Path.Combine(HFileUtil.DataCachingPath, cachePath);
			// The disk file lives under DataCachingPath/cachePath, named by the MD5 hash of the
			// URL, so the same URL always maps to the same file.
			localPath = Path.Combine(localPath, HMD5Util.MD5_Hash(url));
			if (writeEnable && File.Exists(localPath))
			{
				byte[] data = HFileUtil.ReadFile(localPath);
				if (data != null && data.Length > 0)
				{
					Texture2D texture = new Texture2D(0,0);
					// A file that fails to decode is not deleted; the code falls through to a
					// fresh download, which overwrites it once the new bytes decode.
					if (texture.LoadImage(data))
					{
						if (cacheEnable)
						{
							HImageCacheManager.instance.Cache(url, texture);
						}

                        onComplete.SafeCall(texture);
						return;
					}
				}
			}

			HWWWManager.instance.Send(url, (down) => {
				if (down != null && down.status == 200)
				{
					Texture2D texture = new Texture2D(0, 0);
					// Bytes are written to disk only when they decode as an image and writeEnable
					// is set.
					if (texture.LoadImage(down.Bytes) && writeEnable)
					{
						HFileUtil.WriteFile(localPath, down.Bytes);
					}

					if (cacheEnable)
					{
						HImageCacheManager.instance.Cache(url, texture);
					}
					onComplete.SafeCall(texture);
				}
				else
				{
					onComplete.SafeCall(null);
				}
			}, 15f);
		}
		else
		{
			onComplete.SafeCall(null);
		}
	}

	public static Sprite GetCoinSprite()
	{
		return LoadSprite("common", "ICON_COIN");
	}
	public static Sprite GetRMBSprite()
	{
		return LoadSprite("common", "ICON_RMB");
	}
	public static Sprite GetDiamondSprite()
	{
		return LoadSprite("common", "ICON_DIAMOND");
	}
	public static Sprite GetExpSprite()
	{
		return LoadSprite("common", "ICON_TOOL_EXP");
	}
	public static Sprite GetHonorSprite()
	{
		return LoadSprite("common", "ICON_HONOR");
	}
    public static Sprite GetStrengthSprite()
    {
		return LoadSprite("common", "ICON_JUG");
    }
	public static Sprite GetItemSprite(ItemConfig item)
	{
		if (item == null)
		{
			return null;
		}

		return LoadSprite("common", item.Icon);
	}

	/// <summary>
	/// Scales rawSize down to the largest box with the image's aspect ratio. For example, raw
	/// 200x100 (ratio 2) and image 400x100 (ratio 4) gives 200x50, while image 100x100 (ratio 1)
	/// gives 100x100.
	/// </summary>
	public static Vector2 GetImageFitRate(Vector2 rawSize, Vector2 loadImageSize)
    {
		float loadImageRate = loadImageSize.x / loadImageSize.y;
		float rateA = rawSize.x / rawSize.y;
		if(loadImageRate > rateA)
        {
			return new Vector2(rawSize.x, rawSize.x / loadImageRate);
        }
		else
        {
			return new Vector2(rawSize.y * loadImageRate, rawSize.y);
        }
    }

	/// <summary>
	/// Does the same fit as GetImageFitRate, using the sprite's rect, and writes it to the image's
	/// sizeDelta. A null sprite leaves the image untouched.
	/// </summary>
	public static void SetImageRawRate(Vector2 rawSize, Image image, Sprite sprite)
    {
		if(sprite == null)
        {
			return;
        }
		float spriteRate = sprite.rect.size.x / sprite.rect.size.y;
		float rateA = rawSize.x / rawSize.y;
		if (spriteRate > rateA)
		{
			image.rectTransform.sizeDelta = new Vector2(rawSize.x, rawSize.x / spriteRate);
		}
		else
		{
			image.rectTransform.sizeDelta = new Vector2(rawSize.y * spriteRate, rawSize.y);
		}
		image.sprite = sprite;
	}

    /// <summary>
    /// Creates a new material on each call. The "_MainTex" and "_AlphaTex" textures are loaded from
    /// the name with "_Defuse" and "_Alpha" appended.
    /// </summary>
    public static void SetRawImage(RawImage image, string texture)
    {
        Shader shader = Resourcer.LoadShader("Unlit - Transparent Colored Handy");
        Material material = new Material(shader);
        material.SetTexture("_MainTex", Resourcer.LoadTexture(texture + "_Defuse"));
        material.SetTexture("_AlphaTex", Resourcer.LoadTexture(texture + "_Alpha"));
        image.material = material;
    }

	public static Sprite GetItemSprite(int itemId)
	{
		ItemConfig item = ItemManager.Instance.GetItemConfig(itemId);
		if (item == null)
		{
			return null;
		}
		return LoadSprite("common", item.Icon);
	}

	public static Texture GetCarSprite(int carId)
    {
		var strId = CarConfigManager.Instance.GetStrId(carId);
		if (!string.IsNullOrEmpty(strId))
        {
			if (strId == "elite275")
			{
				strId = "elite_275";
			}

			return Resourcer.LoadTexture("car_previews/" + strId);
        }

		return null;
	}

	public static void SetImagePivot(UnityEngine.UI.Image image,Sprite sprite)
	{
		// Turns the sprite's pixel pivot into a normalized pivot. For example, pivot (32,16) in a
		// 64x64 rect gives (0.5,0.25).
		image.rectTransform.pivot = new Vector2(sprite.pivot.x / sprite.rect.size.x, sprite.pivot.y / sprite.rect.size.y);
	}

	public static void SetAvatars(List<RawImage> p_images, List<string> p_urls, MonoBehaviour mono, Action<bool> finishedCall = null)
    {
		mono.StartCoroutine(SetPhoto(p_images, p_urls, mono, finishedCall));
    }

	/// <summary>
	/// Loads photos one at a time. Each iteration waits until its callback has fired before moving
	/// on. The loop stops early once mono is disabled, and finishedCall still receives true in that
	/// case. writeEnable is false, so the disk file is neither read nor written.
	/// </summary>
	private static System.Collections.IEnumerator SetPhoto(List<RawImage> p_images, List<string> p_urls, MonoBehaviour mono, Action<bool> finishedCall = null)
	{
		// Only as many pairs as the shorter list are processed.
		int total = Math.Min(p_images.Count, p_urls.Count);
		for (int i = 0; i < total && mono.enabled; i++)
		{
			bool complete = false;
			LoadPhoto((texture) => {
				if (p_images[i] != null)
				{
					p_images[i].texture = texture;
				}
				complete = true;
			}, p_urls[i], false);
			while (!complete)
				yield return null;
		}
		finishedCall.SafeCall(true);
	}
}
