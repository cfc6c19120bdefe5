/*
 * Shows the picker and rebuilds one clickable label per entry of Config.Languages. A click hides
 * the picker and passes the chosen code to the callback given to Show.
 */
using System;
using UnityEngine;

/// <summary>The language picker: one button per language of the server ("Lang_" + code).</summary>
public partial class LanguageSelect : MonoBehaviour
{
    public UIGrid grid;

    Action<string> onChosen;

    public void Show(Action<string> onChosen)
    {
        this.onChosen = onChosen;
        gameObject.SetActive(true);
        // Old buttons are destroyed each time Show runs so that entries are not repeated.
        foreach (Transform child in grid.transform)
        {
            Destroy(child.gameObject);
        }
        foreach (var lang in Config.Languages)
        {
            // Copied to a local so that each button's handler reports its own code.
            string code = lang.Key;
            GameObject item = new GameObject("Lang_" + code);
            item.transform.SetParent(grid.transform, false);
            item.AddComponent<UILabel>().text = lang.Value;
            UIEventListener.Get(item).onClick = (go) => Choose(code);
        }
        grid.Reposition();
    }

    void Choose(string code)
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_confirm);
        gameObject.SetActive(false);
        onChosen(code);
    }
}
