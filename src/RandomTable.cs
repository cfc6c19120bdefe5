/*
 * Turns a seed string into a fixed byte table of up to 4096 bytes and serves repeatable
 * pseudo-random integers from it, so the same source and the same order of calls give the same
 * results. RenewTable expands the bytes with R4, concatenates the R1, R2 and R3 passes over that
 * result, and then reorders the bytes with S1, S2 and S3. Each string key gets its own stream of
 * 2048 non-negative ints, built lazily by CheckKey from a start offset derived from the key.
 * preRand holds the streams and map holds each key's read cursor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text;

public class RandomTable
{
    static public readonly string RT_KEY_MAP = "SelfMapping";
    static public readonly string RT_KEY_PUSHBLOCK = "PushBlock";
    static public readonly string RT_KEY_AFFECT = "Affect";
    static public readonly string RT_KEY_SWAPBLOCK = "SwapBlock";
    static public readonly string RT_KEY_ATTACK = "Attack";
    static public readonly string RT_KEY_HIT = "Hit";
    static public readonly string RT_KEY_MISS = "Miss";
    static public readonly string RT_KEY_TARGET = "Target";
    static public readonly string RT_KEY_STORM = "Storm";
    static public readonly string RT_KEY_CRIT = "Critical";
    static public readonly string RT_KEY_BLOCK = "Block";

    /// <summary>
    /// The default seed is the application identifier, so every run of the same build starts from
    /// the same table.
    /// </summary>
    public RandomTable():this(Application.identifier){}
    public string source = string.Empty;
    public string base64 = string.Empty;
    /// <summary>
    /// Mixed bytes that PreRandom reads four at a time.
    /// </summary>
    public byte[] table = new byte[0];
    /// <summary>
    /// Per-key position: once a stream exists, this is the next index into that key's preRand
    /// array.
    /// </summary>
    public Dictionary<string, int> map = new Dictionary<string, int>();
    public Dictionary<string, int[]> preRand = new Dictionary<string, int[]>();
    public RandomTable(string source)
    {
        RenewTable(source);
    }

    public void RenewTable(string source, int rotate = 0)
    {
        // Encoding.ASCII turns any character outside 0 to 127 into '?', so different non-ASCII
        // seeds can produce the same table.
        byte[] binary = Encoding.ASCII.GetBytes(source);
        if (rotate > 0)
            binary = RotateRightAndPutTailWithAnyOrder(binary, rotate);
        RenewTable(binary);
    }
    public void RenewTable(byte[] binary)
    {
        source = Encoding.ASCII.GetString(binary);
        base64 = Convert.ToBase64String(binary);
        map.Clear();
        preRand.Clear();
        // R4 yields four bytes per window of four input bytes, 4 × (n − 3) in all. A 10-byte
        // source gives 28 bytes; R1 27, R2 27 and R3 25 then make 79, and S2 keeps 78. Sources
        // under four bytes give an empty table.
        byte[] step4 = new List<byte>(R4(binary)).ToArray();
        List<byte> parts = new List<byte>();
        parts.AddRange(R1(step4));
        parts.AddRange(R2(step4));
        parts.AddRange(R3(step4));
        List<byte> result = new List<byte>();
        result.AddRange(S3(S2(S1(parts))));
        if (result.Count > 4096) result.RemoveRange(4096, result.Count - 4096);
        table = result.ToArray();
        // Streams and cursors were cleared above, so mappings are rebuilt from the new table.
        RenewMapping();
    }

    public void RealTable()
    {
        // Seeds from the current Unix time. The 256 random bytes pass through Encoding.ASCII,
        // which turns every byte above 0x7F into '?' before RenewTable encodes them again.
        System.Random rnd = new System.Random((int)(Utility.CurrentUnixTime(false, true) % int.MaxValue));
        byte[] input = new byte[256];
        rnd.NextBytes(input);
        RenewTable(Encoding.ASCII.GetString(input));
    }

    private byte[] RotateRightAndPutTailWithAnyOrder(byte[] input, int rotate)
    {
        byte[] output = new byte[input.Length];
        // Positions before length − rs take input[i + rs]; the rest take input[i % rs]. For 5
        // bytes and a rotate of 2, the output is in2, in3, in4, in1, in0.
        int rs = rotate % input.Length;
        for (int i = 0; i < input.Length; i++)
        {
            if (i + rs < input.Length)
            {
                output[i] = input[i + rs];
            }
            else
            {
                output[i] = input[i % rs];
            }
        }
        return output;
    }
    private IEnumerable<byte> R1(byte[] bin)
    {
        for (int i = 0; i < bin.Length - 1; i++)
        {
            byte a = bin[i];
            byte b = bin[i + 1];
            yield return (byte)(a ^ ~b);
        }
    }
    private static IEnumerable<byte> R2(byte[] bin)
    {
        for (int i = 0; i < bin.Length - 1; i++)
        {
            byte a = bin[i];
            byte b = bin[i + 1];
            yield return (byte)((a & 0x0F) | (b & 0xF0));
        }
    }
    private static IEnumerable<byte> R3(byte[] bin)
    {
        for (int i = 0; i < bin.Length - 3; i++)
        {
            int a = bin[i];
            int b = bin[i + 1];
            int c = bin[i + 2];
            int d = bin[i + 3];
            // Even bits (0x55) come from the first byte of each pair and odd bits (0xAA) from the
            // second, and the two pairs are then XORed.
            yield return (byte)((a & 0x55 | b & 0xAA) ^ (c & 0x55 | d & 0xAA));
        }
    }

    private IEnumerable<byte> R4(byte[] bin)
    {
        for (int i = 0; i < bin.Length - 3; i++)
        {
            int a = bin[i];
            int b = bin[i + 1];
            int c = bin[i + 2];
            int d = bin[i + 3];
            int v = 0;
            // ~b is negative, so each product keeps only its low 16 bits; a = 1 and b = 0 give
            // 0xFFFF. The four bytes are emitted high byte first.
            v |= ((a * ~b) & 0xFFFF) << 16;
            v |= (c * ~d) & 0xFFFF;
            yield return (byte)((v >> 24) & 0xFF);
            yield return (byte)((v >> 16) & 0xFF);
            yield return (byte)((v >> 8) & 0xFF);
            yield return (byte)(v & 0xFF);
        }
    }

    /// <summary>
    /// Emits the even-index bytes and then the odd-index bytes, enumerating the input twice, so
    /// 0,1,2,3,4 becomes 0,2,4,1,3.
    /// </summary>
    private IEnumerable<byte> S1(IEnumerable<byte> bin)
    {
        int i = 0;
        foreach (byte b in bin)
        {
            if ((i & 1) == 0)
                yield return b;
            i++;
        }
        i = 0;
        foreach (byte b in bin)
        {
            if ((i & 1) == 1)
                yield return b;
            i++;
        }
    }

    /// <summary>
    /// Pairs the i-th byte from the front with the i-th from the back, tail first on even i and
    /// head first on odd i. With an odd count the middle byte is not emitted, so 0,1,2,3,4 becomes
    /// 4,0,1,3.
    /// </summary>
    private IEnumerable<byte> S2(IEnumerable<byte> bin)
    {
        List<byte> queue = new List<byte>(bin);
        int half = queue.Count / 2;
        for (int i = 0; i < half; i++)
        {
            byte h = queue[i];
            byte t = queue[queue.Count - i - 1];
            if ((i & 1) == 0)
            {
                yield return t;
                yield return h;
            }
            else
            {
                yield return h;
                yield return t;
            }
        }
    }
    private IEnumerable<byte> S3(IEnumerable<byte> bin)
    {
        List<byte> queue = new List<byte>(bin);
        // When a byte equals its successor, that successor trades places with the byte after it,
        // so 5, 5, 7 becomes 5, 7, 5. The final pair is not checked.
        for (int i = 0; i < queue.Count - 2; i++)
        {
            if (queue[i] == queue[i + 1])
            {
                byte t = queue[i + 1];
                queue[i + 1] = queue[i + 2];
                queue[i + 2] = t;
            }
        }
        return queue;
    }

    void PerpareTable(string key)
    {
        // A new key's start offset is the XOR of its ASCII bytes, or 0 for an empty key. "Hit"
        // gives 72 ^ 105 ^ 116 = 85.
        if (!map.ContainsKey(key))
        {
            int hash = 0;
            if (!string.IsNullOrEmpty(key))
            {
                foreach (byte k in Encoding.ASCII.GetBytes(key))
                    hash ^= k;
            }
            map[key] = hash;
        }
    }

    public void RenewMapping(int key = 0)
    {
        // Each named key's entry is then set from successive draws below 2048 on the RT_KEY_MAP
        // stream, in this fixed order.
        map[RT_KEY_MAP] = key;
        map[string.Empty] = Next(2048, RT_KEY_MAP);
        map[RT_KEY_PUSHBLOCK] = Next(2048, RT_KEY_MAP);
        map[RT_KEY_AFFECT] = Next(2048, RT_KEY_MAP);
        map[RT_KEY_SWAPBLOCK] = Next(2048, RT_KEY_MAP);
        map[RT_KEY_ATTACK] = Next(2048, RT_KEY_MAP);
        map[RT_KEY_HIT] = Next(2048, RT_KEY_MAP);
        map[RT_KEY_MISS] = Next(2048, RT_KEY_MAP);
        map[RT_KEY_TARGET] = Next(2048, RT_KEY_MAP);
        map[RT_KEY_STORM] = Next(2048, RT_KEY_MAP);
    }

    public void CheckKey(string key)
    {
        // A stream is rebuilt when it or its cursor is missing, or when it holds fewer than 2048
        // values.
        if ((!preRand.ContainsKey(key) || !map.ContainsKey(key)) || preRand[key].Length < 2048)
            PreRandom(key, 2048);
    }
    public int Next(string key, int seed)
    {
        CheckKey(key);
        // Looks up by position without moving the cursor; a seed of 2050 reads index 2.
        return preRand[key][(seed % 2048)];
    }
    public int Next(string key = "")
    {
        CheckKey(key);
        int index = map[key];
        // The cursor wraps to 0 at the end of the stream, so a key's values repeat after 2048
        // draws.
        if (++map[key] >= preRand[key].Length)
            map[key] = 0;
        return preRand[key][index];
    }
    public int Next(int max, string key = "")
    {
        // Stream values are never negative, so the result lies between 0 and max − 1. A max of 0
        // or below returns 0.
        return max > 0 ? Next(key) % max : 0;
    }
    public bool NextSuccess(string key, int max, float percent)
    {
        // True when the draw is at most percent. With max 100 and percent 30, draws 0 through 30
        // succeed, which is 31 of the 100 values.
        return ((float)Next(max, key)).CompareTo(percent) <= 0;
    }
    public int Next(int min, int max, string key = "")
    {
        // Needs max greater than min. With min 5 and max 8, a value of 10 gives 10 % 3 + 5 = 6.
        return Next(key) % (max - min) + min;
    }
    public T Next<T>(List<T> list, string key = "", T @default = default(T))
    {
        // An empty list returns the supplied default without drawing.
        if (list.Count > 0)
        {
            int rand = Next(list.Count, key);
            return list[rand];
        }
        return @default;
    }
    public double NextDouble(string key = "")
    {
        double a = Mathf.Abs(Next(key));
        double b = Mathf.Abs(Next(key));
        // Divides the smaller draw by the larger, giving a value from 0 to 1.
        if (a.CompareTo(b) >= 0)
            return b / a;
        return a / b;
    }

    public void PreRandom()
    {
        // Builds nine streams up front; Critical and Block are still built on first use through
        // CheckKey.
        map.Clear(); preRand.Clear();
        RenewMapping();
        PreRandom(string.Empty, 2048);
        PreRandom(RT_KEY_PUSHBLOCK, 2048);
        PreRandom(RT_KEY_AFFECT, 2048);
        PreRandom(RT_KEY_SWAPBLOCK, 2048);
        PreRandom(RT_KEY_ATTACK, 2048);
        PreRandom(RT_KEY_HIT, 2048);
        PreRandom(RT_KEY_MISS, 2048);
        PreRandom(RT_KEY_TARGET, 2048);
        PreRandom(RT_KEY_STORM, 2048);
    }

    public void PreRandom(string key, int count)
    {
        // The key is removed first so that PerpareTable recomputes the XOR offset instead of
        // reusing the current cursor.
        map.Remove(key);
        PerpareTable(key);
        int max = table.Length;
        int index = map[key];
        int[] random = new int[count];
        for (int i = 0; i < count; i++)
        {
            // The index is bumped before each read, so the first value starts one byte past the
            // offset, and it wraps once fewer than four bytes remain. With a 100-byte table, index
            // 97 goes back to 0.
            if (++index > max - 4) index = 0;
            try
            {
                random[i] = 0;
                random[i] |= table[index + 0];
                random[i] |= table[index + 1] << 8;
                random[i] |= table[index + 2] << 16;
                // Bytes are joined little-endian with the top bit of the fourth cleared, so values
                // run from 0 to int.MaxValue.
                random[i] |= (table[index + 3] & 0x7F) << 24;
            }
            catch (Exception)
            {
                // A table too short for four bytes makes the read throw, and that slot stays 0.
                random[i] = 0;
            }
        }
        // Reading then starts at position 0 of the new stream.
        map[key] = 0;
        preRand[key] = random;
    }

}
