/*
 * Collects a round's attacks, each with its own hits, in plain lists that the battle code fills,
 * then turns them into a SimpleJSON array through nested Write calls. The writer's Write turns
 * each Attack into an object, and each Attack's Write turns its hits into a "hits" array. Reset
 * empties the list so one writer can be refilled for the next round. Write reads the lists as they
 * stand and keeps their order.
 */
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// The record of a round's hits: per attack, who attacked, its charge and extras, and per hit the
/// target, damage, multipliers and crit/block flags, plus reflected and drained amounts.
/// </summary>
public class BattleHitWriter
{
    public class Hit
    {
        public string who;
        public int damage;
        public float critMultiplier;
        public float blockPercent;
        public int isCrit;
        public int isBlock;

        public JSONNode Write()
        {
            var n = new JSONClass();
            n["who"] = who;
            // Each number is wrapped in a JSONData node, so the integer flags go out as numbers,
            // not as booleans.
            n["damage"] = new JSONData(damage);
            n["crit_multiplier"] = new JSONData(critMultiplier);
            n["block_percent"] = new JSONData(blockPercent);
            n["is_crit"] = new JSONData(isCrit);
            n["is_block"] = new JSONData(isBlock);
            return n;
        }
    }

    public class Attack
    {
        public string serial;
        public float charger;
        public float baseExtra;
        public float buffExtra;
        public int isSkill;
        public int reflect;
        public int vampire;
        public List<Hit> hits = new List<Hit>();

        public JSONNode Write()
        {
            var n = new JSONClass();
            // A null serial is written as an empty string rather than being handed to the node.
            n["serial"] = serial ?? string.Empty;
            n["charger"] = new JSONData(charger);
            n["base_extra"] = new JSONData(baseExtra);
            n["buff_extra"] = new JSONData(buffExtra);
            n["is_skill"] = new JSONData(isSkill);
            n["reflect"] = new JSONData(reflect);
            n["vampire"] = new JSONData(vampire);
            var arr = new JSONArray();
            foreach (var h in hits) arr.Add(h.Write());
            n["hits"] = arr;
            return n;
        }
    }

    public List<Attack> list = new List<Attack>();

    public void Reset()
    {
        list.Clear();
    }

    public JSONNode Write()
    {
        var arr = new JSONArray();
        foreach (var a in list) arr.Add(a.Write());
        return arr;
    }
}
