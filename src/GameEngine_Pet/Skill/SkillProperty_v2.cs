using System.Collections.Generic;
using SimpleJSON;

namespace GameEngine_Pet.Skill
{
    /// <summary>One property of a skill: the effects (Affects) apply when all Conditions hold.</summary>
    public class SkillProperty_v2
    {
        public List<EffectProperty_v2> Conditions = new List<EffectProperty_v2>();
        public List<EffectProperty_v2> Affects = new List<EffectProperty_v2>();

        public SkillProperty_v2() { }

        public SkillProperty_v2(JSONNode node)
        {
            foreach (JSONNode c in node["conditions"].AsArray) Conditions.Add(new EffectProperty_v2(c));
            foreach (JSONNode a in node["affects"].AsArray) Affects.Add(new EffectProperty_v2(a));
        }
    }
}
