using UnityEngine;
using System;

/// <summary>
/// Holds an int XORed with a random key, so the field never holds the plain number. Every read XORs
/// with the same key again to get it back. Conversions, comparison, equality, hashing and
/// formatting all work on that plain value. For example, with key 5, the value 3 is stored as 3^5=6
/// and read back as 6^5=3.
/// </summary>
public struct int32_1 : System.IComparable, System.IFormattable,
           System.IComparable<int32_1>, System.IEquatable<int32_1> {
    private int mValue;                                             //Encrypted Value
    /// <summary>
    /// Static, so every int32_1 in the process shares one key, drawn once when the type's static
    /// fields are set up. A stored mValue only decodes under this key, so the raw field must not be
    /// saved or compared directly.
    /// </summary>
    private static System.Int32 mCryptoKey    //Random key XORed with the value
        = (Int32)(UnityEngine.Random.value * System.Int32.MaxValue);

    //Constructor
    public int32_1(int value) {
        // A struct constructor must assign every field before it calls an instance method, so
        // mValue is set to 0 before InternalEncrypt overwrites it.
        this.mValue = 0;
        this.InternalEncrypt(value);
    }

    internal void InternalEncrypt(int value) {
        mValue  = value   ^ mCryptoKey;
    }

    internal int InternalDecrypt() {
        return (int)(mValue ^ mCryptoKey);
    }

    public static implicit operator int32_1(int value) { return new int32_1(value); }
    
    /// <summary>
    /// These casts use C#'s default unchecked conversions, so out-of-range input is not rejected. A
    /// long of 4294967297 wraps to 1, and a float or double is truncated toward zero, so -2.7 gives
    /// -2.
    /// </summary>
    public static explicit operator int32_1(uint value) { return new int32_1((int)value); }
    public static explicit operator int32_1(long value) { return new int32_1((int)value); }
    public static explicit operator int32_1(ulong value) { return new int32_1((int)value); }
    public static explicit operator int32_1(float value) { return new int32_1((int)value); }
    public static explicit operator int32_1(double value) { return new int32_1((int)value); }
    /// <summary>
    /// Unlike the other casts, decimal to int throws OverflowException when the value lies outside
    /// the int range.
    /// </summary>
    public static explicit operator int32_1(decimal value) { return new int32_1((int)value); }

    /// <summary>
    /// Widening targets (int, long, float, double, decimal) convert implicitly; narrowing or
    /// sign-changing targets need an explicit cast. For example, (uint) of -1 gives 4294967295, and
    /// float keeps exact integers only up to 2^24.
    /// </summary>
    public static explicit operator char(int32_1 value) { return (char)value.InternalDecrypt(); }
    public static explicit operator sbyte(int32_1 value) { return (sbyte)value.InternalDecrypt(); }
    public static explicit operator byte(int32_1 value) { return (byte)value.InternalDecrypt(); }
    public static explicit operator short(int32_1 value) { return (short)value.InternalDecrypt(); }
    public static explicit operator ushort(int32_1 value) { return (ushort)value.InternalDecrypt(); }
    public static implicit operator int(int32_1 value) { return (int)value.InternalDecrypt(); }
    public static explicit operator uint(int32_1 value) { return (uint)value.InternalDecrypt(); }
    public static implicit operator long(int32_1 value) { return (long)value.InternalDecrypt(); }
    public static explicit operator ulong(int32_1 value) { return (ulong)value.InternalDecrypt(); }
    public static implicit operator float(int32_1 value) { return (float)value.InternalDecrypt(); }
    public static implicit operator double(int32_1 value) { return (double)value.InternalDecrypt(); }
    public static implicit operator decimal(int32_1 value) { return (decimal)value.InternalDecrypt(); }

    /// <summary>
    /// The operand is a by-value copy, so re-encrypting it in place changes only the copy that is
    /// returned. Int32.MaxValue + 1 wraps to Int32.MinValue under the default unchecked arithmetic.
    /// </summary>
    public static int32_1 operator ++(int32_1 input) { Int32 val = input.InternalDecrypt() + 1; input.InternalEncrypt(val); return input; }
    public static int32_1 operator --(int32_1 input) { Int32 val = input.InternalDecrypt() - 1; input.InternalEncrypt(val); return input; }

    /// <summary>
    /// A null argument sorts this value after it, returning 1. A boxed plain int is accepted as
    /// well as an int32_1. Any other type, including int32_2 or int32_3, throws ArgumentException.
    /// </summary>
    public int CompareTo(object value) {
        if (value == null)
            return 1;
        if (value is int)
            return CompareTo((int)value);
        if (value is int32_1)
            return CompareTo((int32_1)value);
        throw new ArgumentException("Value is not a int32_1");
    }

    public int CompareTo(int32_1 value) { return CompareTo(value.InternalDecrypt()); }
    /// <summary>
    /// Returns exactly -1, 0 or 1 rather than a difference, so two extreme values like
    /// Int32.MinValue and Int32.MaxValue cannot overflow the result.
    /// </summary>
    public int CompareTo(int value) {
        int thisVal = InternalDecrypt();
        if (thisVal == value) return 0;
        if (thisVal > value) return 1;
        return -1;
    }

    public bool Equals(int obj) { return InternalDecrypt() == obj; }

    public bool Equals(int32_1 obj) { return obj.InternalDecrypt() == InternalDecrypt(); }

    /// <summary>
    /// Only a boxed int32_1 can be equal here, so a boxed int gives false even where
    /// CompareTo(object) would report 0 for the same number.
    /// </summary>
    public override bool Equals(object obj) {
        return (obj is int32_1) && Equals((int32_1)obj);
    }

    /// <summary>
    /// Hashes the plain value, so an int32_1 hashes the same as the int it holds, matching Equals,
    /// whatever key is in use.
    /// </summary>
    public override int GetHashCode() { return InternalDecrypt().GetHashCode(); }

    /// <summary>
    /// Every ToString overload formats the decrypted int, so format strings and culture providers
    /// behave as they would for a plain int.
    /// </summary>
    public override string ToString() { return InternalDecrypt().ToString(); }
    public string ToString(string format) { return InternalDecrypt().ToString(format); }
    public string ToString(IFormatProvider provider) { return InternalDecrypt().ToString(provider); }
    public string ToString(string format, IFormatProvider provider) { return InternalDecrypt().ToString(format, provider); }
}

