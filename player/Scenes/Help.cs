// "Help", How To Play: TutorialBox turns its 19 pages (picture, heading, text) with the previous/next buttons;
// HelpScreen's Back button returns to GameOptions.
using UnityEngine;

/// <summary>
/// Builds the How To Play scene under a single TutorialBox root. The loop makes one picture quad
/// per page, and each quad gets a one-cell SpriteSheetAnimator stored at its page index. The
/// heading, the message, the page caption, the navigation buttons and the press sound are then
/// attached to the same TutorialBox. The Back button sits outside that root on its own HelpScreen.
/// </summary>
public static class HelpScene
{
    /// <summary>
    /// Sets both the size of the animator array and the loop count, so each index from 0 to Pages -
    /// 1 has a picture.
    /// </summary>
    public const int Pages = 19;

    public static void Build()
    {
        SceneKit.MakeCamera();
        Transform box = new GameObject("TutorialBox").transform;
        TutorialBox tutorial = box.gameObject.AddComponent<TutorialBox>();
        tutorial.m_SpriteSheetAnimations = new SpriteSheetAnimator[Pages];
        for (int i = 0; i < Pages; i++)
        {
            // Every page has the same local position and size, so all 19 quads overlap at one
            // spot. Index i holds page i + 1; for example, i = 0 is named "Page 1".
            MeshRenderer page = SceneKit.Quad("Page " + (i + 1), box, new Vector3(0, 0.95f, 1), 3.6f, 1.2f,
                SceneKit.BlankMaterial(Color.white, "tutorial picture " + (i + 1)));
            SpriteSheetAnimator picture = page.gameObject.AddComponent<SpriteSheetAnimator>();
            picture.m_Rows = 1;
            picture.m_Columns = 1;
            picture.m_TotalFrames = 1;
            tutorial.m_SpriteSheetAnimations[i] = picture;
        }
        // The heading text uses character size 0.1, and the message text is smaller at 0.04.
        tutorial.m_TutorialHeaderBox = MessageBox("Heading", box, new Vector3(0, 1.95f, 0), 0.1f);
        tutorial.m_TutorialMessageBox = MessageBox("Message", box, new Vector3(0, -0.45f, 0), 0.04f);
        tutorial.m_PageText = SceneKit.Caption("Page", string.Empty, box, new Vector3(0, -1.3f, 0));
        tutorial.m_NavBack = Button("Previous", box, new Vector3(-1.5f, -1.3f, 0), 1.2f);
        tutorial.m_NavForward = Button("Next", box, new Vector3(1.5f, -1.3f, 0), 1.2f);
        // The navigation buttons use white when enabled and gray when disabled.
        tutorial.m_NavButtonEnabled = Color.white;
        tutorial.m_NavButtonDisabled = Color.gray;
        tutorial.m_AudioClip_OnPress = SceneKit.BlankClip("PagePress");

        // The Back button has no parent, so it stays outside the tutorial box, below the
        // Previous/Next row. Because its caption is "Back", Button sets it to receive the back
        // event.
        new GameObject("HelpScreen").AddComponent<HelpScreen>().m_BackButton = Button("Back", null, new Vector3(0, -2.0f, 0), 3.2f);
        SceneKit.AddAppGlobal();
    }

    /// <summary>
    /// Creates the named object and gives it an empty caption child at its origin with the
    /// requested character size. The TutorialMessageBox is added to the named object, not to the
    /// caption.
    /// </summary>
    private static TutorialMessageBox MessageBox(string name, Transform parent, Vector3 position, float characterSize)
    {
        GameObject go = SceneKit.MakeObject(name, parent, position);
        SceneKit.Caption("Text", string.Empty, go.transform, Vector3.zero).characterSize = characterSize;
        return go.AddComponent<TutorialMessageBox>();
    }

    // A Clickable3DObject button face with its caption.
    private static Clickable3DObject Button(string caption, Transform parent, Vector3 position, float width)
    {
        // Creates a 0.6-tall blue quad of the given width. The caption is placed 0.05 off its face
        // on z, so the two do not share a depth.
        MeshRenderer face = SceneKit.Quad(caption + " Button", parent, position, width, 0.6f, SceneKit.BlankMaterial(new Color(0.2f, 0.3f, 0.6f)));
        SceneKit.Caption("Caption", caption, face.transform, new Vector3(0, 0, -0.05f));
        Clickable3DObject clickable = face.gameObject.AddComponent<Clickable3DObject>();
        clickable.m_CameraTag = string.Empty;
        // The match is exact, so only the button captioned "Back" receives the back event;
        // Previous and Next do not.
        clickable.m_ReceivesBackEvent = caption == "Back";
        return clickable;
    }
}
