using System;

/// <summary>
/// An int kept masked in memory so that a memory scanner does not find the plain value. Reads and
/// writes go through Value; it converts to and from int on its own.
/// </summary>
[Serializable]
public struct SecretInt : IComparable<SecretInt>
{
    const int Mask = 0x5A3C96E1;
    // the key is 0 in a default (never set) value, so that it reads 0 as an int field does
    int masked;
    int key;

    public SecretInt(int value)
    {
        key = Mask;
        masked = value ^ Mask;
    }

    public int Value
    {
        get { return masked ^ key; }
        set { key = Mask; masked = value ^ Mask; }
    }

    public static implicit operator int(SecretInt s) { return s.Value; }
    public static implicit operator SecretInt(int v) { return new SecretInt(v); }
    public static SecretInt operator ++(SecretInt s) { return new SecretInt(s.Value + 1); }
    public static SecretInt operator --(SecretInt s) { return new SecretInt(s.Value - 1); }

    public int CompareTo(SecretInt other) { return Value.CompareTo(other.Value); }
    public override string ToString() { return Value.ToString(); }
}
