/*
 * Static helpers for scene objects and UI text: recursive layer setting and name search over
 * transform trees, attaching an effect under a car's root child, building a localized time-left
 * label, and checking that a string holds only digits.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class CommonFunction {

    public static void SetLayer(Transform trans, int layer)
    {
        trans.gameObject.layer = layer;
        // The recursion reaches every descendant, so the whole hierarchy ends up on one layer.
        for (int i = 0; i < trans.childCount; ++i)
        {
            SetLayer(trans.GetChild(i), layer);
        }
    }

    public static void SetCarEffect(Transform car, Transform effect)
    {
        Transform root = car.Find("root");
        if (null == root)
            return;
        // The effect is reparented, reset to sit exactly on root and given the car's layer;
        // nothing happens if the car has no child named root.
        effect.transform.SetParent(root);
        effect.transform.localPosition = Vector3.zero;
        effect.transform.localRotation = Quaternion.identity;
        effect.transform.localScale = Vector3.one;
        if (effect.gameObject.layer != car.gameObject.layer)
            SetLayer(effect, car.gameObject.layer);
    }
    public static void FindChildrenByName(Transform trans, List<Transform> lstTrans, string name)
    {
        if(trans.name.Equals(name))
        {
            lstTrans.Add(trans);
        }
        for (int i = 0; i < trans.childCount; ++i)
        {
            FindChildrenByName(trans.GetChild(i), lstTrans, name);
        }
    }

    public static string GetExpireString(DateTime exprireTime)
    {
        string sRet = string.Empty;
        if (HTimeManager.instance.now.CompareTo(exprireTime) > 0)
            sRet = TextLocalization.Localize("expire_over");
        else
        {
            TimeSpan span = exprireTime - HTimeManager.instance.now;
            // Whole days are shown above one day and whole hours above one hour, so 2.9 days reads
            // as 2 and exactly one day falls through to 24 hours.
            if(span.TotalDays > 1)
                sRet = string.Format(TextLocalization.Localize("expire_days"), (int)span.TotalDays);
            else if (span.TotalHours > 1)
                sRet = string.Format(TextLocalization.Localize("expire_hours"), (int)span.TotalHours);
            else
                sRet = TextLocalization.Localize("expire_less_than_1hours");
        }
        return sRet;
    }

    public static bool ValidateNum(string strNum)
    {
        return Regex.IsMatch(strNum, @"^[0-9]*$");
    }
}
