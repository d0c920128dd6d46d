/*
 * Runs a loading scene that saves user data, prepares what the requested scene needs, then loads
 * that scene in the background while driving a progress bar sprite and a step label. Callers set
 * the target through the static LoadLevel, which stores it in toLoadScene and switches to the
 * "Loading" scene, whose Start coroutine reads it. For story and classic play it first loads two
 * bundles from streaming assets, a map presentation object and a role object. It instantiates both
 * under the GlobalManager object and publishes them through GlobalManager statics. Each progress
 * phase maps its 0 to 0.9 progress onto the full bar width.
 */
using UnityEngine;
using System.Collections;

public class UILoading : MonoBehaviour
{
    const int min = 4;
    const int max = 1510;
    
    public UISprite spBar;
    public UILabel labProgress;

    public bool showGUI;

    /// <summary>
    /// Static, so the value set before the scene switch is still there when Start runs in the
    /// Loading scene.
    /// </summary>
    public static SceneType toLoadScene = SceneType.MainMenu;
    public static void LoadLevel(SceneType type)
    {
        toLoadScene = type;
        Application.LoadLevel("Loading");
    }

    IEnumerator Start()
    {
        // Scales progress so that 0.9 fills the bar, since 0.9 * 30/27 = 1. Example with amount
        // 1506: progress 0.45 gives 1506 * 0.5 = 753, plus min 4, a width of 757.
        var progressScale = 30f / 27f;
        var amount = max - min;

        labProgress.text = string.Empty;
        string loadSceneName = string.Empty;
        // Yielding a plain value waits one frame, so the loading screen gets a frame to draw
        // before the save runs.
        yield return 1;
        MonoSingleton<UserManager>.Instance.SaveDatas();
        yield return 1;
        switch (toLoadScene)
        {
            case SceneType.Logo:
                Application.LoadLevel("Root");
                break;

            case SceneType.Loading:
                Debug.LogWarning("unexpect load type");
                break;

            case SceneType.Cartoon:
                loadSceneName = "Cartoon";
                break;

            case SceneType.MainMenu:
                // Frees assets that are no longer referenced, with short waits around the forced
                // collection.
                Resources.UnloadUnusedAssets();
                yield return new WaitForSeconds(0.3f);
                System.GC.Collect();
                yield return new WaitForSeconds(1f);
                loadSceneName = "MainMenu";
                break;

            case SceneType.StoryMode:
            case SceneType.ClassicMode:
                labProgress.text = "0/5";

                // 加载角色地图表现 
                var jdb = false;
                var bundleNames = new string[]
                {
                    "LoadToPlayxuzhang",
                    "LoadToPlaydilao",
                    "LoadToPlayhuoshan",
                    "LoadToPlayxuedi",
                    "LoadToPlayshenlin",
                    "LoadToPlaychengbao",
                    "LoadToPlaytiankong",
                    "LoadToPlayjingdianban"
                };
                // Indices above 6 pick the last bundle and set jdb, which later selects the
                // ClassicMode scene and forces the first role.
                if (GlobalManager.mapIndex > 6)
                {
                    jdb = true;
                }
                var bundleName = bundleNames[GlobalManager.mapIndex];
                    var url = "file://" + Application.streamingAssetsPath + "/" + bundleName + ".unity3d";
                    if (Application.platform == RuntimePlatform.Android)
                    {
                        url = Application.streamingAssetsPath + '/' + bundleName + ".unity3d";
                    }
                    var www = new WWW(url);
                    // This loop only animates the bar; the yield on www that follows waits for the
                    // download to actually finish.
                    while (www.progress < 0.9f)
                    {
                        yield return 1;

                        spBar.width = Mathf.Clamp(Mathf.RoundToInt(amount * www.progress * progressScale) + min, min, max);
                    }
                    yield return www;

                    spBar.width = max;
                    labProgress.text = "1/5";

                    var bundle = www.assetBundle;
                    // A bundle that fails to load stops the game, as missing map data does.
                    if(bundle == null)
                    {
                        Debug.LogWarning("Can Not Load " + bundleName);
                        Application.Quit();
                        yield break;
                    }
                    // The asset is loaded under the same name as its bundle and must carry a
                    // LoadToPlay component.
                    var request = bundle.LoadAsync(bundleName, typeof(LoadToPlay));
                    while (request.progress < 0.9f)
                    {
                        yield return 1;

                        spBar.width = Mathf.Clamp(Mathf.RoundToInt(amount * request.progress * progressScale) + min, min, max);
                    }
                    yield return request;

                    var p = request.asset as LoadToPlay;
                    // The instance is parented under the GlobalManager object and published as
                    // GlobalManager.loadToPlay, which UIRoleStatus later reads for the map music.
                    var g = NGUITools.AddChild(MonoSingleton<GlobalManager>.Instance.gameObject, p.gameObject);
                    GlobalManager.loadToPlay = g.GetComponent<LoadToPlay>();
                    p = null;


                    // Unload(false) releases the bundle but leaves the instance just created in
                    // place.
                    bundle.Unload(false);
                    www.Dispose();
                spBar.width = max;
                labProgress.text = "2/5";

                yield return 3;
                // 加载角色
                bundleNames = new string[]
                {
                    "zhanshiInMap",
                    "cikeInMap",
                    "mofashiInMap"
                };

                // The role bundle is picked by the profile's currentRole index into this
                // three-entry array.
                bundleName = bundleNames[MonoSingleton<UserManager>.Instance.profile.currentRole];
                if(jdb)
                {
                    bundleName = bundleNames[0];
                }
                    url = "file://" + Application.streamingAssetsPath + "/" + bundleName + ".unity3d";
                    if (Application.platform == RuntimePlatform.Android)
                    {
                        url = Application.streamingAssetsPath + '/' + bundleName + ".unity3d";
                    }
                    www = new WWW(url);
                    while (www.progress < 0.9f)
                    {
                        yield return 1;

                        spBar.width = Mathf.Clamp(Mathf.RoundToInt(amount * www.progress * progressScale) + min, min, max);
                    }
                    yield return www;

                    spBar.width = max;
                    labProgress.text = "3/5";

                    bundle = www.assetBundle;
                    if(bundle == null)
                    {
                        Debug.LogWarning("Can Not Load " + bundleName);
                        Application.Quit();
                        yield break;
                    }
                    request = bundle.LoadAsync(bundleName, typeof(GameObject));
                    while (request.progress < 0.9f)
                    {
                        yield return 1;

                        spBar.width = Mathf.Clamp(Mathf.RoundToInt(amount * request.progress * progressScale) + min, min, max);
                    }
                    yield return request;

                    var rolePrefab = request.asset as GameObject;
                    GlobalManager.roleInMapGo = NGUITools.AddChild(MonoSingleton<GlobalManager>.Instance.gameObject, rolePrefab);
                    rolePrefab = null;

                    bundle.Unload(false);
                    www.Dispose();
                spBar.width = max;
                labProgress.text = "4/5";
                yield return 3;

                Resources.UnloadUnusedAssets();

                // 选择加载地图
                loadSceneName = jdb ? "ClassicMode" : "StoryMode";
                yield return new WaitForSeconds(0.1f);
                break;

            case SceneType.GameEnd:
                loadSceneName = "End";
                break;
        }
        // Logo and Loading name no scene to load here.
        if (string.IsNullOrEmpty(loadSceneName))
        {
            yield break;
        }
        var asyn = Application.LoadLevelAsync(loadSceneName);
        // Activation is held back so loading stops at 0.9 without switching scenes, which lets the
        // bar reach full width and the label show 5/5 first.
        asyn.allowSceneActivation = false;
        spBar.width = min;
        while (asyn.progress < 0.9f)
        {
            yield return 1;

            spBar.width = Mathf.Clamp(Mathf.RoundToInt(amount * asyn.progress * progressScale) + min, min, max);
        }
        spBar.width = max;
        // Only the story and classic path writes to the label, so every other target shows no step
        // count.
        if (!string.IsNullOrEmpty(labProgress.text))
        {
            labProgress.text = "5/5";
        }
        yield return new WaitForSeconds(0.1f);
        // Releasing activation lets the loaded scene replace this one.
        asyn.allowSceneActivation = true;

        yield break;
    }
}
