// Stands in for the game's server: the check of a battle's round records. On the socket (see GameServer.Chat.cs),
// "verify" takes {"battle_id", "record"} (the round record as the client writes it: Base64 of the LZ4 MessagePack of its
// JSON) and answers {"valid"}: valid when the record reads back as a round record (each side's god and pets before the
// round, the round's skills, hits and heals) of a battle the server handed out, its enemies
// no more and no stronger (HP) than those of one of that battle's waves. The records checked valid are counted in the
// state ("verified_rounds").
using System;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

public partial class GameServer
{
	[SocketEvent("verify")]
	JToken VerifyRound(SocketClient client, JToken data)
	{
		JObject request = data as JObject;
		bool valid = false;
		// a record that doesn't read back is not valid
		try { valid = request != null && RoundOfBattle(RoundRecord((string)request["record"]) as JObject, (string)request["battle_id"]); }
		catch (Exception) { valid = false; }
		if (valid) State["verified_rounds"] = ((int?)State["verified_rounds"] ?? 0) + 1;
		return new JObject { ["valid"] = valid };
	}

	bool RoundOfBattle(JObject record, string battleId)
	{
		if (record == null || !(State["battle_logs"] is JObject logs) || !logs.Properties().Any(p => (string)p.Value == battleId)) return false;
		if (!(record["player"] is JArray) || !(record["enemy"] is JArray enemies) || new[] { "player_god", "enemy_god", "skills", "hits", "heals" }.Any(k => record[k] == null))
			return false;
		return BattleWaves(battleId).Any(w => enemies.Count <= w["pets"].Count()
			&& enemies.All(e => (int)e["hp"] <= w["pets"].Max(p => (int?)p["hp"] ?? (int?)p["current_hp"] ?? 0)));
	}

	// ----- reading the record: Base64, LZ4 (MessagePack's LZ4 block in its extension 99), MessagePack -----

	/// <summary>The round record's JSON from the Base64 the client sent.</summary>
	static JToken RoundRecord(string base64)
	{
		byte[] bytes = Convert.FromBase64String(base64);
		// a record of 64 bytes or more is compressed: ext32 of type 99, the int32 of its length, the LZ4 block
		if (bytes.Length > 11 && bytes[0] == 0xc9 && bytes[5] == 99 && bytes[6] == 0xd2)
		{
			int at = 7;
			bytes = Lz4Block(bytes, 11, (int)BigEndian(bytes, ref at, 4));
		}
		int read = 0;
		JToken token = Unpack(bytes, ref read);
		if (read != bytes.Length) throw new FormatException("trailing bytes");
		return token;
	}

	static byte[] Lz4Block(byte[] src, int at, int length)
	{
		byte[] dst = new byte[length];
		int o = 0;
		while (o < length)
		{
			int token = src[at++];
			int literals = Lz4Length(src, ref at, token >> 4);
			Array.Copy(src, at, dst, o, literals);
			at += literals;
			o += literals;
			if (o >= length) break;
			int back = src[at] | src[at + 1] << 8;
			at += 2;
			if (back == 0 || back > o) throw new FormatException("bad LZ4 offset");
			for (int n = Lz4Length(src, ref at, token & 15) + 4; n > 0; n--, o++) dst[o] = dst[o - back];
		}
		return dst;
	}

	static int Lz4Length(byte[] src, ref int at, int length)
	{
		if (length < 15) return length;
		int b;
		do length += b = src[at++]; while (b == 255);
		return length;
	}

	static long BigEndian(byte[] b, ref int at, int n)
	{
		long v = 0;
		for (int i = 0; i < n; i++) v = v << 8 | b[at++];
		return v;
	}

	static JToken Unpack(byte[] b, ref int at)
	{
		int t = b[at++];
		if (t <= 0x7f) return t;
		if (t >= 0xe0) return t - 256;
		if (t <= 0x8f) return UnpackMap(b, ref at, t & 15);
		if (t <= 0x9f) return UnpackArray(b, ref at, t & 15);
		if (t <= 0xbf) return UnpackString(b, ref at, t & 31);
		switch (t)
		{
			case 0xc0: return JValue.CreateNull();
			case 0xc2: return false;
			case 0xc3: return true;
			case 0xca: return BitConverter.Int32BitsToSingle((int)BigEndian(b, ref at, 4));
			case 0xcb: return BitConverter.Int64BitsToDouble(BigEndian(b, ref at, 8));
			case 0xcc: return BigEndian(b, ref at, 1);
			case 0xcd: return BigEndian(b, ref at, 2);
			case 0xce: return BigEndian(b, ref at, 4);
			case 0xcf: return (ulong)BigEndian(b, ref at, 8);
			case 0xd0: return (sbyte)BigEndian(b, ref at, 1);
			case 0xd1: return (short)BigEndian(b, ref at, 2);
			case 0xd2: return (int)BigEndian(b, ref at, 4);
			case 0xd3: return BigEndian(b, ref at, 8);
			case 0xd9: return UnpackString(b, ref at, (int)BigEndian(b, ref at, 1));
			case 0xda: return UnpackString(b, ref at, (int)BigEndian(b, ref at, 2));
			case 0xdb: return UnpackString(b, ref at, (int)BigEndian(b, ref at, 4));
			case 0xdc: return UnpackArray(b, ref at, (int)BigEndian(b, ref at, 2));
			case 0xdd: return UnpackArray(b, ref at, (int)BigEndian(b, ref at, 4));
			case 0xde: return UnpackMap(b, ref at, (int)BigEndian(b, ref at, 2));
			case 0xdf: return UnpackMap(b, ref at, (int)BigEndian(b, ref at, 4));
		}
		throw new FormatException("not a JSON value in MessagePack: 0x" + t.ToString("x2"));
	}

	static JToken UnpackString(byte[] b, ref int at, int length)
	{
		string s = Encoding.UTF8.GetString(b, at, length);
		at += length;
		return s;
	}

	static JArray UnpackArray(byte[] b, ref int at, int count)
	{
		JArray a = new JArray();
		for (int i = 0; i < count; i++) a.Add(Unpack(b, ref at));
		return a;
	}

	static JObject UnpackMap(byte[] b, ref int at, int count)
	{
		JObject o = new JObject();
		for (int i = 0; i < count; i++)
		{
			string key = (string)Unpack(b, ref at);
			o[key] = Unpack(b, ref at);
		}
		return o;
	}
}
