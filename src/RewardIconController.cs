using UnityEngine;
using GameEngine_Pet;

/// <summary>
/// The icon of a reward or cost: its sprite (by kind and id), the amount and, for pets and gods,
/// their element frame. A tap calls _iconClicked with the icon.
/// </summary>
public class RewardIconController : MonoBehaviour
{
    public delegate void IconClickedDelegate(RewardIconController icon);
    public IconClickedDelegate _iconClicked;

    public UISprite IconSprite;
    public UISprite FrameSprite;
    public UILabel CommonAmountLabel;

    public RewardData MyRewardData { get; private set; }

    public void SetupRewardData(RewardData data)
    {
        MyRewardData = data;
        IconSprite.spriteName = IconName(data.RewardType, data.AssetId);
        FrameSprite.spriteName = "frame_" + (int)data.RewardType;
        CommonAmountLabel.text = "x" + data.Value;
    }

    /// <summary>Shows a pet kind (its fragments' icon when fragments is set).</summary>
    public void SetPetIcon(CharacterBaseInfo_v2 pet, bool fragments = true, int amount = 1)
    {
        SetupRewardData(new RewardData(fragments ? RewardType.PetFragment : RewardType.Pet, pet.pet_id, amount));
        if (pet.PropertyList.Count > 0) FrameSprite.spriteName = Utility.getPropertySpriteName((BlockType)pet.PropertyList[0].ID);
    }

    /// <summary>Shows a god kind (its fragments' icon when fragments is set); showAmount off hides the amount.</summary>
    public void SetGodIcon(CharacterBaseInfo_v2 god, bool fragments = true, int amount = 1, bool showAmount = true)
    {
        SetupRewardData(new RewardData(fragments ? RewardType.GodFragment : RewardType.GodPet, god.pet_id, amount));
        CommonAmountLabel.gameObject.SetActive(showAmount);
    }

    /// <summary>Puts the icon's widgets at depth and above.</summary>
    public void setDepth(int depth)
    {
        FrameSprite.depth = depth;
        IconSprite.depth = depth + 1;
        CommonAmountLabel.depth = depth + 2;
    }

    /// <summary>Fills a grid with one reward icon (from the common prefab) a reward, in place of what it held.</summary>
    public static void FillGrid(UIGrid grid, System.Collections.Generic.IEnumerable<RewardData> rewards)
    {
        Utility.DestroyChildren(grid.transform);
        foreach (RewardData reward in rewards)
        {
            RewardIconController icon = ((GameObject)Instantiate(Resources.Load("Prefabs/Common/RewardIconPrefab"))).GetComponent<RewardIconController>();
            icon.transform.SetParent(grid.transform, false);
            icon.SetupRewardData(reward);
        }
        grid.Reposition();
    }

    /// <summary>The sprite of an asset: "pet_ID" for pets and their fragments, "god_ID" for gods, "item_ID" for items, else the kind.</summary>
    public static string IconName(RewardType type, string assetId)
    {
        switch (type)
        {
            case RewardType.Pet:
            case RewardType.PetFragment: return "pet_" + assetId;
            case RewardType.GodPet:
            case RewardType.GodFragment: return "god_" + assetId;
            case RewardType.Item: return "item_" + assetId;
            default: return "asset_" + (int)type;
        }
    }

    void OnClick()
    {
        if (_iconClicked != null) _iconClicked(this);
    }
}
