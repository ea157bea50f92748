// "ProfileOptions": the heading "<profile> - <game type> - <difficulty>" over Begin Match / View Record /
// Change Difficulty / Back.
using UnityEngine;

public static class ProfileOptionsScene
{
    public static void Build()
    {
        SceneKit.MakeCamera();
        ProfileOptions options = new GameObject("ProfileOptions").AddComponent<ProfileOptions>();
        options.m_Heading = SceneKit.Caption("Heading", string.Empty, null, new Vector3(0, 1.95f, 0));
        options.m_GameMenu3D = SceneKit.GameMenu("GameMenu3D", new Vector3(0, 1.05f, 0), "Begin Match", "View Record", "Change Difficulty", "Back");
        SceneKit.AddAppGlobal();
    }
}
