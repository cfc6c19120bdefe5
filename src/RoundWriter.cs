/*
 * Collects one battle round as JSON for the server's check. At the round's start, the caller fills
 * each Side's god and before from WriteGod and WritePets. The skill, hit and heal writers gather
 * the round's events. Write assembles all of it. Every part accumulates, so Reset must run between
 * rounds. Write fills a missing snapshot with an empty object or array, so every key is present.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// The record of one round that the battle sends for checking: each side's god and pets before
/// the round, the skills and hits, and the heals. Write gives it as JSON.
/// </summary>
public class RoundWriter
{
    /// <summary>One side: its god and its pets (serial and HP) as they stood.</summary>
    public class Side
    {
        /// <summary>
        /// Called each time WritePets runs, so the team is read as it stands at that moment, not
        /// when the side was made.
        /// </summary>
        readonly Func<List<Pet>> team;
        public JSONNode god;
        public JSONNode before;

        public Side(Func<List<Pet>> team)
        {
            this.team = team;
        }

        public JSONNode WriteGod(Pet god)
        {
            var n = new JSONClass();
            // A missing god, or one without GodData, writes an empty object.
            if (god != null && god.GodData != null)
            {
                n["id"] = god.GodData.pet_id;
                n["cd"] = new JSONData(god.GetSkillCD());
            }
            return n;
        }

        public JSONNode WritePets()
        {
            var arr = new JSONArray();
            if (team == null) return arr;
            foreach (Pet p in team())
            {
                // Empty slots and pets without data are skipped, so the array can be shorter than
                // the team.
                if (p == null || p.PetData == null) continue;
                var n = new JSONClass();
                n["serial"] = p.PetData.SerialId;
                // HP is floored, so 152.9 becomes 152.
                n["hp"] = new JSONData(UnityEngine.Mathf.FloorToInt(p.GetHP()));
                n["cd"] = new JSONData(p.GetSkillCD());
                arr.Add(n);
            }
            return arr;
        }
    }

    /// <summary>Heals of the round: to the player's pool, to the enemy's pool, and to single enemies.</summary>
    public class HealWriter
    {
        /// <summary>
        /// Amounts are kept in the order they were added, and Write keeps that order.
        /// </summary>
        public List<int> player = new List<int>();
        public List<int> enemy = new List<int>();
        public Dictionary<string, int> pets = new Dictionary<string, int>();

        public void Heal(string serial, int amount)
        {
            int had;
            // On a missing key, TryGetValue leaves had at 0, so heals add up: 30 then 20 stores
            // 50. A null serial is keyed by the empty string.
            pets.TryGetValue(serial ?? string.Empty, out had);
            pets[serial ?? string.Empty] = had + amount;
        }

        public void Reset()
        {
            player.Clear();
            enemy.Clear();
            pets.Clear();
        }

        public JSONNode Write()
        {
            var n = new JSONClass();
            var p = new JSONArray();
            foreach (int h in player) p.Add(new JSONData(h));
            var e = new JSONArray();
            foreach (int h in enemy) e.Add(new JSONData(h));
            var s = new JSONClass();
            foreach (var kv in pets) s[kv.Key] = new JSONData(kv.Value);
            n["player"] = p;
            n["enemy"] = e;
            n["pets"] = s;
            return n;
        }
    }

    public Side player;
    public Side enemy;
    public BattleSkillWriter skill = new BattleSkillWriter();
    public BattleHitWriter hits = new BattleHitWriter();
    public HealWriter heal = new HealWriter();

    public RoundWriter(Func<List<Pet>> playerTeam, Func<List<Pet>> enemyTeam)
    {
        player = new Side(playerTeam);
        enemy = new Side(enemyTeam);
    }

    public void Reset()
    {
        player.god = player.before = null;
        enemy.god = enemy.before = null;
        skill.Reset();
        hits.Reset();
        heal.Reset();
    }

    public JSONNode Write()
    {
        var n = new JSONClass();
        n["player_god"] = player.god ?? new JSONClass();
        n["player"] = player.before ?? new JSONArray();
        n["enemy_god"] = enemy.god ?? new JSONClass();
        n["enemy"] = enemy.before ?? new JSONArray();
        n["skills"] = skill.Write();
        n["hits"] = hits.Write();
        n["heals"] = heal.Write();
        return n;
    }
}
