/*
 * Shows this object at startup only while the channel's Buy_Area switch is open.
 */
using UnityEngine;

public class ActivityBuyAreaTrigger:MonoBehaviour
{
    public ActivityBuyAreaTrigger()
    {
        
    }
    void Start()
    {   
        this.gameObject.SetActive(ActivityManager.instance.IsSwitchOpen(ChannelSwitchType.Buy_Area));

        
    }
}
