/*
 * On creation the player adds its score to PlayerScore. SpawnPlayer spawns a ship, takes the
 * ship's network object id as PlayerId, colors it and makes it PlayerSync.MyPlayer. Input is read
 * from LocalInput, and the mouse is converted through the main camera.
 */
using UnityEngine;

namespace BraroTor.Networking
{
    /// <summary>
    /// The host's own player, driven by the local input; its ship comes back at once when it is
    /// destroyed.
    /// </summary>
    public class LocalPlayer : Player, IPlayerController
    {
        public LocalPlayer(string playerName) :
            base(playerName)
        {
            PlayerScore.Add(PlayerNetworkScore);
        }

        public override PlayerObject SpawnPlayer()
        {
            m_unityPlayerObject = PlayerObject.SpawnPlayer(this).GetComponent<PlayerObject>();
            PlayerId = m_unityPlayerObject.NObject.ObjectId;
            m_unityPlayerObject.Entity.EntityColor = PlayerColor;
            // Each new ship gets its own handler that calls SpawnPlayer again, so respawning
            // continues after every destruction. PlayerId changes to each new ship's id.
            m_unityPlayerObject.OnDestroyedEvent += () => SpawnPlayer();

            PlayerSync.MyPlayer = m_unityPlayerObject;
            return m_unityPlayerObject;
        }

        public float GetAxis(AxisCode code)
        {
            return LocalInput.GetAxis(code).AxisValue;
        }

        public float GetAxis(int axis)
        {
            return GetAxis((AxisCode)axis);
        }

        public Vector2 GetMousePosition()
        {
            // Converts the screen-space mouse position into world space using the main camera.
            return Camera.main.ScreenToWorldPoint(Input.mousePosition);
        }
    }
}
