// "SoundOptions", Audio: SoundOptionsScreen's sound effects switch (a Clickable3DCheckbox) and its Back button.
using UnityEngine;

public static class SoundOptionsScene
{
    public static void Build()
    {
        SceneKit.MakeCamera();
        SceneKit.Caption("Title", "Audio", null, new Vector3(0, 1.8f, 0));

        // The switch shows as "Sound Effects (on)" or "(off)": the checkbox's picture.
        MeshRenderer box = SceneKit.Quad("Sound Effects", null, new Vector3(0, 0.4f, 0), 0.6f, 0.6f, null);
        Clickable3DObject clickable = box.gameObject.AddComponent<Clickable3DObject>();
        clickable.m_CameraTag = string.Empty;
        Clickable3DCheckbox checkbox = box.gameObject.AddComponent<Clickable3DCheckbox>();
        checkbox.m_MaterialChecked = SceneKit.BlankMaterial(Color.white, "on");
        checkbox.m_MaterialUnchecked = SceneKit.BlankMaterial(Color.white, "off");
        box.sharedMaterial = checkbox.m_MaterialUnchecked;

        SoundOptionsScreen screen = new GameObject("SoundOptionsScreen").AddComponent<SoundOptionsScreen>();
        screen.m_SoundCheckbox = checkbox;
        screen.m_BackButton = SceneKit.MenuButton(null, "Back", new Vector3(0, -1.6f, 0));
        SceneKit.AddAppGlobal();
    }
}
