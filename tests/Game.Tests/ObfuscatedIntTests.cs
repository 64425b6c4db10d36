/*
 * Checks that int32_1, int32_2 and int32_3 behave like int: they convert to and from int and other
 * numeric types, copies step independently, and CompareTo accepts null, int and the same type,
 * while Equals is true only for the same type. Out-of-range decimals throw OverflowException.
 */
using System;
using Xunit;

// The engine stand-in (player loop, Time, scene objects) is static, so no two tests may run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ObfuscatedIntTests
{
    [Fact]
    public void Int32_1RoundTripsAndIncrementChangesOnlyTheCopyItIsGiven()
    {
        int32_1 a = -123456;
        int32_1 b = a;
        // Incrementing the copy leaves a at -123456, so b does not share a's value.
        b++;
        Assert.Equal(-123456, (int)a);
        Assert.Equal(-123455, (int)b);
        int32_1 max = int.MaxValue;
        // Increment wraps without a check: int.MaxValue + 1 reads int.MinValue.
        max++;
        Assert.Equal(int.MinValue, (int)max);
        // uint conversions keep the bit pattern: 4294967295u reads as -1, and back.
        Assert.Equal(-1, (int)(int32_1)4294967295u);
        Assert.Equal(4294967295u, (uint)(int32_1)(-1));
        // Doubles truncate toward zero, so -2.9 gives -2.
        Assert.Equal(-2, (int)(int32_1)(-2.9));
        Assert.Throws<OverflowException>(() => (int32_1)((decimal)int.MaxValue + 1));
    }

    [Fact]
    public void Int32_1ComparesNullIntAndItsOwnTypeButEqualsOnlyItsOwnType()
    {
        int32_1 five = 5;
        Assert.Equal(1, five.CompareTo((object)null));
        Assert.Equal(-1, five.CompareTo((object)6));
        Assert.Equal(0, five.CompareTo((object)(int32_1)5));
        Assert.Equal(-1, ((int32_1)int.MinValue).CompareTo(int.MaxValue));
        Assert.Throws<ArgumentException>(() => five.CompareTo((object)5L));
        Assert.False(five.Equals((object)5));
        Assert.True(five.Equals((object)(int32_1)5));
        Assert.Equal(((int32_1)5).GetHashCode(), five.GetHashCode());
    }

    [Fact]
    public void Int32_2StepLeavesItsCopiesAndADefaultReadsZeroAndDropsWrites()
    {
        int32_2 a = 7;
        int32_2 b = a;
        b++;
        Assert.Equal(7, (int)a);
        a--;
        Assert.Equal(8, (int)b--);
        // A default element reads zero, and incrementing it leaves it at zero.
        int32_2[] unset = new int32_2[1];
        unset[0]++;
        Assert.Equal(0, (int)unset[0]);
        Assert.Equal(1, b.CompareTo((object)null));
        Assert.Equal(0, b.CompareTo((object)7));
        Assert.Throws<ArgumentException>(() => b.CompareTo((object)(int32_1)7));
        Assert.False(b.Equals((object)7));
        Assert.True(b.Equals((object)(int32_2)7));
        Assert.Throws<OverflowException>(() => (int32_2)(decimal)1e10);
    }

    [Fact]
    public void Int32_3StepLeavesItsCopiesAndADefaultReadsZeroAndDropsWrites()
    {
        int32_3 a = int.MaxValue;
        int32_3 b = a;
        b++;
        // Postfix returns int.MaxValue, then a wraps to int.MinValue, which is why a compares
        // below 0 and is not equal to a boxed int.
        Assert.Equal(int.MaxValue, (int)a++);
        int32_3 unset = default;
        unset--;
        Assert.Equal(0, (int)unset);
        Assert.Equal(1, a.CompareTo((object)null));
        Assert.Equal(-1, a.CompareTo((object)(int32_3)0));
        Assert.Throws<ArgumentException>(() => a.CompareTo((object)"0"));
        Assert.False(a.Equals((object)int.MinValue));
        Assert.Throws<OverflowException>(() => (int32_3)(decimal)(-1e10));
    }
}