/// <summary>
/// Same surface as int32_1, but the value is kept in a DataLock object reached through
/// getSimpleData and setSimpleData. A default int32_2, made without the constructor, has no
/// DataLock: it reads as 0 and ignores writes.
/// </summary>
public struct int32_2 : System.IComparable, System.IFormattable,
           System.IComparable<int32_2>, System.IEquatable<int32_2> {
    /// <summary>
    /// Compared against null below, so it may be absent. Only the constructors and the ++ and --
    /// operators allocate one.
    /// </summary>
    private DataLock mValue;                                            //Encrypted Value
    private static System.Int32 mCryptoKey
        = (Int32)(UnityEngine.Random.value * System.Int32.MaxValue);

    //Constructor
    public int32_2(int value) {
        // A fresh DataLock for each constructed value, given 0 through setData before
        // setSimpleData stores the real number.
        this.mValue = new DataLock();
        this.mValue.setData(0);
        this.InternalEncrypt(value);
    }    

    internal void InternalEncrypt(int value) {
        // With no DataLock the write is dropped silently rather than throwing.
        if (mValue != null)
            this.mValue.setSimpleData(value);
    }

    /// <summary>
    /// The null branch is how a default or uninitialised value reads as 0.
    /// </summary>
    internal int InternalDecrypt() {
        if (mValue != null)
            return this.mValue.getSimpleData();
        return 0;
    }

    public static implicit operator int32_2(int value) { return new int32_2(value); }

    /// <summary>
    /// The same unchecked truncating conversions as int32_1, with decimal again throwing
    /// OverflowException when out of range.
    /// </summary>
    public static explicit operator int32_2(uint value) { return new int32_2((int)value); }
    public static explicit operator int32_2(long value) { return new int32_2((int)value); }
    public static explicit operator int32_2(ulong value) { return new int32_2((int)value); }
    public static explicit operator int32_2(float value) { return new int32_2((int)value); }
    public static explicit operator int32_2(double value) { return new int32_2((int)value); }
    public static explicit operator int32_2(decimal value) { return new int32_2((int)value); }

    public static explicit operator char(int32_2 value) { return (char)value.InternalDecrypt(); }
    public static explicit operator sbyte(int32_2 value) { return (sbyte)value.InternalDecrypt(); }
    public static explicit operator byte(int32_2 value) { return (byte)value.InternalDecrypt(); }
    public static explicit operator short(int32_2 value) { return (short)value.InternalDecrypt(); }
    public static explicit operator ushort(int32_2 value) { return (ushort)value.InternalDecrypt(); }
    public static implicit operator int(int32_2 value) { return (int)value.InternalDecrypt(); }
    public static explicit operator uint(int32_2 value) { return (uint)value.InternalDecrypt(); }
    public static implicit operator long(int32_2 value) { return (long)value.InternalDecrypt(); }
    public static explicit operator ulong(int32_2 value) { return (ulong)value.InternalDecrypt(); }
    public static implicit operator float(int32_2 value) { return (float)value.InternalDecrypt(); }
    public static implicit operator double(int32_2 value) { return (double)value.InternalDecrypt(); }
    public static implicit operator decimal(int32_2 value) { return (decimal)value.InternalDecrypt(); }

    /// <summary>
    /// This returns a new int32_2 with its own DataLock, so the operand's own copies keep the old
    /// value. A default int32_2 is returned as it is, so it still reads 0.
    /// </summary>
    public static int32_2 operator ++(int32_2 input) { Int32 val = input.InternalDecrypt() + 1; return input.mValue == null ? input : new int32_2(val); }
    /// <summary>
    /// Mirrors ++: the decremented value goes into a newly constructed int32_2. Int32.MinValue - 1
    /// wraps to Int32.MaxValue. A value without a DataLock comes back unchanged, still reading 0.
    /// </summary>
    public static int32_2 operator --(int32_2 input) { Int32 val = input.InternalDecrypt() - 1; return input.mValue == null ? input : new int32_2(val); }

    /// <summary>
    /// Boxed int32_1 and int32_3 values are not accepted here and throw, even when they hold the
    /// same number.
    /// </summary>
    public int CompareTo(object value) {
        if (value == null)
            return 1;
        if (value is int)
            return CompareTo((int)value);
        if (value is int32_2)
            return CompareTo((int32_2)value);
        throw new ArgumentException("Value is not a int32_2");
    }

    public int CompareTo(int32_2 value) { return CompareTo(value.InternalDecrypt()); }
    public int CompareTo(int value) {
        int thisVal = InternalDecrypt();
        if (thisVal == value) return 0;
        if (thisVal > value) return 1;
        return -1;
    }

    public bool Equals(int obj) { return InternalDecrypt() == obj; }

    public bool Equals(int32_2 obj) { return obj.InternalDecrypt() == InternalDecrypt(); }

    public override bool Equals(object obj) {
        return (obj is int32_2) && Equals((int32_2)obj);
    }

    /// <summary>
    /// Matches Equals by hashing only the plain value, never the DataLock reference.
    /// </summary>
    public override int GetHashCode() { return InternalDecrypt().GetHashCode(); }

    public override string ToString() { return InternalDecrypt().ToString(); }
    public string ToString(string format) { return InternalDecrypt().ToString(format); }
    public string ToString(IFormatProvider provider) { return InternalDecrypt().ToString(provider); }
    public string ToString(string format, IFormatProvider provider) { return InternalDecrypt().ToString(format, provider); }
}


