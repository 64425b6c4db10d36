using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Game switches and tuning values by name (max_fuel, is_pk_open, zeus_car_id, ...). A name that
/// is not loaded gives the caller's default.
/// </summary>
public class HSwitchManager
{
    public enum Switch
    {
        OFF = 0,
        ON = 1,
    }

    private static HSwitchManager m_instance = new HSwitchManager();

    private Dictionary<string, object> m_switches = new Dictionary<string, object>();

    public HSwitchManager()
    {
        if (m_instance != null)
        {
            HDebug.LogError("Please use HSwitchManager.Instance to get HSwitchManager.");
            return;
        }
    }

    public static HSwitchManager Instance
    {
        get { return m_instance; }
    }

    /// <summary>
    /// (Re)loads the switches from the config: Resources/Data/SwitchConfig, a JSON object of name
    /// to value. Without it every name gives the caller's default.
    /// </summary>
    public void Init()
    {
        Dictionary<string, object> switches = Resourcer.LoadObjectConfig<Dictionary<string, object>>("Data/SwitchConfig");
        m_switches = switches ?? new Dictionary<string, object>();
    }

    public static int GetOrDefault(string key, int defaultValue)
    {
        return HParse.TryGetValueOrDefault<int>((IDictionary)Instance.m_switches, key, defaultValue);
    }

    public static string GetOrDefault(string key, string defaultValue)
    {
        return HParse.TryGetValueOrDefault<string>((IDictionary)Instance.m_switches, key, defaultValue);
    }
}
