using UnityEngine;

/// <summary>
/// Scene-building helpers for the host: what the Unity editor does when it lays out a scene or a prefab.
/// Objects sit on the NGUI layer (8) and are named after the fields that hold them.
/// </summary>
public static class Ui
{
    public const int Layer = 8;

    /// <summary>A scene's UI root with its camera; the map scenes tag the camera MainCamera.</summary>
    public static GameObject Root(bool mainCamera = false)
    {
        GameObject uiRoot = Go("UI Root", null);
        uiRoot.AddComponent<UIRoot>();
        Camera cam = Add<Camera>("Camera", uiRoot);
        if (mainCamera) cam.gameObject.tag = "MainCamera";
        return uiRoot;
    }

    public static GameObject Go(string name, GameObject parent)
    {
        var go = new GameObject(name);
        go.layer = parent != null ? parent.layer : Layer;
        if (parent != null) go.transform.parent = parent.transform;
        return go;
    }

    public static T Add<T>(string name, GameObject parent) where T : Component
    {
        return Go(name, parent).AddComponent<T>();
    }

    /// <summary>A clickable sprite: NGUI needs a collider for the click to reach it.</summary>
    public static GameObject Button(string name, GameObject parent)
    {
        var go = Go(name, parent);
        go.AddComponent<UISprite>();
        go.AddComponent<BoxCollider>().size = new Vector3(100, 40, 1);
        return go;
    }

    public static UILabel Label(string name, GameObject parent)
    {
        return Add<UILabel>(name, parent);
    }

    public static UISprite Sprite(string name, GameObject parent)
    {
        return Add<UISprite>(name, parent);
    }
}