/// <summary>
/// A separate type built exactly like int32_2, with its own static key field. Its values
/// interconvert with the others only through int or the other numeric casts, never directly.
/// </summary>
public struct int32_3 : System.IComparable, System.IFormattable,
           System.IComparable<int32_3>, System.IEquatable<int32_3> {
    private DataLock mValue;                                            //Encrypted Value
    private static System.Int32 mCryptoKey
        = (Int32)(UnityEngine.Random.value * System.Int32.MaxValue);

    //Constructor
    public int32_3(int value) {
        // Each constructed int32_3 gets its own DataLock set to 0 before the value is stored.
        this.mValue = new DataLock();
        this.mValue.setData(0);
        this.InternalEncrypt(value);
    }    

    internal void InternalEncrypt(int value) {
        if (mValue != null)
            this.mValue.setSimpleData(value);
    }

    internal int InternalDecrypt() {
        if (mValue != null)
            return this.mValue.getSimpleData();
        return 0;
    }

    public static implicit operator int32_3(int value) { return new int32_3(value); }

    public static explicit operator int32_3(uint value) { return new int32_3((int)value); }
    public static explicit operator int32_3(long value) { return new int32_3((int)value); }
    public static explicit operator int32_3(ulong value) { return new int32_3((int)value); }
    public static explicit operator int32_3(float value) { return new int32_3((int)value); }
    public static explicit operator int32_3(double value) { return new int32_3((int)value); }
    public static explicit operator int32_3(decimal value) { return new int32_3((int)value); }

    public static explicit operator char(int32_3 value) { return (char)value.InternalDecrypt(); }
    public static explicit operator sbyte(int32_3 value) { return (sbyte)value.InternalDecrypt(); }
    public static explicit operator byte(int32_3 value) { return (byte)value.InternalDecrypt(); }
    public static explicit operator short(int32_3 value) { return (short)value.InternalDecrypt(); }
    public static explicit operator ushort(int32_3 value) { return (ushort)value.InternalDecrypt(); }
    public static implicit operator int(int32_3 value) { return (int)value.InternalDecrypt(); }
    public static explicit operator uint(int32_3 value) { return (uint)value.InternalDecrypt(); }
    public static implicit operator long(int32_3 value) { return (long)value.InternalDecrypt(); }
    public static explicit operator ulong(int32_3 value) { return (ulong)value.InternalDecrypt(); }
    public static implicit operator float(int32_3 value) { return (float)value.InternalDecrypt(); }
    public static implicit operator double(int32_3 value) { return (double)value.InternalDecrypt(); }
    public static implicit operator decimal(int32_3 value) { return (decimal)value.InternalDecrypt(); }

    /// <summary>
    /// Both operators build a new int32_3 from the adjusted value, leaving the operand's DataLock
    /// untouched. A value without a DataLock is returned as is.
    /// </summary>
    public static int32_3 operator ++(int32_3 input) { Int32 val = input.InternalDecrypt() + 1; return input.mValue == null ? input : new int32_3(val); }
    public static int32_3 operator --(int32_3 input) { Int32 val = input.InternalDecrypt() - 1; return input.mValue == null ? input : new int32_3(val); }

    public int CompareTo(object value) {
        if (value == null)
            return 1;
        if (value is int)
            return CompareTo((int)value);
        if (value is int32_3)
            return CompareTo((int32_3)value);
        // As in the other two types, a boxed value of a sibling type is rejected here rather than
        // compared.
        throw new ArgumentException("Value is not a int32_3");
    }

    public int CompareTo(int32_3 value) { return CompareTo(value.InternalDecrypt()); }
    public int CompareTo(int value) {
        int thisVal = InternalDecrypt();
        if (thisVal == value) return 0;
        if (thisVal > value) return 1;
        return -1;
    }

    public bool Equals(int obj) { return InternalDecrypt() == obj; }

    public bool Equals(int32_3 obj) { return obj.InternalDecrypt() == InternalDecrypt(); }

    public override bool Equals(object obj) {
        return (obj is int32_3) && Equals((int32_3)obj);
    }

    /// <summary>
    /// Equal plain values give equal hashes, matching Equals(int32_3).
    /// </summary>
    public override int GetHashCode() { return InternalDecrypt().GetHashCode(); }

    public override string ToString() { return InternalDecrypt().ToString(); }
    public string ToString(string format) { return InternalDecrypt().ToString(format); }
    public string ToString(IFormatProvider provider) { return InternalDecrypt().ToString(provider); }
    public string ToString(string format, IFormatProvider provider) { return InternalDecrypt().ToString(format, provider); }
}
