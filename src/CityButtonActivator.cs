using UnityEngine;

/// <summary>
/// Keeps the cup page the world map's snap scroll has entered; ScrollRectSnap's OnSnapEnter calls
/// OnSnapEnter (a listener wired in the map).
/// </summary>
public class CityButtonActivator : MonoBehaviour
{
    public ScrollRectSnap.SnapTarget ActiveSnapTarget { get; private set; }

    public void OnSnapEnter(ScrollRectSnap.SnapTarget p_target)
    {
        ActiveSnapTarget = p_target;
    }
}
