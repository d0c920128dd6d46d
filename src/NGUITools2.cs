/*
 * Static helpers that build and adjust NGUI widgets in code. AddChild creates an empty GameObject
 * under a parent, and AddWidget, AddSprite and AddWidgetTable build on it by attaching and sizing
 * a widget. AddWidgetTable also gives each cell a trigger collider through AddCollider. Constrain
 * positions an object by pivot, and the other methods remove tweeners, set label text, grow sizes
 * and assign depths.
 */
using UnityEngine;

public static class NGUITools2 {
	/// <summary>
	/// Resizes the label to its pixel-perfect size only after the text is set, so the new text
	/// decides its dimensions.
	/// </summary>
	static public void SetLabelText(UILabel label, string text)
	{
		label.text = text;
		label.MakePixelPerfect();
	}

	/// <summary>
	/// Destroys only the tweener component, not its GameObject; a null argument is ignored.
	/// </summary>
	static public void RemoveTween<T>(T tween) where T : UITweener
	{
		if(tween != null)
			GameObject.Destroy(tween);
	}

	/// <summary>
	/// Only the single component GetComponent returns is destroyed, even if several of type T
	/// exist.
	/// </summary>
	static public void RemoveTween<T>(GameObject go) where T : UITweener
	{
		T cpt = go.GetComponent<T>();
		if (cpt != null)
			GameObject.Destroy(cpt);
	}

	static public void RemoveTween<T>(Transform trans) where T : UITweener
	{
		T cpt = trans.GetComponent<T>();
		if (cpt != null)
			GameObject.Destroy(cpt);
	}

	/// <summary>
	/// With a parent, the new object sits at the parent's origin with no rotation, unit scale and
	/// the parent's layer; with null it stays at the scene root.
	/// </summary>
	public static GameObject AddChild (GameObject parent)
	{
		GameObject go = new GameObject();

		if(parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}

		return go;
	}

	static public T AddWidget<T> (GameObject parent, int depth, int width, int height) where T : UIWidget
	{
		T widget = AddChild(parent).AddComponent<T>();
		widget.width = width;
		widget.height = height;
		widget.depth = depth;
		return widget;
	}

	static public T AddWidget<T> (GameObject parent, int depth, int size) where T : UIWidget
	{
		T widget = AddChild(parent).AddComponent<T>();
		widget.width = size;
		widget.height = size;
		widget.depth = depth;
		return widget;
	}

	static public T AddWidget<T> (GameObject parent, int depth) where T : UIWidget
	{
		T widget = AddChild(parent).AddComponent<T>();
		widget.width = 100;
		widget.height = 100;
		widget.depth = depth;
		return widget;
	}

	/// <summary>
	/// Places go so its width-by-height box meets the pivot's edge or corner of a
	/// constrainWidth-by-constrainHeight area centred on the parent origin. For BottomLeft with
	/// width 100 and constrainWidth 200, x is 50 - 100 = -50. Center leaves it at the origin.
	/// </summary>
	public static void Constrain (GameObject go, UIWidget.Pivot pivot, int constrainWidth, int constrainHeight, int width, int height)
	{
		float halfWidth = width * 0.5f;
		float halfConstraintWidth = constrainWidth * 0.5f;
		float halfHeight = height * 0.5f;
		float halfConstraintHeight = constrainHeight * 0.5f;

		Transform trans = go.transform;
		trans.localPosition = Vector3.zero;

		switch (pivot)
		{
		case UIWidget.Pivot.Bottom:
			trans.localPosition += new Vector3(0f, halfHeight-halfConstraintHeight, 0f);
			break;

		case UIWidget.Pivot.BottomLeft:
			trans.localPosition += new Vector3(halfWidth-halfConstraintWidth, halfHeight-halfConstraintHeight, 0f);
			break;

		case UIWidget.Pivot.BottomRight:
			trans.localPosition += new Vector3(-halfWidth+halfConstraintWidth, halfHeight-halfConstraintHeight, 0f);
			break;

		case UIWidget.Pivot.Top:
			trans.localPosition += new Vector3(0f, -halfHeight+halfConstraintHeight, 0f);
			break;

		case UIWidget.Pivot.TopLeft:
			trans.localPosition += new Vector3(halfWidth-halfConstraintWidth, -halfHeight+halfConstraintHeight, 0f);
			break;

		case UIWidget.Pivot.TopRight:
			trans.localPosition += new Vector3(-halfWidth+halfConstraintWidth, -halfHeight+halfConstraintHeight, 0f);
			break;

		case UIWidget.Pivot.Left:
			trans.localPosition += new Vector3(halfWidth-halfConstraintWidth, 0f, 0f);
			break;

		case UIWidget.Pivot.Right:
			trans.localPosition += new Vector3(-halfWidth+halfConstraintWidth, 0f, 0f);
			break;
		
		default:
			break;
		}
	}
	
