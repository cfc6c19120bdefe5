using System.Collections;
using UnityEngine;
using GameEngine_Pet;

/// <summary>A god's detail page: its picture and the boxes with its level, stats, stars and fragments.</summary>
public class GodDetailPage_v2 : PageControllerBase
{
    public GameObject prefabIcon;
    public GodDetailBottomUI bottomUI;
    public GodDetailMiddleUI middleUI;

    public GodBaseInfo God { get; private set; }

    public override void pageSignature()
    {
        signature = PageSignature.GodDetailPage_v2;
    }

    /// <summary>Shows the god (its boxes are filled now and each time the page appears).</summary>
    public void importData(GodBaseInfo god)
    {
        God = god;
        title = god.Name;
        Fill();
    }

    public override IEnumerator willAppear()
    {
        Fill();
        return base.willAppear();
    }

    void Fill()
    {
        if (God == null) return;
        bottomUI.detail = this;
        bottomUI.Set(God);
        middleUI.detail = this;
        middleUI.Set(God);
    }
}
