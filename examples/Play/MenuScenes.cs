using UnityEngine;

/// <summary>
/// The scenes around the maps, as the editor holds them: Loading, Cartoon, MainMenu (with all its
/// menus; MenuScenes.MainMenu.cs), the role menu (MenuScenes.RoleMenu.cs, also held by StoryMode)
/// and End. Objects are named after the fields that hold them.
/// </summary>
public static partial class MenuScenes
{
    /// <summary>The loading screen's tips (RandomText shows one).</summary>
    public static readonly string[] LoadingTips = new[]
    {
        "Tip: a door opens with a key of its colour.",
        "Tip: red gems raise attack, blue gems raise defence.",
        "Tip: a cross brings a fallen hero back to life.",
    };

    /// <summary>The cartoon's panels, shown one a click.</summary>
    public static readonly string[] CartoonTexts = new[]
    {
        "Long ago, a demon tower rose over the kingdom.",
        "The princess was taken to its top floor.",
        "Heroes went in, floor after floor. None came back.",
        "Now it is your turn.",
    };

    // ---------------------------------------------------------------------------------- Loading

    public static void BuildLoading()
    {
        GameObject uiRoot = Ui.Root();
        UILoading loading = Ui.Add<UILoading>("UILoading", uiRoot);
        loading.spBar = Ui.Sprite("spBar", loading.gameObject);
        loading.spBar.width = 4;
        loading.labProgress = Ui.Label("labProgress", loading.gameObject);

        RandomText tip = Ui.Add<RandomText>("RandomText", uiRoot);
        tip.transform.localPosition = new Vector3(0f, -300f, 0f);
        tip.lab = Ui.Label("labTip", tip.gameObject);
        tip.texts = (string[])LoadingTips.Clone();
    }

    // ---------------------------------------------------------------------------------- Cartoon

    public static void BuildCartoon()
    {
        // The whole screen takes the click; it opens when the first panel has appeared.
        Cartoon cartoon = ClickScreen<Cartoon>("Cartoon");
        cartoon.gos = new GameObject[CartoonTexts.Length];
        for (int i = 0; i < CartoonTexts.Length; i++)
        {
            GameObject panel = Ui.Go("panel" + i, cartoon.gameObject);
            UITexture tex = panel.AddComponent<UITexture>();
            tex.mainTexture = new Texture("cartoon" + i);
            tex.alpha = 0f;
            Ui.Label("labPanel" + i, panel).text = CartoonTexts[i];
            // Each panel fades in; when it has, the cartoon takes the next click.
            TweenAlpha fade = panel.AddComponent<TweenAlpha>();
            fade.from = 0f;
            fade.to = 1f;
            fade.duration = 0.5f;
            fade.SetOnFinished(cartoon.EnableCollider);
            panel.SetActive(false);
            cartoon.gos[i] = panel;
        }
    }

    // ---------------------------------------------------------------------------------- End

    public static void BuildEnd()
    {
        // Clicks are off until the picture has faded in and 3 more seconds passed.
        GameEnd end = ClickScreen<GameEnd>("GameEnd");
        end.ui = Ui.Add<UITexture>("texEnd", end.gameObject);
        end.ui.alpha = 0f;
        Ui.Label("labEnd", end.ui.gameObject).text = "Thank you for playing!";
        end.tex = new Texture("storyEnd");
        end.tex1 = new Texture("classicEnd");
        end.duration = 1f;
    }

    /// <summary>T on a whole-screen object under a new UI root; its collider is off until T turns it on.</summary>
    static T ClickScreen<T>(string name) where T : Component
    {
        GameObject go = Ui.Go(name, Ui.Root());
        T screen = go.AddComponent<T>();
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = new Vector3(1280f, 720f, 1f);
        box.enabled = false;
        return screen;
    }
}
