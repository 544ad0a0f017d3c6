/*
 * Tests physics and HUD parts on their own in a bare world. The ship helper puts a Rigidbody2D on
 * a parent and a 1-unit circle collider on a child on the ship layer, tagged Player. The tests
 * check the gravity formula and its pull toward a planet, and atmosphere drag falling linearly
 * from the core. They also check the line-of-fire pivot following the Vertical axis, and the
 * scoreboard building a line from a hand-made score blob and dropping it once the object is
 * destroyed.
 */
using BraroTor;
using BraroTor.Networking;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class WorldTests
    {
        /// <summary>
        /// The collider sits on a child with layer and tag set, so masks and triggers that look for
        /// ships find it; SetParent with false keeps the child at the ship's position.
        /// </summary>
        static Rigidbody2D ship(Vector3 position)
        {
            var ship = new GameObject("Ship");
            ship.transform.position = position;
            var body = ship.AddComponent<Rigidbody2D>();
            var hull = new GameObject("Hull") { layer = Host.Layout.ShipLayer, tag = "Player" };
            hull.transform.SetParent(ship.transform, false);
            hull.AddComponent<CircleCollider2D>().radius = 1f;
            return body;
        }

        [Fact]
        public void GravityFallsWithTheSquareOfDistanceAndPullsShipsTowardThePlanet()
        {
            // G × 2 × 1e7 / 10² × 1e6 = 6.673e-11 × 2e7 / 100 × 1e6 ≈ 13.346, so Force takes two
            // masses and a distance and scales the result by 1e6.
            Assert.Equal(6.673e-11 * 2e7 / 100 * 1e6, Gravity.Force(2, 1e7, 10), 9);
            // Doubling the distance from 10 to 20 must cut the force to a quarter.
            Assert.Equal(Gravity.Force(2, 1e7, 10), 4 * Gravity.Force(2, 1e7, 20), 9);

            World.Load(() =>
            {
                var planet = new GameObject("Planet");
                planet.transform.position = new Vector3(10, 10);
                var attract = planet.AddComponent<GravityAttract>();
                attract.mask = 1 << Host.Layout.ShipLayer;
                attract.Mass = 1e7;
            });
            // The ship sits 50 units straight below the planet, so the pull must be upward with no
            // x part.
            var body = ship(new Vector3(10, -40));
            World.Frames(3);
            Assert.True(body.velocity.y > 0);
            Assert.Equal(0f, body.velocity.x, 4);
        }

        [Fact]
        public void AtmosphereDragFallsFromTheCoreAndResetsOnLeaving()
        {
            GameObject planet = null;
            World.Load(() =>
            {
                planet = new GameObject("Planet");
                var air = planet.AddComponent<AtmosphereDrag>();
                air.InAtmosphereDrag = 0.5f;
                air.OutAtmosphereDrag = 0.1f;
                var trigger = planet.AddComponent<CircleCollider2D>();
                trigger.isTrigger = true;
                trigger.radius = 10f;
                planet.AddComponent<PointEffector2D>();
                planet.AddComponent(typeof(GravityRegistryTrigger));
            });
            var body = ship(Vector3.zero);
            // Kinematic so the physics step does not move the body while the test places it by
            // hand.
            body.isKinematic = true;
            var registry = body.gameObject.AddComponent<GravityRegistry>();
            World.Frames(2);
            // At the core the drag is 0.5 + 0.1 = 0.6.
            Assert.Equal(0.6f, body.drag, 4);
            Assert.Equal(new[] { planet.GetComponent<PointEffector2D>() }, registry.GetGravitySources().ToArray());

            body.transform.position = new Vector3(0, 5);
            World.Frames();
            // Halfway out, at 5 of radius 10: 0.1 + 0.5 × (1 − 5/10) = 0.35.
            Assert.Equal(0.35f, body.drag, 4);

            body.transform.position = new Vector3(0, 30);
            World.Frames();
            // At 30 the body is outside the 10-unit trigger, so only the outside drag of 0.1 is
            // left.
            Assert.Equal(0.1f, body.drag, 4);
        }

        [Fact]
        public void LineOfFirePivotFollowsTheVerticalAxisUnlessInputIsIgnored()
        {
            var indicator = new GameObject("Lof").AddComponent<LineOfFireIndicator>();
            try
            {
                Input.SetAxis("Vertical", 1f);
                // Vertical 1 gives a pivot of −9 and −1 gives −3; with input ignored, the last
                // value, −3, stays.
                Assert.Equal(-9f, indicator.PivotLength);
                Input.SetAxis("Vertical", -1f);
                Assert.Equal(-3f, indicator.PivotLength);
                LocalInput.IgnoreInput = true;
                Input.SetAxis("Vertical", 1f);
                Assert.Equal(-3f, indicator.PivotLength);
            }
            finally
            {
                // Resets the shared input state so later tests start with no input.
                LocalInput.IgnoreInput = false;
                Input.SetAxis("Vertical", 0f);
            }
        }

        [Fact]
        public void ScoreboardListsAReplicatedScoreByItsNetworkName()
        {
            Text board = null;
            World.Load(() => board = new GameObject("Scoreboard", typeof(Text), typeof(PlayerScore)).GetComponent<Text>());
            NetworkObject.IsServer = false;
            PlayerScore.Init();
            // Maps string id 5150 to "Remote"; the blob below names its player by this id.
            NetworkStringTable.UpdateTable(5150, "Remote");

            var blob = new BinaryBlob();
            blob.BlobWriter.Write(900100);
            blob.BlobWriter.Write((byte)SyncThatIsType.Score);
            blob.BlobWriter.Write((byte)NetworkObjectState.Exist);
            // After the 6-byte header come three color bytes, then shorts for kills 3 and deaths
            // 2.
            blob.BlobWriter.Write(new byte[] { 255, 0, 0 });
            blob.BlobWriter.Write((short)3);
            blob.BlobWriter.Write((short)2);
            blob.BlobWriter.Write((short)0);
            blob.BlobWriter.Write(0);
            blob.BlobWriter.Write(5150);
            NetworkObject.Update(new NetworkObject(new BinaryBlob(blob.Buffer)));
            World.Frames(2);
            Assert.Contains("Remote  kills 3  deaths 2", board.text);

            // The server sends every object again each 50 ms; the next one then says destroyed.
            NetworkObject.Update(new NetworkObject(new BinaryBlob(blob.Buffer)));
            World.Frames();
            // Offset 5 is the state byte after the 4-byte id and the type byte; this turns the
            // same blob into a destroyed one.
            blob.WriteByte(5, (byte)NetworkObjectState.Destroyed);
            NetworkObject.Update(new NetworkObject(new BinaryBlob(blob.Buffer)));
            World.Frames(2);
            Assert.DoesNotContain("Remote", board.text);
        }
    }
}
