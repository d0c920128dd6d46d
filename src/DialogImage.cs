/*
 * Serializable pair of a texture and a name string used on one side of a dialog.
 */
using UnityEngine;
using System;

[Serializable]
public class DialogImage
{
	public Texture image;
	public string rName = string.Empty;
}
