/*
 * Shows the target object while it is pressed and hides it on release.
 */
using UnityEngine;

public class ButtonPress : MonoBehaviour
{
	public GameObject target;
	void OnPress(bool pressed)
	{
		target.SetActive(pressed);
	}
}
