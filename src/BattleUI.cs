using UnityEngine;

/// <summary>The battle's own interface: HP bars, buttons, drops, the cut-scene holder and the story player.</summary>
public class BattleUI : MonoBehaviour
{
    public HpBar playerHpBar;
    public HpBar enemyHpBar;
    public UIButton btnPause;
    public UIButton btnAuto;
    public UIButton btnPass;
    public UIButton btnSkipAni;
    public UiDroppedCoins dropCoins;
    public UiDropped dropChest;
    public GameObject cutScene;
    public StoryPlayer Story;
}
