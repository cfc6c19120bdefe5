using SimpleJSON;

namespace GameEngine_Battle
{
    /// <summary>
    /// One pet restriction of a stage ({"type", "value", "param"}): value is the clan id or element
    /// (BlockType) it is about, param the change (above 0 a penalty, else a bonus; unused by the
    /// disabling kinds).
    /// </summary>
    public class PetRestriction
    {
        public PetRestrictionType type = PetRestrictionType.NoRestriction;
        public int value;
        public int param;

        public PetRestriction(PetRestrictionType type, int value = 0, int param = 0)
        {
            this.type = type;
            this.value = value;
            this.param = param;
        }

        public PetRestriction(JSONNode node)
        {
            type = (PetRestrictionType)node["type"].AsInt;
            value = node["value"].AsInt;
            param = node["param"].AsInt;
        }

        /// <summary>The restriction's text (localized by its kind), e.g. "ClanDisable 3".</summary>
        public override string ToString()
        {
            if (type == PetRestrictionType.NoRestriction) return Localization.Get("NoRestriction");
            string text = Localization.Get("PetRestriction_" + type) + " " + value;
            return param != 0 ? text + " " + (param > 0 ? "+" : "") + param + "%" : text;
        }
    }
}
