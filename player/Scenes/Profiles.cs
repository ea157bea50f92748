// "Profiles": ProfileScreen's three profile buttons (a name, or "New Profile") with Back, a delete button beside
// each, the Yes/No delete prompt, the name box (TextInputBox) and the leaderboard sign-in status with its dialog.
using UnityEngine;

/// <summary>
/// Builds the profile selection scene around one ProfileScreen. The heading, the profile menu, the
/// delete column and the sign-in status are grouped under a Menus root that the screen receives.
/// The delete prompt, the name entry box and the sign-in dialog stay outside that root. Button and
/// SignInDialog are public, so the leaderboard scene uses the same builders.
/// </summary>
public static class ProfilesScene
{
    public static void Build()
    {
        SceneKit.MakeCamera();
        GameObject menus = new GameObject("Menus");
        SceneKit.Caption("Heading", "Select a Profile", menus.transform, new Vector3(0, 2.05f, 0));

        ProfileScreen screen = new GameObject("ProfileScreen").AddComponent<ProfileScreen>();
        screen.m_MenusRoot = menus;
        // The three profile slots start as "New Profile", followed by Back, four entries in all.
        // The menu is created first and moved under Menus on the next line.
        screen.m_ProfileMenuButtons = SceneKit.GameMenu("ProfileMenu", new Vector3(-0.5f, 1.25f, 0), "New Profile", "New Profile", "New Profile", "Back");
        screen.m_ProfileMenuButtons.transform.parent = menus.transform;

        // Delete buttons: their captions (the profile names) stay hidden, so each shows as its object's name.
        GameObject delete = SceneKit.MakeObject("DeleteMenu", menus.transform, new Vector3(2.2f, 1.25f, 0));
        // The GameMenu3D goes on the empty DeleteMenu object, and the loop then adds the buttons
        // as its children.
        screen.m_DeleteProfileButtons = delete.AddComponent<GameMenu3D>();
        // There is one delete button per profile slot, spaced 0.9 apart: local y values 0, -0.9
        // and -1.8 give world y values 1.25, 0.35 and -0.55.
        for (int i = 0; i < 3; i++)
        {
            // Each delete button carries both a Clickable3DObject from Button and a MainMenuButton
            // on the same object.
            Button("Delete " + (i + 1), string.Empty, delete.transform, new Vector3(0, -0.9f * i, 0), 1.2f).gameObject.AddComponent<MainMenuButton>();
        }

        // The prompt menu is created with no captions, and its question and Yes/No buttons are
        // then added as children. It is not placed under Menus.
        screen.m_DeleteConfirmationPrompt = SceneKit.GameMenu("DeletePrompt", Vector3.zero);
        Transform prompt = screen.m_DeleteConfirmationPrompt.transform;
        SceneKit.Caption("Question", "Delete this profile?", prompt, new Vector3(0, 0.8f, 0));
        SceneKit.MenuButton(prompt, "Yes", new Vector3(-1.7f, -0.2f, 0));
        SceneKit.MenuButton(prompt, "No", new Vector3(1.7f, -0.2f, 0));

        // The status is a 5-wide button whose caption starts as "Not signed in to Leaderboard".
        screen.m_LBSignInStatus = Button("SignInStatus", "Not signed in to Leaderboard", menus.transform, new Vector3(0, -2.15f, 0), 5f);

        TextInputBox box = new GameObject("TextInputBox").AddComponent<TextInputBox>();
        box.m_GUIStyle_TextBox = new GUIStyle();
        box.m_GUIStyle_Background = new GUIStyle();
        box.m_GUIContent_Button = new GUIContent();
        box.m_GUIContent_Background = new GUIContent("Enter a name for the new profile");
        // The control offset shifts the whole box by -120 on y. The text box is 300 by 40, and the
        // 150-by-40 buttons sit 80 below it.
        box.m_ControlOffset = new Vector2(0, -120);
        box.m_TextBoxOffset = new Rect(0, 0, 300, 40);
        box.m_ButtonOffset = new Rect(0, 80, 150, 40);
        // The captions come in order: OK first, then Cancel.
        box.m_ButtonCaptions = new[] { "OK", "Cancel" };
        // Carriage return, tab and newline are the characters to ignore in the typed name.
        box.m_IgnoredChracters = "\r\t\n";
        // The box is created disabled.
        box.enabled = false;
        screen.m_TextInputBox = box;

        // The dialog object is stored as built here, while LeaderboardScene passes the same
        // builder's result through SceneKit.MakePrefab.
        screen.m_LeaderBoardSignInPrefab = SignInDialog();
        SceneKit.AddAppGlobal();
    }

