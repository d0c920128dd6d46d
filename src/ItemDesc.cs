/*
 * Component holding an item's title, description and key strings.
 */
using UnityEngine;


public class ItemDesc : MonoBehaviour
{
	public string title = string.Empty;
	public string description = string.Empty;
	public string key = string.Empty;
}
