// The player's scene table: the scenes in build order (index 0 = Logo), each built by player/Scenes/<Name>.cs.
using UnityEngine;

public static class SceneTable
{
    // DESIGN's order: Logo, Splash, Profiles, GameType, Difficulty, ProfileOptions, PlayerRecords, PlayerAwards,
    // GamePlay, GameOptions, Help, Credits, SoundOptions, Leaderboard, GameLobby, RoomLobby.
    // Only scenes with a builder are registered; add new ones in that order.
    public static void Register()
    {
        EngineLoop.AddScene("Logo", LogoScene.Build);
        EngineLoop.AddScene("Splash", SplashScene.Build);
        EngineLoop.AddScene("Profiles", ProfilesScene.Build);
        EngineLoop.AddScene("GameType", GameTypeScene.Build);
        EngineLoop.AddScene("Difficulty", DifficultyScene.Build);
        EngineLoop.AddScene("ProfileOptions", ProfileOptionsScene.Build);
        EngineLoop.AddScene("PlayerRecords", PlayerRecordsScene.Build);
        EngineLoop.AddScene("PlayerAwards", PlayerAwardsScene.Build);
        EngineLoop.AddScene("GamePlay", GamePlayScene.Build);
        EngineLoop.AddScene("GameOptions", GameOptionsScene.Build);
        EngineLoop.AddScene("Help", HelpScene.Build);
        EngineLoop.AddScene("Credits", CreditsScene.Build);
        EngineLoop.AddScene("SoundOptions", SoundOptionsScene.Build);
        EngineLoop.AddScene("Leaderboard", LeaderboardScene.Build);
        EngineLoop.AddScene("GameLobby", GameLobbyScene.Build);
        EngineLoop.AddScene("RoomLobby", RoomLobbyScene.Build);
    }
}
