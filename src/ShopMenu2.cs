using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Classic-mode shop: one root of ShopBtn buttons per goods set (set 1 is goods[0]). The buttons
/// pay and apply themselves; the back button only reports, the caller closes the menu.
/// </summary>
public class ShopMenu2 : MonoBehaviour
{
    public GameObject rootGo;
    public GameObject btnBack;
    public List<GameObject> goods = new List<GameObject>();

    public EventDelegate.Callback onBack;

    void Awake()
    {
        UIEventListener.Get(btnBack).onClick = (go) =>
        {
            if (onBack != null)
            {
                onBack();
            }
        };
    }

    public void SetType(int type)
    {
        for (int i = 0, imax = goods.Count; i < imax; i++)
        {
            if (goods[i] != null)
            {
                goods[i].SetActive(i == type - 1);
            }
        }
    }

    public void Open(bool open)
    {
        rootGo.SetActive(open);
    }
}
