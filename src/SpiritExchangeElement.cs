/*
 * Shows one spirit-exchange row. Setup picks a sprite named "CharacterIcon_" plus a rarity tag,
 * and any rarity not listed keeps the "N" default. It then writes the count-times-price sum into
 * two labels, so 3 spirits at 50 show "3 x 50" and "= 150".
 */
using UnityEngine;

public class SpiritExchangeElement : MonoBehaviour
{
    public UISprite rarityIcon;
    public UILabel exchangeLabel;

    public UILabel resultLabel;

    public void Setup(GameEngine_Pet.Rarity petRarity, int spirtiNum,int price)
    {
        string rarity = "N";
        // Free leaves width and height unconstrained by each other when the sprite name is swapped
        // below.
        rarityIcon.keepAspectRatio = UIWidget.AspectRatioSource.Free;
        switch (petRarity)
        {
            case GameEngine_Pet.Rarity.Event:
                rarity = "Event";

                break;
            case GameEngine_Pet.Rarity.SSR_Plus:
                rarity = "SSR+";

                break;
            case GameEngine_Pet.Rarity.SSR:
                rarity = "SSR";
                break;
            case GameEngine_Pet.Rarity.SR:
                rarity = "SR";
                break;
            case GameEngine_Pet.Rarity.R:
                rarity = "R";
                break;

            case GameEngine_Pet.Rarity.N:
                rarity = "N";
                break;
        }
        rarityIcon.spriteName = "CharacterIcon_"+rarity;
        exchangeLabel.text = spirtiNum.ToString() + " x " + price.ToString();
        resultLabel.text = "= " + (spirtiNum * price).ToString();
    }
}
