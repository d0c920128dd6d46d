using UnityEngine;

/// <summary>
/// The first scene, "Root", as the editor holds it: the Root object kept across scenes (GlobalManager
/// with AStarManager, UserManager with the content Content.FillRoot adds, OpenIABHandler,
/// MoreAppHandler and the music source tagged "BGM"), and the logo screen with its download button.
/// </summary>
public static class RootScene
{
    public static void Build()
    {
        // "Root" loads again for SceneType.Logo; the kept managers are alive then.
        if (MonoSingleton<GlobalManager>.Instance == null)
        {
            BuildRoot();
        }
        BuildLogo();
    }

    static void BuildRoot()
    {
        GameObject root = new GameObject("Root");
        Object.DontDestroyOnLoad(root);
        root.tag = "BGM";

        GlobalManager gMgr = root.AddComponent<GlobalManager>();
        // GlobalManager takes the path finder from its own object; map tiles sit on the NGUI layer.
        root.AddComponent<AStar.AStarManager>().rayLayer = 1 << Ui.Layer;
        root.AddComponent<UserManager>();
        root.AddComponent<OpenIABHandler>();
        gMgr.moreAppHandler = root.AddComponent<MoreAppHandler>();

        AudioSource bgm = root.AddComponent<AudioSource>();
        bgm.clip = new AudioClip("menuBGM");
        bgm.loop = true;

        // Profiles, roles, missions, map parts (the content objects under Root).
        Content.FillRoot(root);
    }

    static void BuildLogo()
    {
        GameObject uiRoot = Ui.Root();
        GameObject logoGo = Ui.Go("Logo", uiRoot);
        Logo logo = logoGo.AddComponent<Logo>();
        logo.delay = 3f;
        logo.needObb = true;

        Ui.Add<UITexture>("texLogo", logoGo).mainTexture = new Texture("logo");

        logo.btnDL = Ui.Button("btnDL", logoGo);
        logo.btnDL.transform.localPosition = new Vector3(0f, -250f, 0f);
        Ui.Label("labDL", logo.btnDL).text = "Download the game data";
        logo.btnDL.SetActive(false);
        // The button's click event, as set in the editor.
        UIEventListener.Get(logo.btnDL).onClick = (go) =>
        {
            logo.DLOBB();
        };
    }
}
