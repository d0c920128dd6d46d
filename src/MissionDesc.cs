/*
 * Holds a mission's id and its title, description and award keys, and joins their localized texts
 * into three lines.
 */
using UnityEngine;

public class MissionDesc : MonoBehaviour
{
    public int id;

    public string title = string.Empty;

    public string desc = string.Empty;

    public string award = string.Empty;

    public override string ToString()
    {
        return string.Format("{0}\n{1}\n{2}", Localization.Get(title), Localization.Get(desc), Localization.Get(award));
    }
}
