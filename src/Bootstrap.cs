/*
 * Shows the splash logo while preparing startup. It waits for GameConfig to initialize, wipes
 * PlayerPrefs when the cached version code is below the lowest supported one, then records the
 * current build's code. The logo fades in, the title scene loads additively, and the logo fades
 * out before the bootstrap objects destroy themselves.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class Bootstrap : MonoBehaviour
{
    public SpriteRenderer renderer;

    IEnumerator Start()
    {
        while (!GameConfig.instance.isInited)
        {
            yield return null;
        }

        int version = PlayerPrefs.GetInt("CacheVersionCode", 0);
        if (version < GameConfig.instance.supportLowestVersonCode)
        {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
        }

        // The third dot-separated part of the bundle version is the code; "1.8.42" gives 42, and
        // an unparsable part leaves 0.
        var versions = CurrentBundleVersion.Version.Split ('.');
        int App_VersionCode = 0;
        int.TryParse (versions [2], out App_VersionCode);
        if (version != App_VersionCode) {
            PlayerPrefs.SetInt ("CacheVersionCode", App_VersionCode);
            PlayerPrefs.Save ();
        }
        
        Color c = renderer.color;

        float t = 0.0f;

        while (t < 1.0f)
        {
            yield return null;
            // Alpha rises 4 per second, so the fade-in lasts about 0.25 s. The later fade-out at 1
            // per second lasts about 1 s.
            t += Time.deltaTime * 4;

            c.a = t;
            renderer.color = c;
        }

        t = 1.0f;
        c.a = t;
        renderer.color = c;

        HSDKManager.DlogCustomEventFlow("show_ralnonia_logo", string.Empty, string.Empty, string.Empty);
        DlogStayTimeHelper.RecordTime();
        AsyncOperation loadingOp = SceneManager.LoadSceneAsync("Scenes/title", LoadSceneMode.Additive);

        yield return loadingOp;

        while (t > 0.0f)
        {
            yield return null;
            t -= Time.deltaTime;

            c.a = t;
            renderer.color = c;
        }

        Destroy(renderer.gameObject);
        Destroy(gameObject);
    }
}
