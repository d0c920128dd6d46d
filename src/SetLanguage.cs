/*
 * On click, switches the localization language and stores it under the Language preference, unless
 * that language is already active.
 */
using UnityEngine;

public class SetLanguage : MonoBehaviour
{
	public string language = "Chinese";

	void OnClick()
	{
		if(Localization.language != language)
		{
			Localization.language = language;
			PlayerPrefs.SetString("Language", language);
			Debug.Log(Localization.language);
		}
	}
}
