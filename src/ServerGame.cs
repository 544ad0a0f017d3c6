using UnityEngine;

/// <summary>
/// An entry of the main menu's server list; clicking it joins its game.
/// </summary>
public class ServerGame : MonoBehaviour {
    public NetworkGame Game;

    public void OnClick() {
        MainMenu menu = FindObjectOfType<MainMenu>();
        menu.JoinGame(Game.GameAddress, menu.PlayerName);
    }
}
