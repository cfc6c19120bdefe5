/*
 * Holds one wave's enemy pets parsed from JSON; the empty constructor leaves an empty, non-boss
 * wave.
 */
using System.Collections.Generic;
using SimpleJSON;
using GameEngine_Pet;

namespace GameEngine_Battle
{
    /// <summary>One wave of enemies: {"pets": [..], "is_boss": bool}.</summary>
    public class BattleWave
    {
        public List<PetSerializedData_v2> Pets = new List<PetSerializedData_v2>();
        public bool IsBossWave;

        public BattleWave() { }

        public BattleWave(JSONNode node, bool isBoss)
        {
            // The caller's flag can force a boss wave; otherwise the node's "is_boss" decides.
            IsBossWave = isBoss || node["is_boss"].AsBool;
            foreach (JSONNode p in node["pets"].AsArray)
                Pets.Add(new PetSerializedData_v2(p));
        }
    }
}
