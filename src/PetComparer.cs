/*
 * Sorts pets by walking the sort keys in order and returning the first non-zero comparison. An
 * ordinal pet_id comparison breaks any remaining tie, so the order is total and repeatable. Pets
 * without serial data fall back as follows: create time comes from the base info, and every stat
 * counts as int.MinValue, which puts them after all owned pets on the descending keys. A pet with
 * no property counts as int.MaxValue on element and sorts last.
 */
using System.Collections.Generic;
using GameEngine_Pet;

/// <summary>
/// Orders pets by the sort list: the first key decides, the next ones break ties, the pet id
/// last. Create time is oldest first; rarity, level, star, attack, hp and recovery highest first;
/// element by its number.
/// </summary>
public class PetComparer : IComparer<CharacterBaseInfo_v2>
{
    readonly List<SummonedPetFilterPopup.SortingEnum> sortList;

    public PetComparer(List<SummonedPetFilterPopup.SortingEnum> sortList)
    {
        // A null list means no keys, so only the pet_id order applies.
        this.sortList = sortList ?? new List<SummonedPetFilterPopup.SortingEnum>();
    }

    public int Compare(CharacterBaseInfo_v2 x, CharacterBaseInfo_v2 y)
    {
        foreach (SummonedPetFilterPopup.SortingEnum key in sortList)
        {
            int c = CompareBy(key, x, y);
            if (c != 0) return c;
        }
        return string.CompareOrdinal(x.pet_id, y.pet_id);
    }

    static int CompareBy(SummonedPetFilterPopup.SortingEnum key, CharacterBaseInfo_v2 x, CharacterBaseInfo_v2 y)
    {
        PetSerializedData_v2 a = x.SerialPetData, b = y.SerialPetData;
        switch (key)
        {
            case SummonedPetFilterPopup.SortingEnum.CreateTime: return Created(x).CompareTo(Created(y));
            // The descending keys swap the operands and compare y's value to x's. For levels 10
            // (x) and 20 (y), this gives 20.CompareTo(10) = 1, so the level-20 pet comes first.
            case SummonedPetFilterPopup.SortingEnum.Rarity: return ((int)y.rarity).CompareTo((int)x.rarity);
            case SummonedPetFilterPopup.SortingEnum.Level: return Stat(b, p => p.currentLv).CompareTo(Stat(a, p => p.currentLv));
            case SummonedPetFilterPopup.SortingEnum.Star: return Stat(b, p => p.starData.ID).CompareTo(Stat(a, p => p.starData.ID));
            case SummonedPetFilterPopup.SortingEnum.Attack: return Stat(b, p => p.Attack).CompareTo(Stat(a, p => p.Attack));
            case SummonedPetFilterPopup.SortingEnum.HP: return Stat(b, p => p.FullHP).CompareTo(Stat(a, p => p.FullHP));
            case SummonedPetFilterPopup.SortingEnum.Recovery: return Stat(b, p => p.RecoveryHP).CompareTo(Stat(a, p => p.RecoveryHP));
            case SummonedPetFilterPopup.SortingEnum.Property: return Element(x).CompareTo(Element(y));
        }
        // A key without a case returns 0 and leaves the decision to the next key.
        return 0;
    }

    static System.DateTime Created(CharacterBaseInfo_v2 pet)
    {
        return pet.SerialPetData != null ? pet.SerialPetData.create_time : pet.create_time;
    }

    static int Stat(PetSerializedData_v2 pet, System.Func<PetSerializedData_v2, int> stat)
    {
        return pet == null ? int.MinValue : stat(pet);
    }

    static int Element(CharacterBaseInfo_v2 pet)
    {
        return pet.PropertyList.Count > 0 ? pet.PropertyList[0].ID : int.MaxValue;
    }
}
