/*
 * For the current StaticData.RaceType, activates that race's GameObjects and enables its
 * MonoBehaviours while turning the other two groups off. SetEnable does this only when called, and
 * a race type other than Normal, Rally or PVP changes nothing.
 */
using UnityEngine;

/// <summary>
/// Raceタイプによって、表示/非表示やActive/非Active切り替えクラス
/// </summary>
public class RaceObjectEnabler : MonoBehaviour
{
    /// <summary>
    /// 通常時に使うゲームオブジェクト
    /// </summary>
    [SerializeField]
    private GameObject[] _normalGameObject;
    /// <summary>
    /// 計時争い時に使うゲームオブジェクト
    /// </summary>
    [SerializeField]
    private GameObject[] _rallyGameObject;
    /// <summary>
    /// PVP時に使うゲームオブジェクト
    /// </summary>
    [SerializeField]
    private GameObject[] _pvpGameObject;

    /// <summary>
    /// 通常時に使うMonoBehaviour
    /// </summary>
    [SerializeField]
    private MonoBehaviour[] _normalComponents;
    /// <summary>
    /// 計時争い時に使うMonoBehaviour
    /// </summary>
    [SerializeField]
    private MonoBehaviour[] _rallyComponents;
    /// <summary>
    /// PVP時に使うMonoBehaviour
    /// </summary>
    [SerializeField]
    private MonoBehaviour[] _pvpComponents;

    /// <summary>
    /// ゲームオブジェクトの表示/非表示やActive/非Active切り替え
    /// </summary>
    public void SetEnable()
    {
        switch (StaticData.RaceType)
        {
            // Each case sets all six arrays, so switching race type leaves no group from the
            // previous call switched on.
            case RaceType.Normal:
                // Groups are applied in the order normal, rally, PVP, so an entry listed in two
                // groups ends with the later call's value, e.g. an object in both the normal and
                // rally lists is inactive in a Normal race.
                _SetEnable(_normalGameObject, true);
                _SetEnable(_normalComponents, true);

                _SetEnable(_rallyGameObject, false);
                _SetEnable(_rallyComponents, false);

                _SetEnable(_pvpGameObject, false);
                _SetEnable(_pvpComponents, false);
                break;
            case RaceType.Rally:
                _SetEnable(_normalGameObject, false);
                _SetEnable(_normalComponents, false);

                _SetEnable(_rallyGameObject, true);
                _SetEnable(_rallyComponents, true);

                _SetEnable(_pvpGameObject, false);
                _SetEnable(_pvpComponents, false);
                break;
            case RaceType.PVP:
                _SetEnable(_normalGameObject, false);
                _SetEnable(_normalComponents, false);

                _SetEnable(_rallyGameObject, false);
                _SetEnable(_rallyComponents, false);

                _SetEnable(_pvpGameObject, true);
                _SetEnable(_pvpComponents, true);
                break;

            default: break;
        }
    }

    /// <summary>
    /// 指定したMonoBehaviourのActive/非Active切り替え
    /// </summary>
    /// <param name="components">Active/非ActiveをしたいMonoBehaviour配列</param>
    /// <param name="flag">Active/非Activeか(true/false)</param>
    private void _SetEnable(MonoBehaviour[] components, bool flag)
    {
        for (int i = 0; i < components.Length; i++)
        {
            // Empty inspector slots are skipped rather than throwing.
            if (components[i] != null)
            {
                // Only the component's enabled flag changes; its GameObject stays active, so other
                // components on it keep running.
                components[i].enabled = flag;
            }
        }
    }

    /// <summary>
    /// 指定のゲームオブジェクトの表示/非表示切り替え
    /// </summary>
    /// <param name="gameObjects">表示/非表示をしたいゲームオブジェクト配列</param>
    /// <param name="flag">表示/非表示か(true/false)</param>
    private void _SetEnable(GameObject[] gameObjects, bool flag)
    {
        for (int i = 0; i < gameObjects.Length; i++)
        {
            if (gameObjects[i] != null)
            {
                // Deactivating an object also hides its children, whatever their own active flags.
                gameObjects[i].SetActive(flag);
            }
        }
    }
}
