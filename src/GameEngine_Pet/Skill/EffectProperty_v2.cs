using System.Collections.Generic;
using SimpleJSON;

namespace GameEngine_Pet.Skill
{
    /// <summary>
    /// One effect (or condition) of a skill property: its type code and its parameter lists
    /// (factions, target modes, elements, clans, runes, values with their units, buffs, abilities,
    /// player actions), each read by position.
    /// </summary>
    public class EffectProperty_v2
    {
        public class TypeParam { public string ID; }
        public class IdParam { public int ID; }
        public class ValueParam { public SecretFloat Value; }

        public TypeParam Type = new TypeParam();
        public List<IdParam> AffectFactions = new List<IdParam>();
        public List<IdParam> AffectCharacteristics = new List<IdParam>();
        public List<IdParam> AffectPropertys = new List<IdParam>();
        public List<IdParam> AffectClans = new List<IdParam>();
        public List<IdParam> AffectRunes = new List<IdParam>();
        public List<ValueParam> AffectValues = new List<ValueParam>();
        public List<IdParam> AffectUnits = new List<IdParam>();
        public List<IdParam> AffectBuffs = new List<IdParam>();
        public List<IdParam> AffectAbilityValues = new List<IdParam>();
        public List<IdParam> AffectPlayerActions = new List<IdParam>();

        public EffectProperty_v2() { }

        /// <summary>Reads {"type": "..", "faction": [..], "characteristic": [..], "property": [..],
        /// "clan": [..], "rune": [..], "value": [..], "unit": [..], "buff": [..], "ability": [..],
        /// "action": [..]}.</summary>
        public EffectProperty_v2(JSONNode node)
        {
            Type.ID = node["type"] != null ? node["type"].Value : null;
            Ids(node["faction"], AffectFactions);
            Ids(node["characteristic"], AffectCharacteristics);
            Ids(node["property"], AffectPropertys);
            Ids(node["clan"], AffectClans);
            Ids(node["rune"], AffectRunes);
            Ids(node["unit"], AffectUnits);
            Ids(node["buff"], AffectBuffs);
            Ids(node["ability"], AffectAbilityValues);
            Ids(node["action"], AffectPlayerActions);
            if (node["value"] != null)
                foreach (JSONNode v in node["value"].AsArray)
                    AffectValues.Add(new ValueParam { Value = v.AsFloat });
        }

        static void Ids(JSONNode arr, List<IdParam> into)
        {
            if (arr == null) return;
            foreach (JSONNode v in arr.AsArray) into.Add(new IdParam { ID = v.AsInt });
        }
    }
}
