using System.Collections.Generic;

namespace GameEngine_Pet.Skill
{
    /// <summary>
    /// Puts one ability of its holder into another (codes 18, 23 to 26): the base value of `from`
    /// is added to `to`; Transfer moves it (from is left at 0), Stacked adds it on top (from stays).
    /// </summary>
    public class TransAbility : BuffAbility
    {
        public Which from;
        public Which to;
        protected virtual bool Moves { get { return true; } }

        /// <summary>The holder's base value of an ability (its data's, without buffs).</summary>
        float Of(Which which)
        {
            var d = pet.PetData;
            if (d == null) return 0f;
            return which == Which.Attack ? d.Attack.Value : which == Which.HP ? d.FullHP.Value : d.RecoveryHP.Value;
        }

        public override float GetAddon(Which which, float baseValue)
        {
            if (pet == null || !Active() || isEnd || from == to) return 0f;
            float moved = Of(from);
            if (which == to) return moved;
            if (which == from && Moves) return -moved;
            return 0f;
        }

        public class Transfer : TransAbility { }
        public class Stacked : TransAbility { protected override bool Moves { get { return false; } } }
    }
}
