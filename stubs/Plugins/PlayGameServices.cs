// Stands in for Google Play Game Services (Prime31's PlayGameServices, the project's GPGSSignInManager and
// LocalAvatar). Always signed in as the local player; submitted scores and unlocked achievements are kept
// here (best score per leaderboard) and printed through PluginOutput.Print, as the device's notice would show.
using System;
using System.Collections.Generic;

public static class PlayGameServices
{
    public static readonly Dictionary<string, long> Scores = new Dictionary<string, long>();
    public static readonly HashSet<string> Achievements = new HashSet<string>();

    public static bool isSignedIn()
    {
        return true;
    }

    public static void submitScore(string leaderboardId, long score, string scoreTag)
    {
        long best;
        if (!Scores.TryGetValue(leaderboardId, out best) || score > best)
        {
            Scores[leaderboardId] = score;
        }
        PluginOutput.Print("Play Games: score " + score + " submitted to " + leaderboardId + " (best " + Scores[leaderboardId] + ")");
    }

    public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
    {
        if (Achievements.Add(achievementId))
        {
            PluginOutput.Print("Play Games: achievement unlocked: " + achievementId);
        }
    }
}

public static class GPGSSignInManager
{
    // The game names leaderboards and achievements by their resource names ("leaderboard_jokers_played",
    // "achievement_nukeking"); the local Play Games keeps its definitions under those same names.
    public static string GetGPGSAchievmentDefinitionCode(string resourceName)
    {
        return resourceName;
    }
}

public class LocalAvatar
{
    public static readonly LocalAvatar self = new LocalAvatar();

    // The local player has no picture online: an empty Url means other players download nothing.
    public string ID = Environment.UserName;
    public string Url = string.Empty;
}
