/*
 * Shows a button for each floor in the player's unlocked list and rebuilds them every time the
 * menu opens. A click asks the map manager to switch floors and reports the result through
 * onSwitchMapOk or onSwitchMapFailed. The back button only calls onBack.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Teleport menu opened by the flying shoes: a button per unlocked floor. The callbacks close it.
/// </summary>
public class TransmitMenu : MonoBehaviour
{
    public GameObject rootGo;
    public GameObject btnBack;
    public UIGrid grid;
    public GameObject btnPrefab;

    public EventDelegate.Callback onBack;
    public EventDelegate.Callback onSwitchMapOk;
    public EventDelegate.Callback onSwitchMapFailed;

    GameController2 g2;
    List<GameObject> btns = new List<GameObject>();

    void Awake()
    {
        // GameController2 must sit on the same object, because UpdateFloors reads its unlocked
        // floors.
        g2 = GetComponent<GameController2>();
        UIEventListener.Get(btnBack).onClick = (go) =>
        {
            if (onBack != null)
            {
                onBack();
            }
        };
    }

    void OnDestroy()
    {
        btns.Clear();
    }

    public void Open(bool open)
    {
        rootGo.SetActive(open);
        if (open)
        {
            UpdateFloors();
        }
    }

    void UpdateFloors()
    {
        // Old buttons are destroyed first, so reopening the menu does not pile up duplicate
        // floors.
        for (int i = btns.Count - 1; i >= 0; i--)
        {
            Destroy(btns[i]);
        }
        btns.Clear();

        List<string> floors = g2.data.unlockFloors;
        for (int i = 0, imax = floors.Count; i < imax; i++)
        {
            // Each click handler captures its own copy of key. For floors "1" and "3", the buttons
            // btnF1 and btnF3 switch to "1" and "3".
            string key = floors[i];
            GameObject go = NGUITools.AddChild(grid.gameObject, btnPrefab);
            go.name = "btnF" + key;
            UILabel lab = go.GetComponentInChildren<UILabel>();
            if (lab != null)
            {
                lab.text = "F" + key;
            }
            UIEventListener.Get(go).onClick = (g) =>
            {
                SwitchTo(key);
            };
            btns.Add(go);
        }
        // The grid lays the buttons out on its next Update, not at once.
        grid.repositionNow = true;
    }

    /// <summary>
    /// onSwitchMapOk runs only once MapData.current is the chosen floor.
    /// </summary>
    void SwitchTo(string key)
    {
        if (GlobalManager.mapMgr.SwitchToMap(key))
        {
            if (onSwitchMapOk != null)
            {
                onSwitchMapOk();
            }
        }
        else
        {
            if (onSwitchMapFailed != null)
            {
                onSwitchMapFailed();
            }
        }
    }
}
