// Building blocks the scene builders share: camera, placeholder art, captions, menu buttons, AppGlobal.
using UnityEngine;

public static class SceneKit
{
    // The camera shows 8 x 4.8 world units on the 800 x 480 screen (100 pixels a unit), centred on the origin.
    public const float ViewWidth = 8f;
    public const float ViewHeight = 4.8f;

    public static Camera MakeCamera()
    {
        GameObject go = new GameObject("Main Camera");
        go.tag = "MainCamera";
        go.transform.position = new Vector3(0, 0, -10);
        Camera camera = go.AddComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = ViewHeight / 2;
        camera.nearClipPlane = 0.3f;
        camera.farClipPlane = 100;
        go.AddComponent<GUILayer>();
        return camera;
    }

    public static GameObject MakeObject(string name, Transform parent, Vector3 localPosition)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.localPosition = localPosition;
        return go;
    }

    // Blank placeholder art; a named picture is listed by `screen` when it shows.
    public static Texture2D BlankTexture(string picture = "")
    {
        Texture2D texture = new Texture2D(4, 4);
        texture.name = picture;
        return texture;
    }

    public static Material BlankMaterial(Color color, string picture = "")
    {
        Material material = new Material(Shader.Find("Unlit/Transparent Colored"));
        material.mainTexture = BlankTexture(picture);
        material.color = color;
        return material;
    }

    public static AudioClip BlankClip(string name)
    {
        return AudioClip.Create(name, 44100, 1, 44100, false);
    }

    // A flat width x height picture facing the camera (the engine's blank unit quad, scaled).
    public static MeshRenderer Quad(string name, Transform parent, Vector3 localPosition, float width, float height, Material material)
    {
        GameObject go = MakeObject(name, parent, localPosition);
        go.transform.localScale = new Vector3(width, height, 1);
        MeshRenderer renderer = go.AddComponent<MeshRenderer>();
        renderer.sharedMaterial = material;
        return renderer;
    }

    // A centred TextMesh (with its MeshRenderer; with a BoxCollider when the engine's mouse events should reach it).
    // Under a scaled parent the caption is scaled back so its letters keep their shape.
    public static TextMesh Caption(string name, string text, Transform parent, Vector3 localPosition, bool collider = false)
    {
        GameObject go = MakeObject(name, parent, localPosition);
        if (parent != null)
        {
            Vector3 s = parent.lossyScale;
            go.transform.localScale = new Vector3(1 / s.x, 1 / s.y, 1 / s.z);
        }
        TextMesh textMesh = go.AddComponent<TextMesh>();
        MeshRenderer renderer = go.GetComponent<MeshRenderer>();
        if (renderer == null)
        {
            renderer = go.AddComponent<MeshRenderer>();
        }
        renderer.sharedMaterial = BlankMaterial(Color.white);
        textMesh.text = text;
        textMesh.anchor = TextAnchor.MiddleCenter;
        textMesh.characterSize = 0.1f;
        textMesh.fontSize = 30;
        if (collider)
        {
            go.AddComponent<BoxCollider>();
        }
        return textMesh;
    }

    // A MainMenuButton: a 3.2 x 0.7 button face with its caption, clicked through its Clickable3DObject (a "Back"
    // button also answers the Back key, Escape).
    public static MainMenuButton MenuButton(Transform menu, string caption, Vector3 localPosition)
    {
        MeshRenderer face = Quad(caption + " Button", menu, localPosition, 3.2f, 0.7f, BlankMaterial(new Color(0.2f, 0.3f, 0.6f)));
        Caption("Caption", caption, face.transform, new Vector3(0, 0, -0.05f));
        MainMenuButton button = face.gameObject.AddComponent<MainMenuButton>();
        button.m_Material_Pressed = BlankMaterial(Color.gray);
        button.m_AudioClip_Pressed = BlankClip("MenuButtonPress");
        Clickable3DObject clickable = face.gameObject.AddComponent<Clickable3DObject>();
        clickable.m_CameraTag = string.Empty;
        clickable.m_ReceivesBackEvent = caption == "Back";
        return button;
    }

    // A GameMenu3D whose buttons stand 0.9 apart, the first at position, the rest below it.
    public static GameMenu3D GameMenu(string name, Vector3 position, params string[] captions)
    {
        GameObject go = MakeObject(name, null, position);
        GameMenu3D menu = go.AddComponent<GameMenu3D>();
        for (int i = 0; i < captions.Length; i++)
        {
            MenuButton(go.transform, captions[i], new Vector3(0, -0.9f * i, 0));
        }
        return menu;
    }

    // Turns go (built during a scene build) and its hierarchy into a prefab.
    public static T MakePrefab<T>(GameObject go) where T : Component
    {
        EngineLoop.MakePrefab(go);
        return go.GetComponent<T>();
    }

    // AppGlobal with its WebInterface prefab (AppGlobal instantiates it once; it outlives the scene).
    public static AppGlobal AddAppGlobal()
    {
        GameObject web = new GameObject("WebInterface");
        web.AddComponent<WebInterface>();
        AppGlobal app = new GameObject("AppGlobal").AddComponent<AppGlobal>();
        app.m_WebInterfacePrefab = MakePrefab<WebInterface>(web);
        return app;
    }
}
