using UnityEngine;

/// <summary>
/// A full screen. ToMenu closes this menu, opens the target and remembers the way back; OnBack
/// closes it and reopens the menu it came from. UIMenu.current follows.
/// </summary>
public class UIMenu : UIBehaviour
{
    public static UIMenu current;

    public GameObject btnBack;

    private UIMenu backMenu;

    /// <summary>
    /// A menu starts closed, and its back button returns the way it came.
    /// </summary>
    protected override void OnAwake()
    {
        openState = OpenState.Closed;
        if (btnBack != null)
        {
            UIEventListener.Get(btnBack).onClick = (go) =>
            {
                OnBack();
            };
        }
    }

    public void ToMenu(UIMenu menu)
    {
        if (menu == null)
        {
            Debug.LogWarning("ToMenu: no menu");
            return;
        }
        menu.backMenu = this;
        Open(false);
        current = menu;
        menu.Open(true);
    }

    public void OnBack()
    {
        Open(false);
        if (backMenu != null)
        {
            current = backMenu;
            backMenu.Open(true);
        }
    }
}
