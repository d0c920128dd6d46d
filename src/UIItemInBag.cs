/*
 * Bag slot showing an item's icon and count. Awake saves the starting atlas and sprite so an empty
 * slot can go back to them.
 */
using UnityEngine;

public class UIItemInBag : MonoBehaviour
{
	public UILabel labAmount;
	public UISprite spIcon;
	
	UIAtlas defaultAtlas;
	string defaultSpName;
	
	void Awake()
	{
		defaultAtlas = spIcon.atlas;
		defaultSpName = spIcon.spriteName;
	}
	
	/// <summary>
	/// Sets the icon, every child widget, this widget and any box collider to a square of the given
	/// size.
	/// </summary>
	public void SetSize(int size)
	{
		spIcon.width = size;
		spIcon.height = size;
		UIWidget[] ws = GetComponentsInChildren<UIWidget>();
		for(int i = 0, imax = ws.Length; i < imax; i++)
		{
			ws[i].width = size;
			ws[i].height = size;
		}
		
		UIWidget w = GetComponent<UIWidget>();
		w.width = size;
		w.height = size;
		
		BoxCollider bc = GetComponent<BoxCollider>();
		if(bc != null)
		{
        	bc.size = new Vector3(size, size, 0);
		}
	}
	
	public void UpdatePanel(ItemProfile p, int amount)
	{
		// Shows the item only with a profile and a positive amount. Otherwise it hides the count
		// and restores the default icon.
		bool visibility = (p != null && amount > 0);
		labAmount.gameObject.SetActive(visibility);
		
		if(visibility)
		{
			spIcon.atlas = p.atlas;
			spIcon.spriteName = p.icon;
			labAmount.text = amount.ToString();
		}
		else
		{
			spIcon.atlas = defaultAtlas;
			spIcon.spriteName = defaultSpName;
		}
					
	}
}
