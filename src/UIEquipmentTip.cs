/*
 * Fills an equipment tip with the icon, localized name, level, resource type, one stat line and a
 * description, and switches between the Equip and Unequip buttons. Button clicks are forwarded to
 * the onSell, onEquip, onUnequip and onBack callbacks, which callers assign and which are read at
 * click time.
 */
using UnityEngine;

public class UIEquipmentTip : UIBehaviour
{
    public EventDelegate.Callback onSell;
    public EventDelegate.Callback onEquip;
    public EventDelegate.Callback onUnequip;
    public EventDelegate.Callback onBack;

    public UISprite icon;
    public UILabel labInfo;
    public UILabel description;
    public GameObject btnBack;
    public GameObject btnSell;
    public GameObject btnEquip;
    public GameObject btnUnEquip;

    /// <summary>
    /// Indexed by the cast of rateType, so each RateType value must map to 0–3.
    /// </summary>
    public string[] rateText = new string[4];

    public enum State
    {
        sellOrEquip,
        sellOrUnEquip
    }
    public void UpdatePanel(StringPairInt spi, State state)
    {
        // spi must not be null; its key is looked up in the player's equipment manager.
        var equip = MonoSingleton<UserManager>.Instance.equipMgr.GetEquipment(spi.key);
        if (equip != null)
        {
            icon.atlas = equip.atlas;
            icon.spriteName = equip.icon;
            labInfo.text = Localization.Get("k589") + Localization.Get(equip.profile.equipmentNameCn) + "\n";
            labInfo.text += Localization.Get("k615") + spi.val + "\n";
            labInfo.text += Localization.Get("k590") + rateText[(int)equip.profile.rateType] + "\n";
            // Unknown adds no stat line. The value shown uses level spi.val + 1 and the 1.2 factor
            // of CalculateHealth for every stat; e.g. val 2 and damage 5 give floor(2 * 5 * 1.2) =
            // 12.
            switch (equip.profile.equipmentType)
            {
                case EquipmentType.Unknown:
                    break;
                case EquipmentType.Head:
                    labInfo.text += Localization.Get("k594") + EquipmentManager.CalculateHealth(spi.val + 1, equip.profile.health);
                    break;
                case EquipmentType.Weapon:
                    labInfo.text += Localization.Get("k592") + EquipmentManager.CalculateHealth(spi.val + 1, equip.profile.damage);
                    break;
                case EquipmentType.Cuirass:
                    labInfo.text += Localization.Get("k593") + EquipmentManager.CalculateHealth(spi.val + 1, equip.profile.defence);
                    break;
            }             
            description.text = Localization.Get(equip.profile.description);

            // Equip and Unequip are never shown together; the sell button is not changed here.
            switch (state)
            {
                case State.sellOrEquip:
                    btnEquip.SetActive(true);
                    btnUnEquip.SetActive(false);
                    break;
                case State.sellOrUnEquip:
                    btnEquip.SetActive(false);
                    btnUnEquip.SetActive(true);
                    break;
                default:
                    break;
            }
        }
        else
        {
            Debug.LogError("233");
            // An unknown key logs an error and quits the application.
            Application.Quit();
        }
    }

    protected override void OnAwake()
    {
        // Starts closed; each handler checks its callback for null, so a button whose callback is
        // unassigned does nothing.
        openState = OpenState.Closed;
        UIEventListener.Get(btnBack).onClick = (go) =>
        {
            if (onBack != null)
            {
                onBack();
            }
        };
        UIEventListener.Get(btnSell).onClick = go =>
        {
            if (onSell != null)
            {
                onSell();
            }
        };
        UIEventListener.Get(btnEquip).onClick = go =>
        {
            if (onEquip != null)
            {
                onEquip();
            }
        };
        UIEventListener.Get(btnUnEquip).onClick =go =>
        {
            if (onUnequip != null)
            {
                onUnequip();
            }
        };
    }
}
