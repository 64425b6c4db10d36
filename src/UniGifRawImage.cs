/*
 * Downloads GIF bytes from a web URL or a StreamingAssets path through HWWWManager, decodes them
 * with UniGif into frame textures, and plays the frames on a RawImage. Decoding runs either in a
 * coroutine or in one call. state moves to READY when decoding finishes, to PLAYING when the frame
 * loop starts, to PAUSE and back through Pause and Resume, and to READY again on Stop. The loading
 * flag covers the span from request to decode or failure and drives the optional spin in Update.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class UniGifRawImage : MonoBehaviour
{
    public enum STATE
    {
        NONE,
        LOADING,
        READY,
        PLAYING,
        PAUSE,
    }
    public STATE state { get; private set; }

    [SerializeField]
    public RawImage targetImage;
    [SerializeField]
    private FilterMode filterMode;
    [SerializeField]
    private TextureWrapMode wrapMode = TextureWrapMode.Clamp;
    [SerializeField]
    private bool pauseAnimation;
    [SerializeField]
    public bool loadOnStart;
    [SerializeField]
    public string loadOnStartUrl;
    [SerializeField]
    public bool useCoroutineGetTexture;
    [SerializeField]
    private bool rotateOnLoading;
    [SerializeField]
    private bool outputDebugLog;

    public int loopCount { get; private set; }
    public int width { get; private set; }
    public int height { get; private set; }
    bool loading = false;

    List<UniGif.GifTexture> gifTexList = new List<UniGif.GifTexture>();

    void Start()
    {
        if (targetImage == null)
        {
            targetImage = GetComponent<RawImage>();
        }
        if(loadOnStart)
        {
            StartCoroutine(SetGifFromUrlCoroutine(loadOnStartUrl));
        }
    }

    void Update()
    {
        if(rotateOnLoading && loading)
        {
            // Spins 30 degrees per second around world Z; the rotation is reset once loading ends.
            transform.Rotate(0, 0, 30 * Time.deltaTime, Space.World);
        }
    }

    /// <summary>
    /// GIFをURLから取得して準備する
    /// </summary>
    public IEnumerator SetGifFromUrlCoroutine(string url, bool autoPlay = true)
    {
        if (string.IsNullOrEmpty(url))
        {
            Debug.LogError("URL is nothing.");
            yield break;
        }

        //GIF取得中フラグ
        loading = true;

        string path = "";
        // Any URL starting with "http", https included, is used as is; anything else is treated as
        // relative to StreamingAssets.
        if(url.StartsWith("http"))
        {
            //WebURL
            path = url;
        }else{
            //StreamingAssetPathから読みこみ
            path = Path.Combine("file:///"+Application.streamingAssetsPath,url);
        }

        HTTP.Response www = null;
        HWWWManager.instance.Send(path, (response) =>
        {
            www = response;
        }, 10f);
        
        // Polls every 0.1 seconds; the coroutine stays here until the response callback has run.
        while(www == null)
        {
            // Wait for download
            yield return new WaitForSeconds(0.1f);
        }

        // Only status 200 counts as success; other statuses log, clear loading and reset the spin.
        if(www.status == 200)
        {
            gifTexList.Clear();

            // Run gif loading and decoding coroutine.
            if (useCoroutineGetTexture)
            {
                // Yielding on the decode coroutine makes this coroutine end only after the frame
                // list has arrived.
                yield return StartCoroutine(UniGif.GetTextureListCoroutine
                    (
                        this,
                        www.Bytes,
                        (gtList, loop, w, h) =>
                        {
                            gifTexList = gtList;
                            FinishedGetTextureList(loop, w, h, autoPlay);
                        },
                        filterMode,
                        wrapMode,
                        outputDebugLog
                    )
                );
            }else{
                int loop, w, h;
                // This path decodes inside the current frame.
                gifTexList = UniGif.GetTextureList(www.Bytes, out loop, out w, out h, filterMode, wrapMode, outputDebugLog);
                FinishedGetTextureList(loop, w, h, autoPlay);
            }
        }else{
            Debug.LogError("File load error.\n" + www.status);
            loading = false;
            if(rotateOnLoading)
            {
                transform.localEulerAngles = Vector3.zero;
            }
        }
    }

    void FinishedGetTextureList(int loop, int w, int h, bool autoPlay)
    {
        loading = false;
        loopCount = loop;
        width = w;
        height = h;
        // READY must be set before GifLoopCoroutine starts, since it refuses any other state.
        state = STATE.READY;

        if(rotateOnLoading)
        {
            transform.localEulerAngles = Vector3.zero;
        }

        if (autoPlay)
        {
            StartCoroutine(GifLoopCoroutine());
        }
    }

    /// <summary>
    /// GIFのアニメーションを行うコルーチン
    /// </summary>
    IEnumerator GifLoopCoroutine()
    {
        if (state != STATE.READY)
        {
            Debug.LogWarning("State is not READY.");
            yield break;
        }

        if (targetImage == null || gifTexList == null || gifTexList.Count <= 0)
        {
            Debug.LogError("TargetRenderer or GIF texture is nothing.");
            yield break;
        }

        state = STATE.PLAYING;

        int nowLoopCount = 0;
        // A loopCount of zero or less repeats forever; otherwise the list plays loopCount times,
        // e.g. 2 stops after the second pass when nowLoopCount reaches 2.
        do
        {
            foreach (UniGif.GifTexture gifTex in gifTexList)
            {
                // Update GIF frame texture.
                targetImage.texture = gifTex.texture2d;

                // Wait for the display time of the next frame.
                float delayedTime = Time.time + gifTex.delaySec;
                while (delayedTime > Time.time)
                {
                    yield return 0;
                }

                // Pause is checked only after the frame's delay, so the current frame stays shown
                // until Resume.
                while (pauseAnimation)
                {
                    yield return 0;
                }
            }
            if (loopCount > 0) nowLoopCount++;
        } while (loopCount <= 0 || nowLoopCount < loopCount);
    }

    /// <summary>
    /// アニメーション再生開始
    /// </summary>
    public void Play()
    {
        if (state != STATE.READY)
        {
            Debug.LogWarning("State is not READY.");
            return;
        }

        // Run GIF animation
        StopAllCoroutines();
        StartCoroutine(GifLoopCoroutine());
    }

    /// <summary>
    /// アニメーション終了
    /// </summary>
    public void Stop()
    {
        // The state check applies only while outputDebugLog is on; with it off, Stop runs in any
        // state.
        if (outputDebugLog && state != STATE.PLAYING && state != STATE.PAUSE)
        {
            Debug.Log("State is not PLAYING and PAUSE.");
            return;
        }

        // The last shown frame remains on targetImage.
        StopAllCoroutines();
        pauseAnimation = false;
        state = STATE.READY;
    }

    /// <summary>
    /// アニメーションを一時停止
    /// </summary>
    public void Pause()
    {
        // As in Stop, the check only runs with outputDebugLog on.
        if (outputDebugLog && state != STATE.PLAYING)
        {
            Debug.Log("State is not PLAYING.");
            return;
        }

        pauseAnimation = true;
        state = STATE.PAUSE;
    }

    /// <summary>
    /// アニメーションを再開
    /// </summary>
    public void Resume()
    {
        if (outputDebugLog && state != STATE.PAUSE)
        {
            Debug.Log("State is not PAUSE.");
            return;
        }

        pauseAnimation = false;
        state = STATE.PLAYING;
    }
}
