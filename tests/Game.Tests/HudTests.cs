/*
 * Tests that host the game scene and check the HUD: the radar indicator for a second ship as it is
 * moved on and off screen, and the escape menu's hold on local input. The constructor hosts afresh
 * for each test, and Dispose stops the host.
 */
using System;
using System.Net;
using BraroTor;
using BraroTor.Networking;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class HudTests : IDisposable
    {
        public HudTests()
        {
            World.Host();
        }

        public void Dispose()
        {
            World.StopHost();
        }

        [Fact]
        public void RadarShowsOffScreenShipsAtTheEdgeUnlessThePlanetHidesThem()
        {
            var other = new NetworkPlayer("Other", new IPEndPoint(IPAddress.Loopback, 50100)).SpawnPlayer();
            World.Frames();
            RadarIndicator indicator = null;
            // The indicator stays null if none targets the new ship, and the next line then
            // throws.
            foreach (var candidate in UnityEngine.Object.FindObjectsOfType<RadarIndicator>())
                if (candidate.Target == other.gameObject)
                    indicator = candidate;
            var image = indicator.GetComponent<Image>();
            var body = other.GetComponent<Rigidbody2D>();
            Action<float, float> place = (x, y) =>
            {
                // Zeroing the velocity keeps the ship at the set point through the 20 frames that
                // the HUD gets to react.
                body.velocity = Vector2.zero;
                other.transform.position = new Vector3(x, y);
                World.Frames(20);
            };

            place(50, -50);
            Assert.False(indicator.ShowOnRadar);
            Assert.Equal("ship-marker", image.sprite.name);
            Assert.Equal(Camera.main.WorldToScreenPoint(other.transform.position), indicator.transform.position);

            // Off screen to the right, the marker becomes a radar blip pinned at x = 800, checked
            // to 1 decimal.
            place(300, -45);
            Assert.True(indicator.ShowOnRadar);
            Assert.Equal("radar-blip", image.sprite.name);
            Assert.Equal(800f, indicator.transform.position.x, 1);

            place(0, 250);
            Assert.False(indicator.ShowOnRadar);
            Assert.Equal("ship-marker", image.sprite.name);
        }

        [Fact]
        public void EscapeMenuHoldsLocalInputUntilClosed()
        {
            var menu = GameObject.Find("InGameMenu").GetComponent<InGameMenu>();
            Input.SetAxis("Vertical", 1f);
            try
            {
                Input.PressKey(KeyCode.Escape);
                World.Frames();
                Assert.True(menu.Menu.activeSelf);
                Assert.True(LocalInput.IgnoreInput);
                Assert.Equal(0f, LocalInput.GetAxis(AxisCode.Vertical0).AxisValue);

                Input.PressKey(KeyCode.Escape);
                World.Frames();
                Assert.False(menu.Menu.activeSelf);
                Assert.False(LocalInput.IgnoreInput);
                Assert.Equal(1f, LocalInput.GetAxis(AxisCode.Vertical0).AxisValue);
            }
            finally
            {
                // Input and LocalInput keep static state, so the axis and the ignore flag are
                // reset before the next test, even when an assertion fails.
                Input.SetAxis("Vertical", 0f);
                LocalInput.IgnoreInput = false;
            }
        }
    }
}
