/*
 * At start, sets the sprite to the playgamesIcon name.
 */
using UnityEngine;

public class SetSPName : MonoBehaviour
{
	public UISprite sp;
	public string gamecenterIcon = string.Empty;
	public string playgamesIcon = string.Empty;

	void Start()
	{
		sp.spriteName = playgamesIcon;
	}
}
