// Stand-in for NGUI (a Unity UI library not available here): widgets, sprites, labels, textures, panels and atlases.
using UnityEngine;

/// <summary>A drawable UI rectangle. Nothing is drawn here: the widget only keeps its state.</summary>
public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Right, BottomLeft, Bottom, BottomRight }

	int mWidth = 100;
	int mHeight = 100;
	int mDepth;
	Color mColor = Color.white;

	public int width { get { return mWidth; } set { mWidth = value; } }
	public int height { get { return mHeight; } set { mHeight = value; } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public Color color { get { return mColor; } set { mColor = value; } }

	/// <summary>The colour's alpha.</summary>
	public float alpha
	{
		get { return mColor.a; }
		set { Color c = mColor; c.a = value; mColor = c; }
	}

	/// <summary>Snaps the local position to whole pixels; subclasses also take their natural size.</summary>
	public virtual void MakePixelPerfect()
	{
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.RoundToInt(p.x), Mathf.RoundToInt(p.y), Mathf.RoundToInt(p.z));
	}
}

/// <summary>Base of the image widgets (UISprite, UITexture).</summary>
public abstract class UIBasicSprite : UIWidget
{
	public enum Type { Simple, Sliced, Filled }
	public enum Flip { Nothing, Horizontally, Vertically, Both }

	Type mType = Type.Simple;
	Flip mFlip = Flip.Nothing;
	float mFillAmount = 1f;

	public virtual Type type { get { return mType; } set { mType = value; } }
	public Flip flip { get { return mFlip; } set { mFlip = value; } }

	/// <summary>Filled part, 0 to 1.</summary>
	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = value < 0f ? 0f : (value > 1f ? 1f : value); }
	}
}

/// <summary>Size of one sprite in an atlas.</summary>
public class UISpriteData
{
	public int width;
	public int height;
}

/// <summary>A sprite sheet. The art is missing, so every name gets a blank placeholder of one size.</summary>
public class UIAtlas : MonoBehaviour
{
	const int PlaceholderSize = 64;

	public UISpriteData GetSprite(string name)
	{
		UISpriteData sd = new UISpriteData();
		sd.width = PlaceholderSize;
		sd.height = PlaceholderSize;
		return sd;
	}
}

/// <summary>A widget showing one sprite of an atlas.</summary>
public class UISprite : UIBasicSprite
{
	UIAtlas mAtlas;
	string mSpriteName;

	public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }

	/// <summary>The sprite's data in the atlas; null without an atlas.</summary>
	public UISpriteData GetAtlasSprite()
	{
		return mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;
	}

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		UISpriteData sd = GetAtlasSprite();
		if (sd != null && (type == Type.Simple || type == Type.Filled))
		{
			width = sd.width;
			height = sd.height;
		}
	}
}

/// <summary>A widget showing a whole texture.</summary>
public class UITexture : UIBasicSprite
{
	Texture mTexture;

	public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
}

/// <summary>A text widget. Its pixel-perfect size follows the text, at a fixed glyph size.</summary>
public class UILabel : UIWidget
{
	const int GlyphSize = 20;

	string mText = "";

	public string text { get { return mText; } set { mText = value ?? ""; } }

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		string[] lines = mText.Split('\n');
		int longest = 0;
		for (int i = 0; i < lines.Length; i++)
			if (lines[i].Length > longest) longest = lines[i].Length;
		width = longest * GlyphSize;
		height = lines.Length * GlyphSize;
	}
}

/// <summary>Groups widgets for drawing; only the render queue is kept.</summary>
public class UIPanel : MonoBehaviour
{
	public int startingRenderQueue = 3000;
}
