/*
 * Shows one equipment slot: either the icon and level of the player's equipment found by key, or
 * the sprite the slot started with when it is empty.
 */
using UnityEngine;

public class UIEquipment : MonoBehaviour
{
    public UILabel labLv;
    public UISprite spIcon;

    private UIAtlas defaultAtlas;
    private string defaultSpName;

    private void Awake()
    {
        // Kept as the empty-slot image that UpdatePanel restores.
        defaultAtlas = spIcon.atlas;
        defaultSpName = spIcon.spriteName;
    }

    public void SetSize(int size)
    {
        spIcon.width = size;
        spIcon.height = size;
        // This also reaches widgets on this object itself, not only on its children.
        foreach (var item in GetComponentsInChildren<UIWidget>())
        {
            item.width = size;
            item.height = size;
        }
        var widget = GetComponent<UIWidget>();
        widget.width = size;
        widget.height = size;
        var box = GetComponent<BoxCollider>();
        if (box != null)
        {
            box.size = new Vector3(size, size, 0);
        }
    }
    public void UpdatePanel(StringPairInt spi)
    {
        // A null pair or an empty key counts as empty and hides the level label.
        var hasEquipment = spi != null && spi.key != string.Empty;
        labLv.gameObject.SetActive(hasEquipment);
        if (hasEquipment)
        {
            var ep = MonoSingleton<UserManager>.Instance.equipMgr.GetEquipment(spi.key);
            if (ep != null)
            {
                spIcon.atlas = ep.atlas;
                spIcon.spriteName = ep.icon;

                labLv.text = "Lv" + spi.val;
            }
            else
            {
                // An unknown key logs an error and quits the application.
                Debug.LogError("233");
                Application.Quit();
            }
        }
        else
        {
            spIcon.atlas = defaultAtlas;
            spIcon.spriteName = defaultSpName;
        }
    }
}
