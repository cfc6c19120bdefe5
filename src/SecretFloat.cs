using System;

/// <summary>
/// A float kept masked in memory (its bits are XORed with a key). Reads and writes go through
/// Value; it converts to and from float on its own.
/// </summary>
[Serializable]
public struct SecretFloat : IComparable<SecretFloat>
{
    const int Mask = 0x2E7B14C9;
    // the key is 0 in a default (never set) value, so that it reads 0 as a float field does
    int masked;
    int key;

    public SecretFloat(float value)
    {
        key = Mask;
        masked = BitConverter.SingleToInt32Bits(value) ^ Mask;
    }

    public float Value
    {
        get { return BitConverter.Int32BitsToSingle(masked ^ key); }
        set { key = Mask; masked = BitConverter.SingleToInt32Bits(value) ^ Mask; }
    }

    public static implicit operator float(SecretFloat s) { return s.Value; }
    public static implicit operator SecretFloat(float v) { return new SecretFloat(v); }
    /// <summary>A block colour kept as a float (CurrentRoundAttack.z) read back as its BlockType.</summary>
    public static explicit operator BlockType(SecretFloat s) { return (BlockType)(int)s.Value; }
    public static SecretFloat operator ++(SecretFloat s) { return new SecretFloat(s.Value + 1f); }
    public static SecretFloat operator --(SecretFloat s) { return new SecretFloat(s.Value - 1f); }

    public int CompareTo(SecretFloat other) { return Value.CompareTo(other.Value); }
    public override string ToString() { return Value.ToString(); }
}
