/*
 * Every time this object is disabled, it rewinds each listed tween and starts it playing forward
 * again.
 */
using UnityEngine;

public class ResetTween : MonoBehaviour
{
	public UITweener[] tweens = new UITweener[2];

	void OnDisable()
	{
		for(int i = 0, imax = tweens.Length; i < imax; i++)
		{
			tweens[i].ResetToBeginning();
			tweens[i].PlayForward();
		}
	}
}
