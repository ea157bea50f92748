// "PlayerRecords": the heading, one line a ProfileFields record ("description: value"), Awards and Back.
using UnityEngine;

/// <summary>
/// Builds the records screen. A PlayerRecords component gets an empty heading, one empty caption
/// per profile field stacked down the screen, and Awards and Back buttons.
/// </summary>
public static class PlayerRecordsScene
{
    public static void Build()
    {
        SceneKit.MakeCamera();
        PlayerRecords records = new GameObject("PlayerRecords").AddComponent<PlayerRecords>();
        records.m_Heading = SceneKit.Caption("Heading", string.Empty, null, new Vector3(0, 2.2f, 0));
        // The array has one caption for each ProfileFields value below LastEnum.
        records.m_Records = new TextMesh[(int)ProfileScreen.ProfileFields.LastEnum];
        for (int i = 0; i < records.m_Records.Length; i++)
        {
            // Each row is 0.2 lower than the one before: i = 0 sits at y 1.85, i = 1 at 1.65, and
            // i = 5 at 0.85.
            records.m_Records[i] = SceneKit.Caption("Record " + i, string.Empty, null, new Vector3(0, 1.85f - 0.2f * i, 0));
            records.m_Records[i].characterSize = 0.05f;
        }
        records.m_Awards = SceneKit.MenuButton(null, "Awards", new Vector3(-1.8f, -1.95f, 0));
        records.m_Back = SceneKit.MenuButton(null, "Back", new Vector3(1.8f, -1.95f, 0));
        SceneKit.AddAppGlobal();
    }
}
