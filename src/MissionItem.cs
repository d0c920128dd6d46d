using UnityEngine;

/// <summary>
/// One row of MissionMenu: the mission's description, progress and state, and an award button
/// that is shown while the mission is finished.
/// </summary>
public class MissionItem : MonoBehaviour
{
    [HideInInspector]
    public Mission refMission;

    public UILabel labDesc;
    public UILabel labStep;
    public UILabel labState;
    public GameObject btnAward;

    /// <summary>
    /// Text keys of the states, indexed by Mission.Locked .. Mission.Awarded.
    /// </summary>
    public string[] stateKeys = new string[] { "Locked", "UnLocked", "Finished", "Awarded" };

    public void SetUpEvents()
    {
        UIEventListener.Get(btnAward).onClick = (go) =>
        {
            refMission.OnAward();
            // This row first, so an unlocked next mission is seen by the refresh of the list.
            UpdatePanel();
            MissionMenu menu = GetComponentInParent<MissionMenu>();
            if (menu != null)
            {
                menu.UpdateMissionItems();
            }
        };
    }

    /// <summary>
    /// Brings the mission's progress up to date, then shows it.
    /// </summary>
    public void UpdatePanel()
    {
        refMission.OnUpdate();

        MissionDesc desc = refMission.GetComponent<MissionDesc>();
        if (labDesc != null)
        {
            labDesc.text = desc != null ? desc.ToString() : string.Empty;
        }
        if (labStep != null)
        {
            labStep.text = refMission.currentStep + "/" + refMission.maxStep;
        }
        int state = refMission.state;
        if (labState != null && state >= 0 && state < stateKeys.Length)
        {
            labState.text = Localization.Get(stateKeys[state]);
        }
        btnAward.SetActive(state == Mission.Finished);
    }
}
