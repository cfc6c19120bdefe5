using System;

/// <summary>
/// A string kept masked in memory (each char XORed with a key), read and written through Value.
/// </summary>
[Serializable]
public struct SecretString
{
    const char Mask = (char)0x5A;
    string masked;

    public string Value
    {
        get { return Flip(masked); }
        set { masked = Flip(value); }
    }

    static string Flip(string s)
    {
        if (s == null) return null;
        var c = s.ToCharArray();
        for (int i = 0; i < c.Length; i++) c[i] = (char)(c[i] ^ Mask);
        return new string(c);
    }

    public static implicit operator string(SecretString s) { return s.Value; }
    public static implicit operator SecretString(string v) { var s = new SecretString(); s.Value = v; return s; }
    public override string ToString() { return Value; }
}
