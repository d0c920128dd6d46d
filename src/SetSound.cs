/*
 * On click, toggles either background music or sound effects by passing the opposite of the
 * current global flag.
 */
using UnityEngine;

public class SetSound : MonoBehaviour
{
	public enum SoundType {BGM, FxSound};

	public SoundType type;

	void OnClick()
	{
		switch(type)
		{
		case SoundType.BGM:
			MonoSingleton<GlobalManager>.Instance.EnableBGM(!GlobalManager.playBgm);
			break;
		case SoundType.FxSound:
			MonoSingleton<GlobalManager>.Instance.EnableFxSound(!GlobalManager.playFxSound);
			break;
		}
	}
}
