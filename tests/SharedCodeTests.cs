/*
 * Checks game helpers against fixed inputs and known results, several of them through PlayerPrefs.
 * PlayerPrefs, the LeaderBoardStats array, Player.mAwardStats and IconFrame's private frame list
 * are all static, so they are shared by every test. Each test that touches one sets it up first
 * and restores it in a finally block. Prefs tests call NewPrefs, write, then Reload before
 * reading, so the value they check has gone through the saved file.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using UnityEngine;
using Xunit;

// The game's own rules in SharedCode, Encryption, PlayingCard's atlas and Player's award counters.
public class SharedCodeTests
{
    // Fresh PlayerPrefs in an empty data folder.
    private static void NewPrefs()
    {
        EngineLoop.Reset();
        // A random folder name gives each call a folder no earlier test has written, so every key
        // starts out missing.
        EngineLoop.DataFolder = Path.Combine(Path.GetTempPath(), "nyn-test-" + Path.GetRandomFileName());
    }

    // Saves PlayerPrefs and forgets them, so the next read comes from the file as after a restart.
    private static void Reload()
    {
        // Save must run before Reset, or the values written only in memory would be dropped and
        // the next read would find nothing.
        PlayerPrefs.Save();
        EngineLoop.Reset();
    }

    [Theory]
    [InlineData("Nuke your neighbor now", 8, "Nuke \nyour \nneighbor \nnow ")]   // wraps before the word that fills the line
    [InlineData("Game\nOver now", 4, "Game\nOver \nnow ")]                        // a word's own line break is not doubled
    public void FormatCaptionBreaksLines(string caption, int maxCharsPerLine, string expected)
    {
        // Every word comes out with a trailing space, which is why each expected string ends in a
        // space.
        Assert.Equal(expected, SharedCode.FormatCaption(caption, maxCharsPerLine));
    }

    /// <summary>
    /// Only the signs -1, 0 and 1 are expected, so a v1 older than v2 gives -1.
    /// </summary>
    [Theory]
    [InlineData("1.0.4", "1.0.4", 0)]
    [InlineData("1.0.4", "1.0.10", -1)]   // parts compare as numbers, not text
    [InlineData("1.1", "1.0.9", 1)]       // the first differing part decides
    [InlineData("1.0", "1.0.0", 0)]       // missing parts count as 0
    [InlineData(null, "1.0.4", 0)]        // no version known: never "newer"
    public void CompareVersionOrdersByNumericParts(string v1, string v2, int expected)
    {
        Assert.Equal(expected, SharedCode.CompareVersion(v1, v2));
    }

    [Fact]
    public void CreateSerialEncodesTheReversedCharacterSum()
    {
        // 'a'+'b'+'c' = 294; digits reversed, each as its character code then itself: "52"+"4", "57"+"9", "50"+"2".
        Assert.Equal("524579502", SharedCode.CreateSerial("abc"));
    }

    [Fact]
    public void LeaderBoardStatsKeepTheFastestTimeAndSurviveAReload()
    {
        NewPrefs();
        // Clears stats left in memory by earlier tests, so only the values set below count.
        SharedCode.LeaderBoardStats.ResetArray();
        try
        {
            SharedCode.LeaderBoardStats.SetValue(SharedCode.LeaderBoardStats.StatsType.Fastest_Last_Card_Normal, 4f);
            SharedCode.LeaderBoardStats.SetValue(SharedCode.LeaderBoardStats.StatsType.Fastest_Last_Card_Normal, 2.345f);
            // 3 is slower than the 2.345 already kept, so it is ignored; the order 4, 2.345, 3
            // shows that the smallest value wins, not the last one.
            SharedCode.LeaderBoardStats.SetValue(SharedCode.LeaderBoardStats.StatsType.Fastest_Last_Card_Normal, 3f);
            SharedCode.LeaderBoardStats.SetValue(SharedCode.LeaderBoardStats.StatsType.Jokers_Played, 2f);
            // Adds to the stored 2, giving 3.
            SharedCode.LeaderBoardStats.IncrementValue(SharedCode.LeaderBoardStats.StatsType.Jokers_Played, 1f);
            SharedCode.LeaderBoardStats.SaveToDisk();
            // Memory and the prefs cache are both cleared, so Initialize can only get the values
            // back from the saved file.
            SharedCode.LeaderBoardStats.ResetArray();
            Reload();
            SharedCode.LeaderBoardStats.Initialize();

            // Fastest times are kept in seconds and reported in milliseconds.
            Assert.Equal(2345, SharedCode.LeaderBoardStats.GetValue(SharedCode.LeaderBoardStats.StatsType.Fastest_Last_Card_Normal));
            Assert.Equal(3, SharedCode.LeaderBoardStats.GetValue(SharedCode.LeaderBoardStats.StatsType.Jokers_Played));
            // A stat that was never set loads as 0.
            Assert.Equal(0, SharedCode.LeaderBoardStats.GetValue(SharedCode.LeaderBoardStats.StatsType.Twos_Played));
        }
        finally
        {
            // Zeroes the static stats so later tests start clean.
            SharedCode.LeaderBoardStats.ResetArray();
        }
    }

    [Fact]
    public void TransmittedStatsCountOnlyInTheCombinedValue()
    {
        SharedCode.LeaderBoardStats.ResetArray();
        try
        {
            SharedCode.LeaderBoardStats.SetValue(SharedCode.LeaderBoardStats.StatsType.Jokers_Played, 2f);
            // The transmitted value is held apart from the local one.
            SharedCode.LeaderBoardStats.SetTransmittedValue(SharedCode.LeaderBoardStats.StatsType.Jokers_Played, 5f);
            Assert.Equal(2, SharedCode.LeaderBoardStats.GetValue(SharedCode.LeaderBoardStats.StatsType.Jokers_Played));
            // Passing true adds the transmitted value: 2 + 5 = 7.
            Assert.Equal(7, SharedCode.LeaderBoardStats.GetValue(SharedCode.LeaderBoardStats.StatsType.Jokers_Played, true));
        }
        finally
        {
            // The transmitted value is zeroed on its own here, before ResetArray, so it cannot
            // carry into other tests.
            SharedCode.LeaderBoardStats.SetTransmittedValue(SharedCode.LeaderBoardStats.StatsType.Jokers_Played, 0f);
            SharedCode.LeaderBoardStats.ResetArray();
        }
    }

    [Fact]
    public void RotateAxisTowardsPositionTurnsTheTransform()
    {
        NewPrefs();
        // A new transform starts at the origin with no rotation, so straight up lies 90 degrees
        // away about Z.
        Transform source = new GameObject("Pointer").transform;
        // The target straight up is at 90 degrees about Z: a step of 30 turns the transform 30 and leaves -60.
        Assert.Equal(-60f, SharedCode.RotateAxisTowardsPosition(SharedCode.Axis.Z, source, Vector3.up, 30f, 1f), 3);
        // The transform turned by exactly the 30-degree step.
        Assert.Equal(30f, source.eulerAngles.z, 3);
    }

    [Theory]
    [InlineData("<Profiles><Profile ScreenName=\"Zoë\">1\t2\n3</Profile></Profiles>")]
    [InlineData("")]
    public void PrefsStringsAreStoredEncryptedAndReadBack(string value)
    {
        NewPrefs();
        SharedCode.Prefs_WriteString("Key", value);
        string stored = PlayerPrefs.GetString("Key");
        // The raw stored text lacks the plain attribute name, so the value is not kept readable.
        Assert.DoesNotContain("ScreenName", stored);
        // An empty value is stored empty, and a non-empty value is never stored empty.
        Assert.Equal(value.Length == 0, stored.Length == 0);
        Reload();
        // After the reload, the value is read from the file and decoded exactly, including the
        // tab, the newline and the non-ASCII letter.
        Assert.Equal(value, SharedCode.Prefs_ReadString("Key"));
    }

    [Theory]
    [InlineData(true, false, true)]     // encrypted XML is read
    [InlineData(false, false, false)]   // plain XML is refused and its key deleted
    [InlineData(false, true, true)]     // unless the caller allows plain XML
    public void PrefsReadXmlRefusesUnencryptedXml(bool encrypted, bool allowUnencrypted, bool accepted)
    {
        const string xml = "<AddIns><AddIn Type=\"adfree_nyn2\">1</AddIn></AddIns>";
        NewPrefs();
        if (encrypted)
        {
            SharedCode.Prefs_WriteString("Key", xml);
        }
        else
        {
            // Writing straight to PlayerPrefs skips encryption, leaving plain XML under the key.
            PlayerPrefs.SetString("Key", xml);
        }
        // When the XML is refused, the given default comes back instead.
        Assert.Equal(accepted ? xml : "<AddIns/>", SharedCode.Prefs_ReadXml("Key", "<AddIns/>", allowUnencrypted));
        // A refused key is deleted, while an accepted key stays.
        Assert.Equal(accepted, PlayerPrefs.HasKey("Key"));
    }

    [Theory]
    [InlineData(SharedCode.SetAttributeCondition.None, "Bob", "Bob")]
    [InlineData(SharedCode.SetAttributeCondition.None, "", "Ann")]               // signing in never blanks a name
    [InlineData(SharedCode.SetAttributeCondition.None_AllowBlank, "", "")]       // signing out does
    public void SetAttributeValueFollowsItsCondition(SharedCode.SetAttributeCondition condition, string value, string expected)
    {
        XmlDocument xml = new XmlDocument();
        xml.LoadXml("<LeaderBoard UserName=\"Ann\"/>");
        // With None, the blank value leaves "Ann" in place; with None_AllowBlank, it overwrites
        // it.
        SharedCode.SetAttributeValue(xml.DocumentElement, "UserName", value, condition);
        Assert.Equal(expected, SharedCode.GetAttributeValue(xml.DocumentElement, "UserName", "missing"));
        Assert.Equal(1, xml.DocumentElement.Attributes.Count);
    }

    [Fact]
    public void CardAtlasCellsRunRowByRowFromTheTopLeft()
    {
        Vector2 tiling, offset;
        PlayingCard.GetSourceRectForIndex(0, out tiling, out offset);
        Assert.Equal(0f, offset.x, 4);
        // The offset is measured from the bottom, so offset.y + tiling.y = 1 puts cell 0 at the
        // top edge.
        Assert.Equal(1f, offset.y + tiling.y, 4);

        // The last of 10 x 6 cells ends at the bottom right of the drawable part (95.2% x 80.8% of the texture).
        PlayingCard.GetSourceRectForIndex(59, out tiling, out offset);
        Assert.Equal(0.9517383f, offset.x + tiling.x, 4);
        // The bottom of the last row lies 0.80800784 below the top, at about 0.192.
        Assert.Equal(1f - 0.80800784f, offset.y, 4);
    }

    [Fact]
    public void RoundResetKeepsMatchAwardCountersAndMatchResetClearsThemAll()
    {
        // The counters ResetRound must clear; every other counter must survive it.
        Player.AwardStats[] roundCounters =
        {
            Player.AwardStats.LastCardFailures_Round, Player.AwardStats.LastCardModePlayed_Round,
            Player.AwardStats.CardsDrawn_Round, Player.AwardStats.PlayersEliminated_Round,
            Player.AwardStats.PlayersEliminated_Round_FromTheGrave, Player.AwardStats.EliminationsByTwo,
            Player.AwardStats.EliminationsByJoker, Player.AwardStats.TurnsThisRound, Player.AwardStats.JokersPlayedInRound,
        };
        EngineLoop.Reset();
        GameObject go = new GameObject("Player");
        // The object is inactive when the component is added, so Player's Unity start-up callbacks
        // do not run here.
        go.SetActive(false);
        Player player = go.AddComponent<Player>();
        player.m_CardPosition = Globals.CardPosition.Player_Bottom;

        // No GamePlay HUD here: without icon frames IconFrame's statics do nothing.
        FieldInfo frames = typeof(IconFrame).GetField("mIconFrames", BindingFlags.NonPublic | BindingFlags.Static);
        object savedFrames = frames.GetValue(null);
        frames.SetValue(null, null);
        try
        {
            // Every counter is set to 1, so a cleared one shows up as 0.
            for (int i = 0; i < Player.mAwardStats.Length; i++)
            {
                Player.mAwardStats[i] = 1;
            }
            player.ResetRound();
            for (int i = 0; i < Player.mAwardStats.Length; i++)
            {
                // The counter's name is the failure message, so a failing counter names itself.
                Assert.True(Player.mAwardStats[i] == (roundCounters.Contains((Player.AwardStats)i) ? 0 : 1), ((Player.AwardStats)i).ToString());
            }

            player.ResetMatch();
            Assert.All(Player.mAwardStats, value => Assert.Equal(0, value));
        }
        finally
        {
            // Restores the frame list and zeroes the shared counters for later tests.
            frames.SetValue(null, savedFrames);
            Array.Clear(Player.mAwardStats, 0, Player.mAwardStats.Length);
        }
    }
}
