using System;
using System.Text;

/// <summary>
/// Keeps a value unreadable at a glance in files and requests: the UTF-8 bytes XOR a fixed key,
/// in Base64. GetValue undoes SetValue.
/// </summary>
public static partial class ThreadSave
{
    static readonly byte[] key = Encoding.UTF8.GetBytes("ThreadSave");

    public static string SetValue(string value)
    {
        return Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(value ?? string.Empty)));
    }

    public static string GetValue(string value)
    {
        return Encoding.UTF8.GetString(Xor(Convert.FromBase64String(value ?? string.Empty)));
    }

    static byte[] Xor(byte[] bytes)
    {
        for (int i = 0; i < bytes.Length; i++) bytes[i] ^= key[i % key.Length];
        return bytes;
    }
}
