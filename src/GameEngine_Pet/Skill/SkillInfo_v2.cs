using System.Collections.Generic;
using SimpleJSON;

namespace GameEngine_Pet.Skill
{
    /// <summary>A pet's skill: its id, cooldown and properties (each a set of conditions and effects).</summary>
    public partial class SkillInfo_v2
    {
        public string SkillID = string.Empty;
        public int MaxCD;
        public SkillType Type = SkillType.Active;
        public List<SkillProperty_v2> Properties = new List<SkillProperty_v2>();

        public SkillInfo_v2() { }

        /// <summary>Reads {"skill_id", "cd", "type", "properties": [{"conditions": [..], "affects": [..]}]}.</summary>
        public SkillInfo_v2(JSONNode node)
        {
            SkillID = node["skill_id"].Value;
            MaxCD = node["cd"].AsInt;
            Type = (SkillType)node["type"].AsInt;
            foreach (JSONNode p in node["properties"].AsArray)
                Properties.Add(new SkillProperty_v2(p));
        }

        /// <summary>The skill's shown name (localized "skill_name_" + id).</summary>
        public string Name { get { return Localization.Get("skill_name_" + SkillID); } }
        /// <summary>The skill's level on the pet.</summary>
        public int Level;

        /// <summary>The skill of the node at that level.</summary>
        public SkillInfo_v2(JSONNode node, int level) : this(node)
        {
            Level = level;
        }
    
}
}
