using SimpleJSON;

namespace GameEngine_Pet
{
    /// <summary>A kind of god: what CharacterBaseInfo_v2 holds; the owned one is a GodSerializedData.</summary>
    public class GodBaseInfo : CharacterBaseInfo_v2
    {
        public GodBaseInfo() { }

        public GodBaseInfo(JSONNode node) : base(node) { }
    }
}
