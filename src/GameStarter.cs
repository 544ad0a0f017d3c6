using UnityEngine;
using BraroTor;

/// <summary>
/// Starts the network in scene 1: hosts when no host address was chosen, else joins it.
/// </summary>
public class GameStarter : MonoBehaviour {
    void Start() {
        string host = AppValues.GetValue("Host");
        if (host == string.Empty) {
            NetworkGameObject.InitAllServer();
        } else {
            NetworkGameObject.InitAllClient(host);
        }
    }
}
