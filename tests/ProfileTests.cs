/*
 * Tests that drive the profile flow (Profiles, GameType, Difficulty, ProfileOptions,
 * PlayerRecords, PlayerAwards) through player commands. StartAtProfiles opens a session on a data
 * folder, reloads the profile list and clicks Start Game. TypeName fills in and confirms the New
 * Profile box, and GoToProfileOptions walks the three choice screens, checking each scene. Some
 * tests write records or awards straight through ProfileScreen's static methods and SaveProfiles,
 * then check that the screens show them. Tests that pass the same folder to a second
 * StartAtProfiles check what survives a restart.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Start Game → Profiles → GameType → Difficulty → ProfileOptions, with PlayerRecords and PlayerAwards, driven
// through the player's scenes as a user would.
public class ProfileTests
{
    /// <summary>
    /// Each call returns a new random temp path, so profiles created by one test never appear in
    /// another.
    /// </summary>
    private static string NewDataFolder()
    {
        return Path.Combine(Path.GetTempPath(), "nyn-test-" + Path.GetRandomFileName());
    }

    // A run of the player on data; the profiles are read from disk as a new process would (the scripts'
    // statics outlive EngineLoop.Reset). Ends on the Profiles screen.
    private static PlayerSession StartAtProfiles(string data)
    {
        EngineLoop.Reset();
        PlayerSession player = new PlayerSession(data);
        // The reload comes after the session is created on data. The Profiles screen then shows
        // that folder's profiles, not the static list left over from an earlier test.
        ProfileScreen.LoadProfiles(true);
        player.Run("wait 6");
        player.Run("click Start Game");
        Assert.Equal("Profiles", EngineLoop.LoadedScene);
        return player;
    }

    private static string[] Screen(PlayerSession player)
    {
        return player.Run("screen").Replace("\r", "").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
    }

    /// <summary>
    /// For an empty name no type command is sent, so OK is pressed on an empty box. The empty-name
    /// case of RefusedNamesKeepTheBoxUp relies on this.
    /// </summary>
    private static void TypeName(PlayerSession player, string name)
    {
        player.Run("click New Profile");
        if (name.Length > 0)
        {
            player.Run("type " + name);
        }
        player.Run("click OK");
    }

    private static void GoToProfileOptions(PlayerSession player, string profile, string gameType, string difficulty)
    {
        // The scene is asserted after each click, so a wrong turn fails at the step that caused it
        // and not later on ProfileOptions.
        player.Run("click " + profile);
        Assert.Equal("GameType", EngineLoop.LoadedScene);
        player.Run("click " + gameType);
        Assert.Equal("Difficulty", EngineLoop.LoadedScene);
        player.Run("click " + difficulty);
        Assert.Equal("ProfileOptions", EngineLoop.LoadedScene);
    }

    [Fact]
    public void CreateProfilesByName()
    {
        PlayerSession player = StartAtProfiles(NewDataFolder());
        // A fresh folder shows three empty slots. Each created profile takes one slot, and its
        // name and a numbered Delete button replace one New Profile line.
        Assert.Equal(3, Screen(player).Count(line => line == "[*] New Profile"));
        Assert.Contains("[*] Back", Screen(player));
        Assert.DoesNotContain("[*] Delete 1", Screen(player));

        player.Run("click New Profile");
        string[] box = Screen(player);
        Assert.Contains("    Enter a name for the new profile", box);
        Assert.Contains("[*] []", box);
        Assert.DoesNotContain("[*] New Profile", box);

        player.Run("type Alice");
        player.Run("click OK");
        string[] screen = Screen(player);
        Assert.Contains("[*] Alice", screen);
        Assert.Contains("[*] Delete 1", screen);
        Assert.Equal(2, screen.Count(line => line == "[*] New Profile"));

        // A second "Alice" is refused. The box stays up with the message, and the typed name is
        // shown in brackets. Cancel leaves the slot count at 2.
        TypeName(player, "Alice");
        screen = Screen(player);
        Assert.Contains("    Profile Exists.  Enter a Different Name.", screen);
        Assert.Contains("[*] [Alice]", screen);
        player.Run("click Cancel");
        Assert.Equal(2, Screen(player).Count(line => line == "[*] New Profile"));

        TypeName(player, "Bob");
        TypeName(player, "Carol Ann");
        screen = Screen(player);
        // The filter keeps only pressable lines and drops any that mention Leaderboard, so the
        // comparison covers just the three slots, in order, and Back. Delete numbers follow slot
        // order: 1, 2, 3.
        Assert.Equal(new[] { "[*] Alice", "[*] Delete 1", "[*] Bob", "[*] Delete 2", "[*] Carol Ann", "[*] Delete 3", "[*] Back" },
            screen.Where(line => line.StartsWith("[*] ") && !line.Contains("Leaderboard")).ToArray());
        // With all three slots used, no New Profile line remains.
        Assert.DoesNotContain("[*] New Profile", screen);
        player.Run("click Back");
        Assert.Equal("Splash", EngineLoop.LoadedScene);
    }

    [Theory]
    [InlineData("")]
    [InlineData("new profile")]
    [InlineData("New Profile")]
    [InlineData("a<b")]
    [InlineData("b>a")]
    public void RefusedNamesKeepTheBoxUp(string name)
    {
        PlayerSession player = StartAtProfiles(NewDataFolder());
        TypeName(player, name);
        string[] screen = Screen(player);
        Assert.Contains("[*] [" + name + "]", screen);
        // An empty name brings back the first prompt, while the other cases ("new profile" in
        // either case, and names containing < or >) show the invalid-name message. GetProfile
        // returning null confirms that nothing was stored.
        Assert.Contains(name.Length == 0 ? "    Enter a name for the new profile" : "    Invalid Name.  Enter a Different Name.", screen);
        Assert.Null(ProfileScreen.GetProfile(name));

        player.Run("click Cancel");
        screen = Screen(player);
        Assert.Equal(3, screen.Count(line => line == "[*] New Profile"));
        // Cancel closes the box, so its OK button is gone and all three slots are free again.
        Assert.DoesNotContain("[*] OK", screen);
    }

    [Fact]
    public void DeleteAProfileAfterAskingYesOrNo()
    {
        PlayerSession player = StartAtProfiles(NewDataFolder());
        TypeName(player, "Alice");
        TypeName(player, "Bob");

        // The confirmation replaces the slot list, so Alice's line is hidden while Yes and No are
        // up.
        player.Run("click Delete 1");
        string[] screen = Screen(player);
        Assert.Contains("    Delete this profile?", screen);
        Assert.Contains("[*] Yes", screen);
        Assert.Contains("[*] No", screen);
        Assert.DoesNotContain("[*] Alice", screen);

        player.Run("click No");
        screen = Screen(player);
        Assert.Contains("[*] Alice", screen);
        Assert.Contains("[*] Bob", screen);
        // Only two profiles exist, so there is no third Delete button.
        Assert.DoesNotContain("[*] Delete 3", screen);
        Assert.DoesNotContain("    Delete this profile?", screen);

        player.Run("click Delete 1");
        player.Run("click Yes");
        screen = Screen(player);
        Assert.DoesNotContain("[*] Alice", screen);
        Assert.Contains("[*] Bob", screen);
        // After Alice is removed, Bob moves up into slot 1. The screen then has Delete 1 but no
        // Delete 2, and two New Profile slots.
        Assert.Contains("[*] Delete 1", screen);
        Assert.DoesNotContain("[*] Delete 2", screen);
        Assert.Equal(2, screen.Count(line => line == "[*] New Profile"));
        Assert.Null(ProfileScreen.GetProfile("Alice"));
    }

    [Fact]
    public void PickAProfileGameTypeAndDifficulty()
    {
        PlayerSession player = StartAtProfiles(NewDataFolder());
        TypeName(player, "Alice");

        player.Run("click Alice");
        string[] screen = Screen(player);
        Assert.Equal("GameType", screen[0]);
        Assert.Contains("[*] Classic", screen);
        Assert.Contains("[*] Elimination", screen);
        player.Run("click Back");
        Assert.Equal("Profiles", EngineLoop.LoadedScene);

        player.Run("click Alice");
        player.Run("click Elimination");
        screen = Screen(player);
        Assert.Equal("Difficulty", screen[0]);
        foreach (string caption in new[] { "Newbie", "Easy", "Normal", "Hard", "Back" })
        {
            Assert.Contains("[*] " + caption, screen);
        }
        player.Run("click Back");
        Assert.Equal("GameType", EngineLoop.LoadedScene);

        player.Run("click Elimination");
        player.Run("click Hard");
        screen = Screen(player);
        Assert.Equal("ProfileOptions", screen[0]);
        // The ProfileOptions header joins profile, game type and difficulty with " - ".
        Assert.Contains("    Alice - Elimination - Hard", screen);
        foreach (string caption in new[] { "Begin Match", "View Record", "Change Difficulty", "Back" })
        {
            Assert.Contains("[*] " + caption, screen);
        }

        // Change Difficulty goes back only to Difficulty. Picking a level returns to
        // ProfileOptions, and the header reflects the new choice.
        player.Run("click Change Difficulty");
        Assert.Equal("Difficulty", EngineLoop.LoadedScene);
        player.Run("click Newbie");
        Assert.Contains("    Alice - Elimination - Newbie", Screen(player));

        // Back from ProfileOptions skips GameType and Difficulty and lands on Profiles.
        player.Run("click Back");
        Assert.Equal("Profiles", EngineLoop.LoadedScene);
        player.Run("click Alice");
        player.Run("click Classic");
        player.Run("click Normal");
        Assert.Contains("    Alice - Classic - Normal", Screen(player));
    }

    [Fact]
    public void ProfilesSurviveARestart()
    {
        string data = NewDataFolder();
        PlayerSession player = StartAtProfiles(data);
        TypeName(player, "Alice");
        TypeName(player, "Bob");
        player.Run("quit");
        Assert.True(player.Ended);
        // The prefs file on disk does not hold the name as plain text, yet the second session
        // below lists both profiles.
        Assert.DoesNotContain("Alice", File.ReadAllText(Path.Combine(data, "PlayerPrefs.txt")));

        player = StartAtProfiles(data);
        string[] screen = Screen(player);
        Assert.Contains("[*] Alice", screen);
        Assert.Contains("[*] Bob", screen);
        // Two restored profiles leave one free slot.
        Assert.Equal(1, screen.Count(line => line == "[*] New Profile"));
    }

    [Fact]
    public void SavedProfilesReadBackThroughDecryption()
    {
        EngineLoop.Reset();
        new PlayerSession(NewDataFolder());
        ProfileScreen.LoadProfiles(true);
        // This test calls ProfileScreen directly with no scenes. Creation succeeds once and then
        // refuses both the duplicate and the empty name.
        Assert.True(ProfileScreen.CreateNewProfile("Zed"));
        Assert.False(ProfileScreen.CreateNewProfile("Zed"));
        Assert.False(ProfileScreen.CreateNewProfile(string.Empty));

        // The raw stored value does not start like XML, but Prefs_ReadString returns XML that
        // carries the profile's ScreenName attribute.
        Assert.False(PlayerPrefs.GetString("PlayerProfiles").StartsWith("<"));
        Assert.Contains("ScreenName=\"Zed\"", SharedCode.Prefs_ReadString("PlayerProfiles"));

        // GetRecords takes only a name, so these statics choose which game type and difficulty the
        // records are read and written for.
        ProfileScreen.mGameType = ProfileScreen.GameType.Classic;
        ProfileScreen.mDifficulty = ProfileScreen.Difficulty.Hard;
        System.Xml.XmlNode records;
        Assert.True(ProfileScreen.GetRecords("Zed", out records));
        ProfileScreen.SetAttributeValue(ref records, "Matches_Won", "7");
        ProfileScreen.SaveProfiles();

        ProfileScreen.LoadProfiles(true);
        // Cached values are cleared after the reload so GetRecordsValue reads the reloaded
        // profile, not values kept from before the save. The "7" written above must come back.
        ProfileScreen.ClearCachedValues();
        Assert.NotNull(ProfileScreen.GetProfile("Zed"));
        Assert.Equal("7", ProfileScreen.GetRecordsValue("Zed", ProfileScreen.ProfileFields.Matches_Won, true));
    }

    [Fact]
    public void ViewRecordAndAwards()
    {
        PlayerSession player = StartAtProfiles(NewDataFolder());
        TypeName(player, "Alice");
        GoToProfileOptions(player, "Alice", "Classic", "Normal");

        player.Run("click View Record");
        string[] screen = Screen(player);
        Assert.Equal("PlayerRecords", screen[0]);
        Assert.Contains("    Classic - Normal - Records: Alice", screen);
        // Every field from 0 up to LastEnum − 1 must appear with its description and a value of 0
        // on a new profile, and no field may be described as Undefined.
        for (int i = 0; i < (int)ProfileScreen.ProfileFields.LastEnum; i++)
        {
            Assert.Contains("    " + ProfileScreen.GetProfileFieldDescription((ProfileScreen.ProfileFields)i) + ": 0", screen);
        }
        Assert.DoesNotContain(screen, line => line.Contains("Undefined"));
        player.Run("click Back");
        Assert.Equal("ProfileOptions", EngineLoop.LoadedScene);

        // What a finished match leaves in the profile (SummaryScreen3D saves it).
        System.Xml.XmlNode records;
        // These values are written while ProfileOptions is open, and the next View Record shows
        // them. Fields that were not written still read 0.
        ProfileScreen.GetRecords("Alice", out records);
        ProfileScreen.SetAttributeValue(ref records, "Matches_Played", "2");
        ProfileScreen.SetAttributeValue(ref records, "Rounds_Won", "5");
        ProfileScreen.SaveProfiles();

        player.Run("click View Record");
        screen = Screen(player);
        Assert.Contains("    Matches Played: 2", screen);
        Assert.Contains("    Rounds Won: 5", screen);
        Assert.Contains("    Matches Won: 0", screen);

        player.Run("click Awards");
        screen = Screen(player);
        Assert.Equal("PlayerAwards", screen[0]);
        // The header counts completed awards out of 14. Page 1 shows Next but no Last, and Last
        // moves back a page.
        Assert.Contains("    Classic - Normal - Awards: Alice   ( 0 of 14 )", screen);
        Assert.Contains("    Drawless Round", screen);
        Assert.Contains("[*] Next", screen);
        Assert.DoesNotContain("[*] Last", screen);
        Assert.DoesNotContain("    (completed)", screen);

        player.Run("click Next");
        screen = Screen(player);
        Assert.Contains("    Drawless Match", screen);
        Assert.Contains("    2", screen);
        Assert.Contains("[*] Last", screen);
        player.Run("click Last");
        Assert.Contains("    Drawless Round", Screen(player));
        // After Last returns to page 1, 13 Next clicks reach page 14, the final award, where Next
        // is no longer shown.
        for (int i = 0; i < 13; i++)
        {
            player.Run("click Next");
        }
        screen = Screen(player);
        Assert.Contains("    TwoImpossible", screen);
        Assert.DoesNotContain("[*] Next", screen);

        player.Run("click Records");
        Assert.Equal("PlayerRecords", EngineLoop.LoadedScene);
        player.Run("click Back");
        Assert.Equal("ProfileOptions", EngineLoop.LoadedScene);
    }

    // The award pop-up of a match (AwardsBox: a panel with header, body and description captions).
    private static AwardsBox AddAwardsBox()
    {
        GameObject go = new GameObject("AwardsBox");
        go.AddComponent<MeshRenderer>();
        TextMesh[] texts = new TextMesh[3];
        for (int i = 0; i < texts.Length; i++)
        {
            GameObject text = new GameObject("Text " + i);
            text.transform.parent = go.transform;
            text.transform.localPosition = new Vector3(0, -0.5f * i, -0.1f);
            texts[i] = text.AddComponent<TextMesh>();
        }
        AwardsBox box = go.AddComponent<AwardsBox>();
        box.m_TextMesh_Header = texts[0];
        box.m_TextMesh_Body = texts[1];
        box.m_TextMesh_Description = texts[2];
        return box;
    }

    [Fact]
    public void CompletedAwardIsStoredForTheGameTypeAndDifficultyAndPopsUp()
    {
        string data = NewDataFolder();
        PlayerSession player = StartAtProfiles(data);
        TypeName(player, "Alice");
        GoToProfileOptions(player, "Alice", "Classic", "Hard");

        AwardsBox box = AddAwardsBox();
        // One short wait lets a frame pass with the new box in the scene before any award is set.
        player.Run("wait 0.1");
        // Only the Player_Bottom completion is stored against the profile. The assertions below
        // find Drawless_Round completed and Drawless_Match not completed.
        ProfileScreen.SetAwardsCompleted(Globals.CardPosition.Player_Top, ProfileScreen.Awards.Drawless_Match);
        ProfileScreen.SetAwardsCompleted(Globals.CardPosition.Player_Bottom, ProfileScreen.Awards.Drawless_Round);
        player.Run("wait 0.5");
        Assert.Equal("Drawless Round", box.m_TextMesh_Body.text);
        Assert.Equal("Win a round without drawing a single card", box.m_TextMesh_Description.text);
        Assert.True(ProfileScreen.GetAwardCompleted("Alice", ProfileScreen.Awards.Drawless_Round, true));
        Assert.False(ProfileScreen.GetAwardCompleted("Alice", ProfileScreen.Awards.Drawless_Match, true));
        // Five seconds let the first pop-up run its course before the repeat call.
        player.Run("wait 5");

        // Already completed: stored once, no second pop-up.
        ProfileScreen.SetAwardsCompleted(Globals.CardPosition.Player_Bottom, ProfileScreen.Awards.Drawless_Round);
        player.Run("wait 0.5");
        // A repeat of an award that is already completed shows nothing, so the body caption's
        // renderer stays off.
        Assert.False(box.m_TextMesh_Body.GetComponent<Renderer>().enabled);
        player.Run("quit");

        player = StartAtProfiles(data);
        GoToProfileOptions(player, "Alice", "Classic", "Hard");
        player.Run("click View Record");
        player.Run("click Awards");
        string[] screen = Screen(player);
        // After the restart, Classic - Hard counts 1 of 14, while Classic - Easy below counts 0.
        // This shows awards are kept separately for each game type and difficulty.
        Assert.Contains("    Classic - Hard - Awards: Alice   ( 1 of 14 )", screen);
        Assert.Contains("    (completed)", screen);

        player.Run("click Records");
        player.Run("click Back");
        player.Run("click Change Difficulty");
        player.Run("click Easy");
        player.Run("click View Record");
        player.Run("click Awards");
        screen = Screen(player);
        Assert.Contains("    Classic - Easy - Awards: Alice   ( 0 of 14 )", screen);
        Assert.DoesNotContain("    (completed)", screen);
    }

    [Fact]
    public void BeginMatchShowsTheLoadingScreenAndLoadsGamePlay()
    {
        PlayerSession player = StartAtProfiles(NewDataFolder());
        TypeName(player, "Alice");
        GoToProfileOptions(player, "Alice", "Classic", "Normal");

        string said = player.Run("click Begin Match");
        string[] screen = Screen(player);
        Assert.Contains(screen, line => line.StartsWith("    Loading"));
        Assert.DoesNotContain("[*] Begin Match", screen);
        // Either outcome passes: GamePlay is loaded, or the click output reports that the scene is
        // not built. In both cases the loading text has already replaced Begin Match.
        Assert.True(EngineLoop.LoadedScene == "GamePlay" || said.Contains("Scene 'GamePlay' is not built"));
    }
}
