/*
 * Caches, per pet id, the set of actions the player can take with that pet; Work builds each set
 * from the server settings and the player's assets. checkPrompts clears the cache and rebuilds it
 * for every known pet. checkSpecifyPrompt recomputes a single pet, and Check computes an entry
 * when it is missing. A cached set stays as it was after assets change, until one of these runs
 * again.
 */
using System.Collections.Generic;
using GameEngine_Pet;

/// <summary>
/// Tells which pets have something to do: a star-up whose fragments they hold, or a quality-up
/// whose items and coins the player holds. checkPrompts works it out for every pet, checkSpecifyPrompt for one.
/// </summary>
public class PromptInspector
{
    public enum PromptType
    {
        Pet_CanStartUp,
        Pet_CanQualityUp,
    }

    /// <summary>
    /// Keyed by pet id, with a null id stored under the empty string. An entry exists even when its
    /// set is empty.
    /// </summary>
    readonly Dictionary<string, HashSet<PromptType>> prompts = new Dictionary<string, HashSet<PromptType>>();

    public bool Check(string petId, PromptType type)
    {
        HashSet<PromptType> set;
        if (!prompts.TryGetValue(petId ?? string.Empty, out set)) set = Work(petId);
        return set.Contains(type);
    }

    /// <summary>True when some pet can do something.</summary>
    public bool AnyPrompt
    {
        get
        {
            // Reads only the cache, so it is false until entries have been computed.
            foreach (HashSet<PromptType> set in prompts.Values) if (set.Count > 0) return true;
            return false;
        }
    }

    public void checkPrompts()
    {
        prompts.Clear();
        foreach (string petId in ServerSettingManager.SharedManager.dict_AllPetBaseInfo.Keys) Work(petId);
    }

    public void checkSpecifyPrompt(string petId)
    {
        Work(petId);
    }

    HashSet<PromptType> Work(string petId)
    {
        HashSet<PromptType> set = new HashSet<PromptType>();
        ServerSettingManager settings = ServerSettingManager.SharedManager;
        CharacterBaseInfo_v2 kind;
        // An unknown or unowned pet gets an empty set, which is still cached.
        if (petId != null && settings.dict_AllPetBaseInfo.TryGetValue(petId, out kind) && kind.SerialPetData != null)
        {
            PetSerializedData_v2 pet = kind.SerialPetData;
            Dictionary<int, ServerSettingManager.PetStarSetting> steps;
            ServerSettingManager.PetStarSetting step;
            // Star-up needs the pet below the star limit, a setting for its rarity and current
            // star, and at least that step's spirit count. For example, 40 spirits held against 30
            // needed passes.
            if (pet.starData.ID < settings.pet_star_limit && settings.dict_AllPetRaritySettings.TryGetValue(pet.rarity, out steps)
                && steps.TryGetValue(pet.starData.ID, out step) && pet.starSoul >= step.PetSpiritNeeded)
                set.Add(PromptType.Pet_CanStartUp);
            // Quality-up needs a summoned pet below the quality cap, every material in stock, and
            // the coin cost covered.
            if (pet.starData.ID >= 0 && pet.QualityData.Id < settings.pet_quality_limit && CanPayQuality(pet.QualityData))
                set.Add(PromptType.Pet_CanQualityUp);
        }
        prompts[petId ?? string.Empty] = set;
        return set;
    }

    static bool CanPayQuality(PetQualityData quality)
    {
        PlayerData me = MainGameController.RunningGame.playerInfo;
        foreach (ItemData need in quality.MaterialList)
            if (!me.HasEnoughAsset(RewardType.Item, need.Item_id, need.ItemQTY)) return false;
        int[] cost;
        // A quality level with no coin requirement listed needs no coins. Otherwise the first
        // entry of the array is the coin price.
        return !ServerSetingDefaultValue.QualityRequirement.TryGetValue(quality.Id, out cost) || me.CoinsAmount >= cost[0];
    }
}
