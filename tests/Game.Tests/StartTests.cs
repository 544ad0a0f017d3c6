/*
 * Walks the main menu in a loaded scene. Toggling the server panel shows it with the searching
 * text, and toggling the host panel hides both. The test then joins, goes back to the menu and
 * hosts under the name "Arena". After that the process must be the server with Host empty, the
 * stored name and a PlayerObject. Hosting a second time from the menu must leave the number of
 * line-of-fire indicators unchanged. The finally block resets the loop, server flag and Host, then
 * reloads the world.
 */
using BraroTor;
using BraroTor.Networking;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        [Fact]
        public void ServerPanelFollowsTheFinderAndHostAfterAJoinHosts()
        {
            Host.Layout.RegisterAll();
            try
            {
                EngineHost.LoadScene(0);
                World.Frames();
                var menu = GameObject.Find("MainMenu");
                var panel = GameObject.Find("ServerMenuPanel");
                menu.SendMessage("ToggleServerPanel");
                Assert.True(panel.activeSelf);
                Assert.NotNull(GameObject.Find("SearchingForGamesText"));
                menu.SendMessage("ToggleHostGamePanel");
                Assert.False(panel.activeSelf);
                Assert.Null(GameObject.Find("SearchingForGamesText"));

                menu.SendMessage("OnJoinGameButtonClick");
                // Two frames let the scene change from the button take effect before the next
                // object is looked up.
                World.Frames(2);
                GameObject.Find("InGameMenu").SendMessage("OnMainMenuClick");
                World.Frames(2);
                GameObject.Find("MainMenu").SendMessage("OnGameNameChange", "Arena");
                GameObject.Find("MainMenu").SendMessage("OnHostGameButtonClick");
                World.Frames(2);
                Assert.True(NetworkObject.IsServer);
                Assert.Equal("", AppValues.GetValue("Host"));
                Assert.Equal("Arena", AppValues.GetValue("GameName"));
                Assert.NotNull(UnityEngine.Object.FindObjectOfType<PlayerObject>());

                // Back to the menu and hosting again gives the new ship the same HUD.
                int indicators = UnityEngine.Object.FindObjectsOfType<LineOfFireIndicator>().Length;
                GameObject.Find("InGameMenu").SendMessage("OnMainMenuClick");
                World.Frames(2);
                GameObject.Find("MainMenu").SendMessage("OnHostGameButtonClick");
                World.Frames(2);
                Assert.Equal(indicators, UnityEngine.Object.FindObjectsOfType<LineOfFireIndicator>().Length);
            }
            finally
            {
                // Stop is called only when the loop runs, since a failure may happen before
                // hosting began.
                if (NetworkLoop.IsRunning)
                    NetworkLoop.Stop();
                NetworkObject.IsServer = false;
                AppValues.SetValue("Host", "");
                World.Load();
            }
        }
    }
}