    // A flat width x 0.7 button (a Clickable3DObject) with its caption.
    public static Clickable3DObject Button(string name, string caption, Transform parent, Vector3 localPosition, float width)
    {
        // The face is 0.7 tall, taller than the 0.6 buttons in the help scene, and uses the same
        // blue.
        MeshRenderer face = SceneKit.Quad(name, parent, localPosition, width, 0.7f, SceneKit.BlankMaterial(new Color(0.2f, 0.3f, 0.6f)));
        SceneKit.Caption("Caption", caption, face.transform, new Vector3(0, 0, -0.05f)).characterSize = 0.07f;
        Clickable3DObject clickable = face.gameObject.AddComponent<Clickable3DObject>();
        clickable.m_CameraTag = string.Empty;
        return clickable;
    }

    // The leaderboard sign-in dialog (LeaderBoardSignIn hides itself at Start): member name and password
    // fields, Sign In, Join, Close, and its error message.
    public static LeaderBoardSignIn SignInDialog()
    {
        // The dialog root sits at z -1. Its full-view black background, at local z 0.5, ends up at
        // world z -0.5.
        GameObject go = SceneKit.MakeObject("LeaderBoardSignIn", null, new Vector3(0, 0, -1));
        SceneKit.Quad("Background", go.transform, new Vector3(0, 0, 0.5f), SceneKit.ViewWidth, SceneKit.ViewHeight, SceneKit.BlankMaterial(Color.black));
        LeaderBoardSignIn dialog = go.AddComponent<LeaderBoardSignIn>();
        dialog.m_CameraTag = string.Empty;
        dialog.m_Heading = SceneKit.Caption("Heading", "Leaderboard Sign In", go.transform, new Vector3(0, 2.05f, 0));
        dialog.m_Description = SceneKit.Caption("Description", string.Empty, go.transform, new Vector3(0, 1.35f, 0));
        dialog.m_Description.characterSize = 0.06f;
        dialog.m_GamertagButton = Button("Member Name", string.Empty, go.transform, new Vector3(0, 0.35f, 0), 3.2f);
        // The InputField goes on the button's own object, so the button face also serves as the
        // field.
        dialog.m_GamertagField = dialog.m_GamertagButton.gameObject.AddComponent<InputField>();
        dialog.m_PasswordButton = Button("Password", string.Empty, go.transform, new Vector3(0, -0.5f, 0), 3.2f);
        dialog.m_PasswordField = dialog.m_PasswordButton.gameObject.AddComponent<InputField>();
        // Password characters show as "*".
        dialog.m_PasswordField.m_PasswordChar = "*";
        dialog.m_OkButton = Button("Sign In", "Sign In", go.transform, new Vector3(-2.5f, -1.6f, 0), 2f);
        dialog.m_JoinButton = Button("Join", "Join", go.transform, new Vector3(0, -1.6f, 0), 2f);
        dialog.m_BackButton = Button("Close", "Close", go.transform, new Vector3(2.5f, -1.6f, 0), 2f);

        // The error panel sits 0.5 further along -z than the dialog's children. Its red 6-by-2.4
        // background is pushed 0.2 back, behind the caption and the Dismiss button.
        GameObject error = SceneKit.MakeObject("ErrorMessage", go.transform, new Vector3(0, 0, -0.5f));
        SceneKit.Quad("Background", error.transform, new Vector3(0, 0, 0.2f), 6f, 2.4f, SceneKit.BlankMaterial(Color.red));
        dialog.m_ErrorMessage = error.AddComponent<ErrorMessageDialog>();
        dialog.m_ErrorMessage.m_Caption = SceneKit.Caption("Caption", string.Empty, error.transform, new Vector3(0, 0.5f, 0));
        dialog.m_ErrorMessage.m_Caption.characterSize = 0.06f;
        dialog.m_ErrorMessage.m_ButtonOk = Button("Dismiss", "Dismiss", error.transform, new Vector3(0, -0.6f, 0), 2f);
        // The dialog object stays in the scene where it was built.
        return dialog;
    }
}
