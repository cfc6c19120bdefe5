/*
 * Builds one label button per configured API server under the grid, marking the recommended ones.
 * A tap plays the confirm sound, passes the server id to the callback and destroys the popup.
 */
using System;
using UnityEngine;

/// <summary>The server list: one button per server ("Server_" + id); a choice closes it.</summary>
public partial class ServerListPopup : MonoBehaviour
{
    public UIGrid grid;

    public void SetupPopup(Action<int> onSelected)
    {
        foreach (var server in ServerSettingManager.SharedManager.dict_AllAPIServer)
        {
            // Copied into a local so each click closure keeps its own id.
            int id = server.Key;
            GameObject item = new GameObject("Server_" + id);
            item.transform.SetParent(grid.transform, false);
            string name = Localization.Get(server.Value.name);
            item.AddComponent<UILabel>().text = server.Value.isRecommend ? name + " (" + Localization.Get("recommend") + ")" : name;
            UIEventListener.Get(item).onClick = (go) =>
            {
                SoundManger.PlaySound(SoundManger.SoundEffectType.btn_confirm);
                onSelected(id);
                // gameObject here is the popup's object, not the button's, so the whole list goes
                // away.
                Destroy(gameObject);
            };
        }
        grid.Reposition();
    }
}
