/*
 * Presence modes, from starting the game to waiting in a lobby; Number equals the count of the
 * nine modes.
 */
using SoulEngine.Game;

namespace MadVolley
{
    public enum PresenceMode
    {
        StartingGame,
        ConfiguringSettings,
        WatchingCredits,
        MainMenu,
        ArcadeMode,
        StoryMode,
        SurvivalMode,
        PlayingMinigame,
        WaitingInLobby,
        
        Number
    }
}
