using UnityEngine;

/// <summary>
/// The spirit shop layer of the spirit recycle page: which shop (pet or god spirit) it shows, its
/// filter popup, and whether a purchase there changed the pets (refreshPetList) so the recycle list
/// is built again.
/// </summary>
public class SpiritRecycleShopPage : MonoBehaviour
{
    public GameObject sortFilterPrefab;
    public bool refreshPetList;

    public SpiritRecyclePage.SpiritShopType ShopType { get; private set; }

    public void GetStoreData(SpiritRecyclePage.SpiritShopType type)
    {
        ShopType = type;
    }

    public void OpenSortFilterPopup(PopupPageContainer popup)
    {
        ItemFilterPopup filter = popup as ItemFilterPopup;
        if (filter != null) filter.importSortFilterData(new System.Collections.Generic.List<ItemFilterPopup.FilterEnum>(), new System.Collections.Generic.List<ItemFilterPopup.SortingEnum>());
    }
}
