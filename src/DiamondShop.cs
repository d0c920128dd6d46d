using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The diamond shop: a buy button per store SKU and a restore button, through OpenIABHandler. It
/// registers itself as the handler's shop so the purchase notices reach it.
/// </summary>
public class DiamondShop : UIMenu
{
    /// <summary>
    /// Store SKUs; btnBuys[i] buys skus[i].
    /// </summary>
    public List<string> skus = new List<string>();
    public List<GameObject> btnBuys = new List<GameObject>();
    public GameObject btnRestore;

    /// <summary>
    /// Accept-only notice for the store's answers.
    /// </summary>
    public GenericTip tip;

    private OpenIABHandler iabHandler;

    protected override void OnAwake()
    {
        base.OnAwake();

        for (int i = 0, imax = btnBuys.Count; i < imax && i < skus.Count; i++)
        {
            string sku = skus[i];
            UIEventListener.Get(btnBuys[i]).onClick = (go) =>
            {
                OpenIABHandler handler = GetHandler();
                if (handler != null)
                {
                    handler.PurchaseProduct(sku);
                }
            };
        }

        if (btnRestore != null)
        {
            UIEventListener.Get(btnRestore).onClick = (go) =>
            {
                OpenIABHandler handler = GetHandler();
                if (handler != null)
                {
                    handler.RestorePurchase();
                }
            };
        }

        GetHandler();
    }

    /// <summary>
    /// The handler lives on the Root object kept across scenes.
    /// </summary>
    OpenIABHandler GetHandler()
    {
        if (iabHandler == null)
        {
            iabHandler = FindObjectOfType<OpenIABHandler>();
            if (iabHandler != null)
            {
                iabHandler.shop = this;
            }
        }
        return iabHandler;
    }

    void OnDestroy()
    {
        if (iabHandler != null && iabHandler.shop == this)
        {
            iabHandler.shop = null;
        }
    }

    /// <summary>
    /// The item is already owned.
    /// </summary>
    public void PurchaseFailedTip()
    {
        ShowNotice("k621");
    }

    /// <summary>
    /// Purchases were restored.
    /// </summary>
    public void RestoreTips(int type)
    {
        ShowNotice("k620");
    }

    void ShowNotice(string contentKey)
    {
        if (tip == null)
        {
            return;
        }
        OnPause();
        tip.SetType(Localization.Get("k596"), Localization.Get(contentKey), GenericTip.TipType.Accept);
        tip.onAccept = () =>
        {
            tip.Open(false).onCloseFinished = OnResume;
        };
        tip.Open(true);
    }
}
