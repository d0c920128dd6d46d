/*
 * One dialog line. ToString localizes the speaker and words keys and joins them with a colon and a
 * newline.
 */
using UnityEngine;
using System;

[Serializable]
public class DialogPart
{
	public string speaker = string.Empty;
	public string words = string.Empty;

	public override string ToString ()
	{
		return string.Format("{0}:\n{1}", Localization.Get(speaker), Localization.Get(words));
	}
}
