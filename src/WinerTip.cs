/*
 * Shows battle rewards by counting experience, gold and levels up from zero one after another,
 * then reveals the accept button. Open refuses to repeat the current state or to run while an
 * iTween is on the object. It returns null in that case and itself otherwise, so callers can chain
 * only on success.
 */
using UnityEngine;

public class WinerTip : MonoBehaviour
{
    public EventDelegate.Callback onAccept;
    public EventDelegate.Callback onFinished;
    
    public GameObject rootGo;
    public GameObject btnAccept;
    public UILabel labExpUp;
    public UILabel labGlodUp;
    public UILabel labLvUp;

    void Awake()
    {
        UIEventListener.Get(btnAccept).onClick = (go) =>
        {
            if (onAccept != null)
            {
                onAccept();
            }
        };
        // The accept button stays hidden until the count-up ends.
        btnAccept.SetActive(false);
    }

    public WinerTip Open(bool state)
    {
        if (state == rootGo.activeSelf || GetComponent<iTween>() != null)
        {
            Debug.LogWarning("Too Fast");
            return null;
        }

        rootGo.SetActive(state);
        
        if (state)
        {
            ResetLabels();
            // Timeline: experience runs 0 to 0.3 s, gold 0.3 to 0.5 s and level 0.5 to 0.6 s, and
            // only the last tween calls OnFinished. iTween calls these handlers by method name, so
            // renaming them stops the label updates.
            iTween.ValueTo(gameObject, iTween.Hash(
                "time", 0.3f,
                "to", BattleResult.expUped,
                "from", 0,
                "onupdate", "UpdateExpLabel"
                ));
            iTween.ValueTo(gameObject, iTween.Hash(
                "delay", 0.3f,
                "time", 0.2f,
                "to", BattleResult.glodUped,
                "from", 0,
                "onupdate", "UpdateGlodlabel"
                ));
            iTween.ValueTo(gameObject, iTween.Hash(
                "delay", 0.5f,
                "time", 0.1f,
                "to", BattleResult.lvUped,
                "from", 0,
                "onupdate", "UpdateLvLabel",
                "oncomplete", "OnFinished"
                ));
        }
        else
        {
            // Closing also fires onFinished; the button is hidden after that call because
            // OnFinished shows it.
            OnFinished();
            btnAccept.SetActive(false);
        }

        return this;
    }

    void ResetLabels()
    {
        labExpUp.text = "0";
        labGlodUp.text = "0";
        labLvUp.text = "0";
    }

    void UpdateExpLabel(int exp)
    {
        NGUITools2.SetLabelText(labExpUp, exp.ToString());
    }

    void UpdateGlodlabel(int glod)
    {
        NGUITools2.SetLabelText(labGlodUp, glod.ToString());
    }

    void UpdateLvLabel(int lv)
    {
        NGUITools2.SetLabelText(labLvUp, lv.ToString());
    }

    void OnFinished()
    {
        if(onFinished != null)
        {
            onFinished();
        }
        btnAccept.SetActive(true);
    }
}
