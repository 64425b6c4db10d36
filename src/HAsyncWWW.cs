/*
 * Runs a WWW request on a throwaway GameObject, hands the finished request to a callback, then
 * disposes the request and destroys the object. WhenDone builds the object and sets its fields,
 * and Unity then starts the Start coroutine. The request stays in the static list from that point
 * until OnDestroy removes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HAsyncWWW : MonoBehaviour
{
    private WWW www;
    private Action<WWW> callback;

    IEnumerator Start()
    {
        // add the WWW client to static collection for explict dispose.
        _wwws.Add(www);

        while( !www.isDone ) 
        {
            yield return www;
        }
        
        // The callback gets the request before Dispose, so it must read the text or bytes here and
        // not keep the WWW for later.
        callback(www);

        // WWW cannot be used any more, so dispose it.
        www.Dispose();

        Destroy(gameObject);
    }

    // remove WWW client from collection.
    void OnDestroy()
    {
        _wwws.Remove(www);
    }


    public static WWW WhenDone(WWW www, Action<WWW> callback)
    {
        if (www == null)
        {
            throw new ArgumentException("Parameter 'www' must not be null.");
        }

        if (callback == null)
        {
            throw new ArgumentException("Parameter 'callback' must not be null.");
        }

        GameObject go = new GameObject("HAsyncWWW(" + www.url + ")");

        HAsyncWWW hwww = go.AddComponent<HAsyncWWW>();
        hwww.www = www;
        hwww.callback = callback;

        return www;
    }

    public static WWW WhenDone(string url, Action<WWW> callback)
    {
        return WhenDone(new WWW(url), callback);
    }

    static private List<WWW> _wwws = new List<WWW>();

    public static List<WWW> wwws
    {
        get { return _wwws; }
    }
}
