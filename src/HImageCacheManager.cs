/*
 * A persistent component that keeps at most 100 textures by key in a list ordered from oldest to
 * most recently cached. When a new entry pushes the count over the cap, the oldest entry's texture
 * is destroyed and the entry is removed. Get does not change the order.
 */
using UnityEngine;
using System.Collections.Generic;

public class HImageCacheManager : MonoBehaviour {
    private const int		MAX_CACHE_COUNT = 100;

    private static HImageCacheManager	_instance;
    public static HImageCacheManager	instance
    {
        get
        {
            return _instance;
        }
    }

    private List<HImageCache>	_caches = new List<HImageCache>();

	/// <summary>
	/// The first instance becomes the global one and survives scene loads. Later copies remove only
	/// this component, not their GameObject.
	/// </summary>
	void		Awake () 
	{
	    if (_instance == null)
	    {
	        _instance = this;
	        DontDestroyOnLoad(this);
	    }
	    else
	    {
	        Destroy(this);
	    }
	}

    public void Cache(string key, Texture texture)
    {
        HImageCache cache = _caches.Find(it => it.key == key);
        // Caching a key that already exists moves its entry to the end of the list and keeps the
        // texture that was stored before.
        if (cache != null)
        {
            _caches.Remove(cache);
            _caches.Add(cache);
        }
        else
        {
            _caches.Add(new HImageCache(){key = key, texture = texture});
        }

        // Each call adds at most one entry, so removing index 0 brings the count back to 100. For
        // example, the 101st distinct key evicts the first one.
        if (_caches.Count > MAX_CACHE_COUNT)
        {
            if (_caches[0].texture != null)
            {
                Destroy(_caches[0].texture);
            }
            _caches.RemoveAt(0);
        }
    }

    public Texture Get(string key)
    {
        // This is a linear search that leaves the order alone, so a texture that is read often can
        // still be evicted.
        HImageCache cache = _caches.Find(it => it.key == key);
        if (cache != null)
        {
            return cache.texture;
        }

        return null;
    }
}

public class HImageCache
{
    public string key;
    public Texture texture;
}
