/*
 * Plain data record for one unlock rule: an item type and id, plus up to three condition type and
 * value pairs.
 */
using System;

public class UnlockConfig
{
    public UnlockType Type;
    public string ItemId;
    public UnlockConditionType ConditionType1;
    public string ConditionValue1;
    public UnlockConditionType ConditionType2;
    public string ConditionValue2;
    public UnlockConditionType ConditionType3;
    public string ConditionValue3;
}