	static public void Constrain (UIWidget target, UIWidget.Pivot pivot, UIWidget widget)
	{
		Constrain(target.gameObject, pivot, widget.width, widget.height, target.width, target.height);
	}
	
	/// <summary>
	/// The trigger box is sized once from the widget's current width and height, with zero depth.
	/// </summary>
	static public BoxCollider AddCollider<T> (T widget) where T : UIWidget
	{
		BoxCollider box = widget.gameObject.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(widget.width, widget.height, 0f);
		return box;
	}
	
	static public UISprite AddSprite (GameObject parent, UIAtlas atlas, string spName, UIBasicSprite.Type type, int depth, int width, int height)
	{
		UISprite sp = AddChild(parent).AddComponent<UISprite>();
		sp.atlas = atlas;
		sp.spriteName = spName;
		sp.type = type;
		sp.depth = depth;
		sp.width = width;
		
		// A non-positive height keeps the atlas sprite's aspect ratio: width 200 with a 64 by 32
		// sprite gives 200 * 32 / 64 = 100.
		if(height <= 0)
		{
			height = Mathf.RoundToInt (1f * width * sp.GetAtlasSprite().height / sp.GetAtlasSprite().width);
		}
		sp.height = height;
		
		return sp;
	}
	
	static public void AddPixels (UIWidget widget, int pixel)
	{
		widget.width += pixel;
		widget.height += pixel;
	}
	
	static public UIWidget[,] AddWidgetTable (GameObject root, int xCount, int yCount, int width, int depth, out GameObject table)
	{
		// The out parameter receives the same object that parents every cell.
		GameObject go = table = AddChild(root);
		go.name = "Table - UIWidget[" + xCount + "," + yCount + "]";
		UIWidget[,] arr = new UIWidget[xCount, yCount];
		
		// Cells are square and the grid is centred on the table: with width 100 and xCount 3,
		// maxXPos is 150 and x is -100, 0 and 100. Each row index steps z by 50.
		float halfSize = width*0.5f;
		float maxXPos = xCount * width * 0.5f;
		float maxYPos = yCount * width * 0.5f;
		
		UIWidget widget = null;
		for (int widget_x = 0; widget_x < xCount; widget_x++)
		{
			for (int widget_y = 0; widget_y < yCount; widget_y++)
			{
				widget = AddWidget<UIWidget>(go, depth, width);
				AddCollider(widget);
				widget.name = "UIWidget[" + widget_x + "][" + widget_y + "]";
				widget.width = width;
				widget.height = width;
				widget.transform.localPosition = new Vector3(
					halfSize + widget_x * width - maxXPos,
					halfSize + widget_y * width - maxYPos,
					widget_y * 50);
				
				arr[widget_x, widget_y] = widget;
			}
		}
		return arr;
	}
	
	public static void SetDepth<T> (int depth, params T[] arr) where T : UIWidget
	{
		for (int i = 0, imax = arr.Length; i < imax; ++i)
		{
			arr[i].depth = depth;
		}
	}
}
