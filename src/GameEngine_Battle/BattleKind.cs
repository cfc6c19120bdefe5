namespace GameEngine_Battle
{
    /// <summary>
    /// A battle's kind as the callers compare it: its BattleType (the server's "type") and its
    /// StageType (from the stage's "ss_type": story, event, guild_boss, coop, elite, evo). It is
    /// equal to a BattleType or a StageType when that part is; it reads as its BattleType's name.
    /// </summary>
    public struct BattleKind
    {
        public BattleType Type;
        public StageType Stage;

        public BattleKind(BattleType type, StageType stage) { Type = type; Stage = stage; }

        public static implicit operator BattleKind(BattleType type) { return new BattleKind(type, StageOf(type)); }
        public static implicit operator BattleType(BattleKind kind) { return kind.Type; }

        public static bool operator ==(BattleKind a, BattleType b) { return a.Type == b; }
        public static bool operator !=(BattleKind a, BattleType b) { return a.Type != b; }
        public static bool operator ==(BattleKind a, StageType b) { return a.Stage == b; }
        public static bool operator !=(BattleKind a, StageType b) { return a.Stage != b; }

        /// <summary>The stage type an ss_type names (story when unknown).</summary>
        public static StageType StageOf(string ssType)
        {
            switch (ssType)
            {
                case "event": return StageType.Event;
                case "guild_boss": return StageType.GuildBoss;
                case "coop": case "guild_coop": return StageType.Coop;
                case "elite": return StageType.Elite;
                case "evo": return StageType.Evo;
                default: return StageType.Story;
            }
        }

        static StageType StageOf(BattleType type)
        {
            return type == BattleType.Event ? StageType.Event : type == BattleType.Coop ? StageType.Coop : StageType.Story;
        }

        public override string ToString() { return Type.ToString(); }
        public override bool Equals(object o) { return o is BattleKind && ((BattleKind)o).Type == Type && ((BattleKind)o).Stage == Stage; }
        public override int GetHashCode() { return (int)Type * 16 + (int)Stage; }
    }
}
