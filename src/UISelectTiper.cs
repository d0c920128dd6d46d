/*
 * Shows a short tap marker at a world position, with one prefab for movable targets and another
 * for blocked ones, reusing markers from a separate pool for each kind.
 */
using UnityEngine;
using System.Collections.Generic;

public class UISelectTiper : MonoBehaviour
{
    public GameObject moveableTip;
    public GameObject unmoveableTip;
    public GameObject tipRoot;

    List<GameObject> moveablePool = new List<GameObject>();
    List<GameObject> unmoveablePool = new List<GameObject>();

    public void Select(Vector3 worldPos, bool moveable)
    {
        GameObject prefab = null;
        GameObject go = null;
        List<GameObject> list = null;
        if (moveable)
        {
            list = moveablePool;
            prefab = moveableTip;
        }
        else
        {
            list = unmoveablePool;
            prefab = unmoveableTip;
        }

        // With an empty pool a new marker is created under tipRoot; otherwise the last pooled
        // marker is taken off the end.
        int count = list.Count;
        if (count == 0)
        {
            go = NGUITools.AddChild(tipRoot, prefab);
        }
        else
        {
            go = list[count - 1];
            list.RemoveAt(count - 1); 
        }

        go.SetActive(true);
        
        // Scale starts at zero and alpha at 1, so a reused marker replays the full pop-in and
        // fade.
        go.transform.localScale = Vector3.zero;
        go.transform.position = worldPos;
        var uiw = go.GetComponentInChildren<UIWidget>();
        if (uiw != null)
        {
            uiw.alpha = 1f;
        }
        var ts = TweenScale.Begin(go, 0.3f, Vector3.one);
        var ta = TweenAlpha.Begin(go, 0.5f, 0f);

        // When the 0.5 s fade ends, the marker goes back to the pool captured in list, which is
        // the one it came from, and its tweens are removed.
        ta.SetOnFinished(() =>
        {
            list.Add(go);
            go.SetActive(false);
            NGUITools2.RemoveTween<TweenScale>(ts);
            NGUITools2.RemoveTween<TweenAlpha>(ta);
        }, true);
    }
}
