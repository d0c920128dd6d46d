/*
 * On Awake, sets the label to a localized random entry from texts. An empty array leaves the label
 * unchanged.
 */
using UnityEngine;
public class RandomText : MonoBehaviour
{
	public UILabel lab;
	public string[] texts = new string[0];
	
	void Awake()
	{
		int max = texts.Length;
		if(max > 0)
		{
			lab.text = Localization.Get(texts[Random.Range(0, max)]);
		}
	}
}
