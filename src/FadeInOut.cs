using UnityEngine;

/// <summary>
/// Full-screen black fader. FadeIn covers the screen, then calls onFadeInEnd; FadeOut uncovers it,
/// then calls onFadeOutEnd. A callback is cleared before it runs, so it may set the next callback
/// and start the next fade.
/// </summary>
public class FadeInOut : MonoSingleton<FadeInOut>
{
    public EventDelegate.Callback onFadeInEnd;
    public EventDelegate.Callback onFadeOutEnd;

    public float duration = 0.4f;

    private GameObject fadeGo;
    // 1 = fading in (to black), -1 = fading out (to clear), 0 = idle.
    private int fading;
    // Cover of the screen: 0 clear, 1 black.
    private float alpha;

    void Awake()
    {
        Register();
    }

    /// <summary>
    /// The full-screen fade object with its GUITexture, made when missing.
    /// </summary>
    public GameObject AddFadeGUI()
    {
        if (fadeGo == null)
        {
            fadeGo = new GameObject("FadeGUI");
            fadeGo.transform.parent = transform;
            fadeGo.AddComponent<GUITexture>();
            SetAlpha(0f);
        }
        fadeGo.SetActive(true);
        return fadeGo;
    }

    public void FadeIn()
    {
        // From a hidden fader the fade starts clear; from a shown one, where it is.
        bool shown = fadeGo != null && fadeGo.activeSelf;
        AddFadeGUI();
        if (!shown)
        {
            SetAlpha(0f);
        }
        fading = 1;
    }

    public void FadeOut()
    {
        // Always starts from black (callers fade out of a covered screen).
        AddFadeGUI();
        SetAlpha(1f);
        fading = -1;
    }

    void Update()
    {
        if (fading == 0 || fadeGo == null)
        {
            return;
        }
        float step = duration > 0f ? Time.deltaTime / duration : 1f;
        float a = alpha + fading * step;
        // A hair of slack so float sums of the frame step land on the ends.
        a = a < 1e-4f ? 0f : (a > 1f - 1e-4f ? 1f : a);
        SetAlpha(a);

        if (fading > 0 && a >= 1f)
        {
            fading = 0;
            EventDelegate.Callback cb = onFadeInEnd;
            onFadeInEnd = null;
            if (cb != null)
            {
                cb();
            }
        }
        else if (fading < 0 && a <= 0f)
        {
            fading = 0;
            // A clear screen needs no fader; a FadeIn started by the callback shows it again.
            fadeGo.SetActive(false);
            EventDelegate.Callback cb = onFadeOutEnd;
            onFadeOutEnd = null;
            if (cb != null)
            {
                cb();
            }
        }
    }

    void SetAlpha(float a)
    {
        alpha = a;
        fadeGo.guiTexture.color = new Color(0f, 0f, 0f, a);
    }
}
