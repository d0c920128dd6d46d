/*
 * Serializable award entry: a sprite reference plus award type, id and amount.
 */
using UnityEngine;
using System;

[Serializable]
public class AwardPart
{
	public UIAtlas atlas;
	public string spriteName = string.Empty;
	public int id;
	public AwardType type = AwardType.Exp;
	public int amount = 10;
}
