// "PlayerAwards": the heading with how many awards are completed, the selected award (number, title,
// description, a green check when completed), Last / Next and Records.
using UnityEngine;

/// <summary>
/// Builds the awards screen. It creates one PlayerAwards component and fills it with empty captions
/// for the heading, number, title and description, a green 0.5-square check quad at the right end
/// of the title row, and the Last, Next and Records buttons.
/// </summary>
public static class PlayerAwardsScene
{
    public static void Build()
    {
        SceneKit.MakeCamera();
        PlayerAwards awards = new GameObject("PlayerAwards").AddComponent<PlayerAwards>();
        awards.m_Heading = SceneKit.Caption("Heading", string.Empty, null, new Vector3(0, 2.05f, 0));
        awards.m_Heading.characterSize = 0.07f;
        awards.m_AwardNumber = SceneKit.Caption("AwardNumber", string.Empty, null, new Vector3(-3.3f, 1.3f, 0));
        awards.m_AwardTitle = SceneKit.Caption("AwardTitle", string.Empty, null, new Vector3(0, 1.3f, 0));
        awards.m_GreenCheck = SceneKit.Quad("Check", null, new Vector3(3.3f, 1.3f, 0), 0.5f, 0.5f, SceneKit.BlankMaterial(new Color(0, 1, 0), "completed"));
        awards.m_AwardDescription = SceneKit.Caption("AwardDescription", string.Empty, null, new Vector3(0, 0.3f, 0));
        awards.m_AwardDescription.characterSize = 0.07f;
        // The buttons have no parent, so they sit at the scene root. Last and Next are mirrored at
        // x = ±2.2 on the same row, with Records centered below them.
        awards.m_Last = SceneKit.MenuButton(null, "Last", new Vector3(-2.2f, -1.0f, 0));
        awards.m_Next = SceneKit.MenuButton(null, "Next", new Vector3(2.2f, -1.0f, 0));
        awards.m_Records = SceneKit.MenuButton(null, "Records", new Vector3(0, -1.95f, 0));
        SceneKit.AddAppGlobal();
    }
}
