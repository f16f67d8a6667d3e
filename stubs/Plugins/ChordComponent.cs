// Stand-in for Samsung Chord local play (ChordComponent): not available on this machine, so EnableChordSystem
// answers false and the game takes its internet path; nothing is ever sent to or received from a local peer.
using System;
using UnityEngine;

public class ChordComponent
{
    public enum GameState
    {
        NotReadyToGame,
        ReadyToGame
    }

    public static GameState currentMultiplayerState = GameState.NotReadyToGame;

    // The callbacks (peer joined, message received, Chord restarted) are never called.
    public static bool EnableChordSystem(Action onConnected, Action<string> onMessage, Action onReinitial)
    {
        Debug.Log("Chord stand-in: local play not available");
        return false;
    }

    // NetGame passes one argument and SmileManager (emoticons) passes false as the second; what it chose
    // is not known. Nothing is sent.
    public static void SendMessageToOpponent(string message, bool reliable = true)
    {
        Debug.Log("Chord stand-in: no peer for message " + message);
    }

    public static void ReadyToGame(bool ready)
    {
        currentMultiplayerState = ready ? GameState.ReadyToGame : GameState.NotReadyToGame;
    }
}
