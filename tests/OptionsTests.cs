/*
 * Tests that drive the player with text commands (wait, click, key, screen, quit) and then check
 * the loaded scene, the lines of the screen dump, button colours and which audio sources are
 * playing. Every test begins in StartAtGameOptions, which resets the engine loop and the static
 * options state, opens a session on a data folder and clicks from the main menu to GameOptions. In
 * the screen dump, lines beginning "[*] " name things click can press, and lines indented four
 * spaces are plain text. The sound test reuses one data folder across two sessions, so the second
 * run has to read what the first one saved.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Main menu → Help & Options (GameOptions) → How To Play (Help), Credits, Audio (SoundOptions), driven through the
// player's scenes as a user would.
public class OptionsTests
{
    /// <summary>
    /// Each call returns a new random path under the temp folder, so every test starts on its own
    /// prefs and no test sees another's saved options.
    /// </summary>
    private static string NewDataFolder()
    {
        return Path.Combine(Path.GetTempPath(), "nyn-test-" + Path.GetRandomFileName());
    }

    // A run of the player on data, its options read from disk as a new process would (the scripts' statics
    // outlive EngineLoop.Reset). Ends on the GameOptions screen.
    private static PlayerSession StartAtGameOptions(string data)
    {
        EngineLoop.Reset();
        // The field is private, so reflection is used to reach it. Setting it to false makes
        // GameOptions load again from the new data folder. Without this, the flag left at true by
        // an earlier test in the same process would keep that test's in-memory options.
        typeof(SharedCode.GameOptions).GetField("mLoaded", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        // Every session starts from sound on, so the off state seen after a restart can only come
        // from what was read off disk.
        SharedCode.GameOptions.mSoundOn = true;
        PlayerSession player = new PlayerSession(data);
        // Six seconds carry the run past the Logo scene onto the Splash main menu, where Help &
        // Options can be clicked.
        player.Run("wait 6");
        player.Run("click Help & Options");
        Assert.Equal("GameOptions", EngineLoop.LoadedScene);
        return player;
    }

    private static string[] Screen(PlayerSession player)
    {
        // Removing \r keeps Windows line endings from leaving a trailing character that would
        // break exact line matches. Dropping empty entries makes index 0 the first non-blank line,
        // which the tests expect to be the scene name.
        return player.Run("screen").Replace("\r", "").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
    }

    private static Color ButtonColor(string name)
    {
        // GameObject.Find returns null for a missing name, so a misspelt button fails here with a
        // NullReferenceException rather than an assertion.
        return GameObject.Find(name).GetComponent<Renderer>().material.color;
    }

    [Fact]
    public void HowToPlayTurnsThePages()
    {
        PlayerSession player = StartAtGameOptions(NewDataFolder());
        player.Run("click How To Play");
        string[] screen = Screen(player);
        Assert.Equal("Help", screen[0]);
        Assert.Contains("    High Carding For Dealer", screen);
        Assert.Contains("    1 / 19", screen);
        Assert.Contains("    (tutorial picture 1)", screen);
        TutorialBox box = TutorialBox.mTutorialBox;
        // On page 1 Previous shows the disabled colour and Next the enabled one. This tells us the
        // box sets each button's colour by its position in the pages.
        Assert.Equal(box.m_NavButtonDisabled, ButtonColor("Previous Button"));
        Assert.Equal(box.m_NavButtonEnabled, ButtonColor("Next Button"));

        player.Run("click Next");
        screen = Screen(player);
        Assert.Contains("    High Carding (Continued)", screen);
        Assert.Contains("    2 / 19", screen);
        Assert.Contains("    (tutorial picture 2)", screen);
        Assert.DoesNotContain("    (tutorial picture 1)", screen);
        Assert.Equal(box.m_NavButtonEnabled, ButtonColor("Previous Button"));

        // Page 2 plus 18 clicks would be page 20, but the 19th page is the last. The 17th click
        // reaches 19 / 19, and the 18th presses a disabled Next and leaves the page unchanged.
        for (int i = 0; i < 18; i++)
        {
            player.Run("click Next");
        }
        screen = Screen(player);
        Assert.Contains("    19 / 19", screen);
        Assert.Contains("    Twos", screen);
        Assert.Equal(box.m_NavButtonDisabled, ButtonColor("Next Button"));

        player.Run("click Previous");
        screen = Screen(player);
        Assert.Contains("    18 / 19", screen);
        Assert.Contains("    Fours", screen);

        player.Run("click Back");
        Assert.Equal("GameOptions", EngineLoop.LoadedScene);
    }

    [Fact]
    public void CreditsShowAndLinksPrintTheirAddresses()
    {
        PlayerSession player = StartAtGameOptions(NewDataFolder());
        player.Run("click Credits");
        string[] screen = Screen(player);
        Assert.Equal("Credits", screen[0]);
        Assert.Contains("    Nuke Your Neighbor ver " + AppGlobal.mVersion, screen);
        Assert.Contains("    Morgan Reed", screen);
        Assert.Contains("    Alex Rowan", screen);
        Assert.Contains("[*] www.Brightfield.example", screen);
        Assert.Contains("[*] www.AlexRowanMusic.example", screen);

        // A link click does not change scene. The player's output reports the OpenURL call, so the
        // test checks that text.
        Assert.Contains("OpenURL: http://www.brightfield.example", player.Run("click www.Brightfield.example"));
        Assert.Contains("OpenURL: http://www.AlexRowanMusic.example", player.Run("click www.AlexRowanMusic.example"));
        Assert.Equal("Credits", EngineLoop.LoadedScene);

        player.Run("click Back");
        Assert.Equal("GameOptions", EngineLoop.LoadedScene);
    }

    [Fact]
    public void SoundSwitchHoldsAfterARestart()
    {
        string data = NewDataFolder();
        PlayerSession player = StartAtGameOptions(data);
        player.Run("click Audio");
        Assert.Equal("SoundOptions", EngineLoop.LoadedScene);
        Assert.Contains("[*] Sound Effects (on)", Screen(player));
        // Three toggles go on → off → on → off, so the session quits with sound off.
        player.Run("click Sound Effects");
        Assert.Contains("[*] Sound Effects (off)", Screen(player));
        player.Run("click Sound Effects");
        Assert.Contains("[*] Sound Effects (on)", Screen(player));
        player.Run("click Sound Effects");
        Assert.Contains("[*] Sound Effects (off)", Screen(player));
        player.Run("quit");
        Assert.True(player.Ended);

        // This second session reuses the same folder. mSoundOn is forced back to true in
        // StartAtGameOptions, so the silent music here shows the off setting was reloaded from
        // disk. Switching it on again starts the music at once.
        player = StartAtGameOptions(data);
        AudioSource music = MusicController.mSelf.GetComponent<AudioSource>();
        Assert.False(music.isPlaying);
        player.Run("click Audio");
        Assert.Contains("[*] Sound Effects (off)", Screen(player));
        player.Run("click Sound Effects");
        Assert.True(music.isPlaying);
        player.Run("click Back");
        Assert.Equal("GameOptions", EngineLoop.LoadedScene);
    }

    [Fact]
    public void WithSoundOffNothingPlays()
    {
        PlayerSession player = StartAtGameOptions(NewDataFolder());
        AudioSource music = MusicController.mSelf.GetComponent<AudioSource>();
        // A fresh folder starts with sound on, so the music is already playing when GameOptions
        // opens.
        Assert.True(music.isPlaying);

        player.Run("click Audio");
        player.Run("click Sound Effects");
        Assert.False(music.isPlaying);
        player.Run("click Back");
        player.Run("click Credits");
        player.Run("click www.Brightfield.example");
        player.Run("click Back");
        Assert.Equal("GameOptions", EngineLoop.LoadedScene);
        // After scene changes and a link click made while sound was off, every AudioSource on
        // every object in the engine loop must be silent, not just the music.
        Assert.DoesNotContain(EngineLoop.AllGameObjects().SelectMany(go => go.GetComponents<AudioSource>()), source => source.isPlaying);

        player.Run("click Audio");
        player.Run("click Sound Effects");
        Assert.True(music.isPlaying);
    }

    [Fact]
    public void BackFromGameOptionsReturnsToTheMainMenu()
    {
        PlayerSession player = StartAtGameOptions(NewDataFolder());
        // Exact array equality fixes both the order and the count of the lines, so any added or
        // reordered entry fails this test.
        Assert.Equal(new[] { "GameOptions", "[*] How To Play", "[*] Credits", "[*] Audio", "[*] Back" }, Screen(player));
        player.Run("click Back");
        Assert.Equal("Splash", EngineLoop.LoadedScene);
        Assert.Contains("[*] Help & Options", Screen(player));
    }

    [Fact]
    public void TheBackKeyTakesTheScreenBack()
    {
        PlayerSession player = StartAtGameOptions(NewDataFolder());
        player.Run("click Audio");
        player.Run("key Escape");
        Assert.Equal("GameOptions", EngineLoop.LoadedScene);
        player.Run("key Escape");
        Assert.Equal("Splash", EngineLoop.LoadedScene);
        // Only a screen's Back button answers the key: on the main menu it neither quits nor moves.
        player.Run("key Escape");
        Assert.Equal("Splash", EngineLoop.LoadedScene);
        Assert.False(player.Ended);
    }
}
