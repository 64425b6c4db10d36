/*
 * Unit tests pinning edge cases of list stepping, lap percentage folding, converting dictionary
 * reads, versioned deltas and hex hashing against fixed expected outputs.
 */
using System;
using System.Collections.Generic;
using Xunit;

public class UtilityRulesTests
{
    [Fact]
    public void ListStepsWrapForwardOnlyAndRelativeWrapsOnce()
    {
        var list = new[] { "a", "b", "c", "d", "e" };
        Assert.Equal("a", ListUtils.GetNext(4, list));
        // Stepping back from index 0 stays on the first item rather than wrapping to "e".
        Assert.Equal("a", ListUtils.GetPrevious(0, list));
        // 4 plus 3 is 7, which wraps to index 2 ("c"); 1 minus 3 is -2, which wraps to index 3
        // ("d").
        Assert.Equal("c", ListUtils.GetRelativePosition(4, 3, list));
        Assert.Equal("d", ListUtils.GetRelativePosition(1, -3, list));
    }

    [Fact]
    public void LapPercentagesFoldAcrossTheFinishLine()
    {
        // The span from 0.9 to 0.1 crosses 1.0 and is 0.2 wide, and 0.0 lies 0.1 into it, giving
        // 0.5.
        Assert.Equal(0.5f, PercentageUtils.GetRelativePercentage(0.0f, 0.9f, 0.1f), 4);
        Assert.True(PercentageUtils.IsInBetween(0.95f, 0.9f, 1.1f));
        Assert.False(PercentageUtils.IsInBetween(0.5f, 0.9f, 1.1f));
        Assert.Equal(0.75f, PercentageUtils.NormalizeRatio(-0.25f), 4);
    }

    [Fact]
    public void DictionaryReadsConvertOrFallBack()
    {
        var d = new Dictionary<string, object> { ["long"] = -1L, ["null"] = null, ["half"] = 2.5 };
        // The stored -1L read as uint comes back as 4294967295, and a stored null yields an empty
        // string, not the fallback.
        Assert.Equal(4294967295u, d.GetOrDefault("long", 7u));
        Assert.Equal("", d.GetOrDefault("null", "x"));
        Assert.Equal(2, d.GetOrDefault("half", 0));
        Assert.Equal(9, d.GetOrDefault("missing", 9));
        string failure = null;
        Assert.Equal(5, HParse.TryParseOrDefault<int>("five", 5, m => failure = m));
        Assert.Contains("FormatException", failure);
    }

    [Fact]
    public void DeltasGetRisingVersionsAndArePendingUntilCleared()
    {
        var deltas = new DeltasData();
        Assert.False(deltas.IsNeedCommity());
        deltas.AddValue(10);
        deltas.AddValue(-3);
        // The first added value gets version 2, not 1.
        Assert.Equal(new[] { 2, 3 }, deltas.data.ConvertAll(v => v.version).ToArray());
        Assert.Equal(3, deltas.MaxVersion);
        Assert.True(deltas.IsNeedCommity());
    }

    [Fact]
    public void HashesAreLowerHexWithoutDashes()
    {
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", HMD5Util.MD5_Hash("abc"));
        Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", HMD5Util.SHA1_Hash("abc"));
        Assert.Throws<ArgumentNullException>(() => HMD5Util.MD5_Hash(null));
    }
}
