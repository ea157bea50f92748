/*
 * Tests of the Ad Free add-in that drive a PlayerSession from a fresh data folder to the main menu
 * and check AddIns' event log, its purchase count, the banner manager and the screen text. A test
 * that needs the web service starts a DataServer process on a loopback port and disposes it at the
 * end. Setup order matters: WritePrefs puts PlayerPrefs on disk first, then StartAtMainMenu resets
 * the engine and reloads the add-ins from that folder. GoogleIAB.TestAnswersPaid is static, so the
 * only test that sets it restores it in a finally block.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;
using AddIns = SharedCode.AddIns;

// The "Ad Free" add-in through AddInsManager, StoreKitValidationDialog, AdBannerManager and the main menu's Ad Free
// button, as the player's scenes hold them. The store stand-in answers unpaid; only PaidPurchaseIsNotValidated
// makes it answer paid.
public class AdFreeTests
{
    /// <summary>
    /// Add-in XML recording one adfree_nyn2; the last test writes it once encrypted and once as
    /// plain text.
    /// </summary>
    const string OwnedXml = "<AddIns><adfree_nyn2>1</adfree_nyn2></AddIns>";

    // The web service stand-in (stubs/DataServer, built with the solution) on a free loopback port.
    sealed class DataService : IDisposable
    {
        public readonly string Url;
        /// <summary>
        /// Passed to the server as --data; PaidPurchaseIsNotValidated reads it afterwards to find
        /// the saved transaction.
        /// </summary>
        public readonly string DataFile = Path.Combine(Path.GetTempPath(), "nyn-ds-" + Path.GetRandomFileName() + ".xml");
        readonly Process m_Process;
        readonly StringBuilder m_Output = new StringBuilder();

        public DataService()
        {
            // Port 0 lets the OS pick a free port; the probe is stopped so the server process can
            // bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string bin = Path.GetDirectoryName(new Uri(typeof(AdFreeTests).Assembly.CodeBase).LocalPath);     // tests/bin/<Config>/net48
            // Goes up four directories from tests/bin/<Config>/net48 to the repository root, then
            // reuses the config folder name; from tests/bin/Debug/net48 this gives
            // stubs/DataServer/bin/Debug/net48/DataServer.exe.
            string exe = Path.GetFullPath(Path.Combine(bin, "../../../../stubs/DataServer/bin", new DirectoryInfo(bin).Parent.Name, "net48/DataServer.exe"));
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\" --port " + port + " --data \"" + DataFile + "\"");
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            m_Process = Process.Start(info);
            // Output lines arrive on another thread, so they are appended under the same lock that
            // Output reads under.
            m_Process.OutputDataReceived += (sender, e) => { lock (m_Output) m_Output.AppendLine(e.Data); };
            m_Process.BeginOutputReadLine();
            Url = "http://127.0.0.1:" + port + "/DataRequest.aspx";
            // Polls up to 200 times at 50 ms, about 10 s, for the server's "listening" line; the
            // assert message then carries the exe path and everything it printed.
            for (int i = 0; i < 200 && !Output.Contains("listening"); i++)
            {
                Thread.Sleep(50);
            }
            Assert.True(Output.Contains("listening"), exe + ": " + Output);
        }

        public string Output
        {
            get { lock (m_Output) return m_Output.ToString(); }
        }

        public void Dispose()
        {
            // WaitForExit after Kill makes sure the process has ended before the next test starts
            // its own.
            m_Process.Kill();
            m_Process.WaitForExit();
        }
    }

    static string NewDataFolder()
    {
        // A random folder name gives each run empty PlayerPrefs.
        string data = Path.Combine(Path.GetTempPath(), "nyn-test-" + Path.GetRandomFileName());
        Directory.CreateDirectory(data);
        return data;
    }

    // PlayerPrefs of data as a test leaves them on disk before the game starts.
    static void WritePrefs(string data, string key, string value)
    {
        EngineLoop.Reset();
        EngineLoop.DataFolder = Path.GetFullPath(data);
        // Save puts the key on disk, where the AddIns.Load in StartAtMainMenu reads it back after
        // its own Reset.
        PlayerPrefs.SetString(key, value);
        PlayerPrefs.Save();
    }

    // A run of the player on data with the web service at url (none: a closed loopback port), left on the main
    // menu. The add-in statics are read from disk as a new process would (they outlive EngineLoop.Reset).
    static PlayerSession StartAtMainMenu(string data, string url)
    {
        EngineLoop.Reset();
        // The variable is process-wide and must be set before the PlayerSession is made.
        Environment.SetEnvironmentVariable("TELLEREN_DATA_URL", url ?? "http://127.0.0.1:9/DataRequest.aspx");
        EngineLoop.DataFolder = Path.GetFullPath(data);
        AddIns.Load(true);
        AddIns.ClearAttempts();
        PlayerSession player = new PlayerSession(data);
        ProfileScreen.LoadProfiles(true);
        // Six seconds of frames take the player from start-up to Splash, the scene that holds the
        // main menu.
        player.Run("wait 6");
        Assert.Equal("Splash", EngineLoop.LoadedScene);
        return player;
    }

    // From the main menu into a match against the computer, through a new profile.
    static string BeginMatch(PlayerSession player)
    {
        player.Run("click Start Game");
        player.Run("click New Profile");
        player.Run("type Ann");
        player.Run("click OK");
        player.Run("click Ann");
        player.Run("click Classic");
        player.Run("click Easy");
        player.Run("click Begin Match");
        player.Run("wait 4");
        Assert.Equal("GamePlay", EngineLoop.LoadedScene);
        // The GamePlay screen text, so callers can check whether the ad banner is drawn.
        return player.Run("screen");
    }

    // Frames with real time between them (the web service answers on its own threads) until the event log has text.
    static void WaitForLog(PlayerSession player, string text)
    {
        // Up to 300 frames with 20 ms of real time after each, about 6 s, for the service's reply
        // to reach the log.
        for (int i = 0; i < 300 && !AddIns.GetEventLog().Contains(text); i++)
        {
            player.Frames(1);
            Thread.Sleep(20);
        }
        Assert.Contains(text, AddIns.GetEventLog());
    }

    [Fact]
    public void StartInitialisesTheStoreAndGrantsNothing()
    {
        using (DataService service = new DataService())
        {
            PlayerSession player = StartAtMainMenu(NewDataFolder(), service.Url);
            // Start-up sends a receipt validation, and the service answers failed for an empty
            // inventory.
            WaitForLog(player, "HandleValdationResponse = failed");
            string log = AddIns.GetEventLog();
            Assert.Contains("GoogleIABManager_billingSupportedEvent", log);
            Assert.Contains("arg1: 0", log);                                         // the inventory is empty
            Assert.Contains("act=ValidateAndroidReceipts -> failed", service.Output);
            Assert.True(AddIns.mIsBillingSupported);
            Assert.NotNull(AddInsManager.mSelf);
            Assert.Equal(0, AddIns.GetPurchasedAddins(AddIns.AddInType.adfree_nyn2));
            Assert.False(AdBannerManager.KillIfPurchased());
            Assert.NotNull(AdBannerManager.mSelf);
            Assert.Contains("[*] Ad Free", player.Run("screen"));
            Assert.Contains("    (ad banner)", BeginMatch(player));                       // on the game's doors
            player.Run("quit");
        }
    }

    [Fact]
    public void AdFreeButtonPurchaseFailsUnpaid()
    {
        // No service: the url is null, and the store answers unpaid.
        PlayerSession player = StartAtMainMenu(NewDataFolder(), null);
        player.Run("click Ad Free");
        Assert.Contains("Purchase Failed. / Error: Payment not made", player.Run("screen"));
        Assert.Equal(0, AddIns.GetPurchasedAddins(AddIns.AddInType.adfree_nyn2));
        Assert.True(AddIns.PurchaseAttemptsOutOfSync);                              // the attempt, never completed
        Assert.True(AddIns.ErrorsOccurred);
        Assert.Contains("GoogleIABManager_purchaseFailedEvent", AddIns.GetEventLog());
        Assert.Contains("[*] Ad Free", player.Run("screen"));
        // Five seconds of frames are enough for the failure message to leave the screen.
        player.Run("wait 5");
        Assert.DoesNotContain("Purchase Failed", player.Run("screen"));
        player.Run("quit");
    }

    [Fact]
    public void PaidPurchaseIsNotValidated()
    {
        using (DataService service = new DataService())
        {
            PlayerSession player = StartAtMainMenu(NewDataFolder(), service.Url);
            WaitForLog(player, "HandleValdationResponse = failed");
            AddIns.ClearEventLog();
            // Set only around the click; the finally block restores the unpaid answer and consumes
            // the product so later tests start from an empty store.
            GoogleIAB.TestAnswersPaid = true;
            try
            {
                player.Run("click Ad Free");
            }
            finally
            {
                GoogleIAB.TestAnswersPaid = false;
                GoogleIAB.consumeProduct("adfree_nyn2");                              // the store forgets the test's purchase
            }
            Assert.Contains("Validating Purchase...", player.Run("screen"));
            // The paid receipt goes to the service, which saves it unverified and answers failed,
            // so no add-in is granted.
            WaitForLog(player, "HandleValdationResponse = failed");
            Assert.Contains("Validation failed / Please contact support", player.Run("screen"));
            Assert.DoesNotContain("ForceFailed", AddIns.GetEventLog());
            Assert.Contains("act=SaveADTrans adfree_nyn2 saved, unverified -> 1", service.Output);
            Assert.Contains("ProductId=\"adfree_nyn2\"", File.ReadAllText(service.DataFile));
            Assert.Equal(0, AddIns.GetPurchasedAddins(AddIns.AddInType.adfree_nyn2));
            // Two seconds later the validation message is gone and the Ad Free button is offered
            // again.
            player.Run("wait 2");
            string screen = player.Run("screen");
            Assert.DoesNotContain("Validation", screen);
            Assert.Contains("[*] Ad Free", screen);
            player.Run("quit");
        }
    }

    [Fact]
    public void OwnedAddInIsHonouredOnlyEncrypted()
    {
        string data = NewDataFolder();
        // Stored encrypted, the XML grants one Ad Free: no menu button and no banner manager.
        WritePrefs(data, AddIns.PrefsKey, Encryption.EncryptStringToString(OwnedXml));
        PlayerSession player = StartAtMainMenu(data, null);
        Assert.Equal(1, AddIns.GetPurchasedAddins(AddIns.AddInType.adfree_nyn2));
        Assert.DoesNotContain("Ad Free", player.Run("screen"));
        Assert.Null(AdBannerManager.mSelf);
        Assert.DoesNotContain("ad banner", BeginMatch(player));
        player.Run("quit");

        data = NewDataFolder();
        // Stored as plain text in a new folder, the same XML grants nothing and the key is removed
        // from PlayerPrefs.
        WritePrefs(data, AddIns.PrefsKey, OwnedXml);
        player = StartAtMainMenu(data, null);
        Assert.Equal(0, AddIns.GetPurchasedAddins(AddIns.AddInType.adfree_nyn2));
        Assert.False(PlayerPrefs.HasKey(AddIns.PrefsKey));
        Assert.Contains("[*] Ad Free", player.Run("screen"));
        Assert.NotNull(AdBannerManager.mSelf);
        player.Run("quit");
    }
}
