using System.Collections.Generic;
using GameEngine_Pet;

namespace GameEngine_Battle
{
    /// <summary>The rules of the stage restrictions against the pets of a team.</summary>
    public static class PetRestrictionHelper
    {
        public static PetRestrictionType getRestrictionType(PetRestriction restriction)
        {
            return restriction == null ? PetRestrictionType.NoRestriction : restriction.type;
        }

        /// <summary>False when a restriction keeps the pet's clan or element out; the others only
        /// change stats and allow it. A missing pet is allowed.</summary>
        public static bool isValidToUse(List<PetRestriction> restrictions, CharacterBaseInfo_v2 pet)
        {
            if (pet == null || restrictions == null) return true;
            foreach (PetRestriction r in restrictions)
            {
                if (r.type == PetRestrictionType.ClanDisable && pet.ClanList.Exists(c => c.ID == r.value)) return false;
                if (r.type == PetRestrictionType.ColorDisable)
                {
                    PetSerializedData_v2 owned = pet.SerialPetData;
                    if (owned != null && (int)owned.Property == r.value) return false;
                    if (pet.PropertyList.Exists(p => p.ID == r.value)) return false;
                }
            }
            return true;
        }
    }
}
