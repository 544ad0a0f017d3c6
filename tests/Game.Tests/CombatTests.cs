/*
 * Integration tests that host the game scene, add two loopback network players with ships at x =
 * -80 and x = 80, and check hull damage, kill credit, respawn, missile flight and expiry, and
 * launcher fire. Each test gets a fresh host in the constructor and stops it in Dispose. Damage is
 * applied by calling ReceiveDamage directly, and results are read from ship entities, the players'
 * damage and score books and the chat text, with World.Frames advancing time by 1/60 s per frame.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading;
using BraroTor;
using BraroTor.Networking;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class CombatTests : IDisposable
    {
        /// <summary>
        /// This field is static, so each test instance takes two new loopback ports: the first
        /// instance takes 50001 and 50002, and the next takes 50003 and 50004.
        /// </summary>
        static int s_port = 50000;
        readonly NetworkPlayer m_victim;
        readonly NetworkPlayer m_attacker;

        public CombatTests()
        {
            World.Host();
            m_victim = new NetworkPlayer("Victim", new IPEndPoint(IPAddress.Loopback, ++s_port));
            m_attacker = new NetworkPlayer("Attacker", new IPEndPoint(IPAddress.Loopback, ++s_port));
            // The 160 units between the ships let the missile expiry test, which explodes 3 units
            // from the victim, expect the attacker's hull to stay at 100.
            m_victim.SpawnPlayer().transform.position = new Vector3(-80, 0);
            m_attacker.SpawnPlayer().transform.position = new Vector3(80, 0);
            World.Frames();
        }

        public void Dispose()
        {
            World.StopHost();
        }

        static DamageInfo heat(int value, Player sender)
        {
            return new DamageInfo(DamageInfo.DType.Heat, value, sender.PlayerId);
        }

        /// <summary>
        /// Counts the chat lines containing "was killed by". The tests compare the counts before
        /// and after a kill because the chat may already hold lines.
        /// </summary>
        static int killLines()
        {
            return Chat.GetInstance().GetComponent<Text>().text.Split('\n').Count(l => l.Contains("was killed by"));
        }

        [Fact]
        public void ShipHullCreditsDeathAndKillLineFollowTheDamageRules()
        {
            var ship = m_victim.UnityPlayerObject;
            var hull = ship.GetComponent<Destructible>();
            int kills = killLines();

            // From a hull of 100, 30 points of self damage leave 70 and add nothing to the
            // victim's damage book.
            hull.ReceiveDamage(heat(30, m_victim));
            Assert.Equal(70, ship.Entity.Hull);
            Assert.Equal(0, m_victim.PlayerDamageBook.GetDamage(m_victim));

            hull.ReceiveDamage(heat(50, m_attacker));
            Assert.Equal(20, ship.Entity.Hull);
            Assert.Equal(50, m_victim.PlayerDamageBook.GetDamage(m_attacker));
            Assert.Equal(0, m_victim.PlayerScoreBook.Deaths);

            // Two more 50-point hits take the hull from 20 to 0, not -80. They destroy the ship,
            // add one death and one kill line, credit the kill to the attacker and clear the
            // attacker's damage entry.
            hull.ReceiveDamage(heat(50, m_attacker));
            hull.ReceiveDamage(heat(50, m_attacker));
            Assert.Equal(0, ship.Entity.Hull);
            Assert.True(hull.IsDestroyed);
            Assert.Equal(1, m_victim.PlayerScoreBook.Deaths);
            Assert.Equal(kills + 1, killLines());
            Assert.Matches("Victim</color></size> was killed by <size=14><color=[^>]*>Attacker</color>", Chat.GetInstance().GetComponent<Text>().text);
            Assert.Equal(1, m_attacker.PlayerScoreBook.Kills);
            Assert.Equal(0, m_victim.PlayerScoreBook.Kills);
            Assert.Equal(0, m_victim.PlayerDamageBook.GetDamage(m_attacker));

            // The network object is marked destroyed at once, but the GameObject compares equal to
            // null only after two more frames.
            Assert.Equal(NetworkObjectState.Destroyed, ship.Entity.ObjectState);
            World.Frames(2);
            Assert.True(ship == null);
        }

        [Fact]
        public void KilledShipsComeBackTheHostsAtOnceAClientsOnItsNextInput()
        {
            var hostShip = PlayerSync.MyPlayer;
            var host = hostShip.Player;
            hostShip.GetComponent<Destructible>().ReceiveDamage(heat(100, m_attacker));
            var victimShip = m_victim.UnityPlayerObject;
            int kills = killLines();
            // The victim credits itself: a kill line naming Victim twice and a death appear, but
            // no kill is counted.
            victimShip.GetComponent<Destructible>().ReceiveDamage(heat(100, m_victim));
            Assert.Equal(kills + 1, killLines());
            Assert.Matches("Victim</color></size> was killed by <size=14><color=[^>]*>Victim</color>", Chat.GetInstance().GetComponent<Text>().text);
            Assert.Equal(0, m_victim.PlayerScoreBook.Kills);
            Assert.Equal(1, m_victim.PlayerScoreBook.Deaths);
            World.Frames(2);
            Assert.True(hostShip == null);
            Assert.NotNull(host.UnityPlayerObject);
            Assert.Equal(NetworkObjectState.Exist, host.NPlayerObject.ObjectState);
            Assert.True(victimShip == null);
            Assert.False(m_victim.IsAlive);

            // Update runs on its own thread so that this thread can keep running frames through
            // RunUntil, which waits at most 5 s for the respawn.
            var input = new Thread(() => m_victim.Update(new NetworkInput()));
            input.Start();
            Assert.True(World.RunUntil(() => m_victim.IsAlive));
            input.Join();
            Assert.True(m_victim.UnityPlayerObject != null);
        }

        [Fact]
        public void SpawnedMissileInheritsTheParentVelocityAndThrustsOnlyWhileFuelLasts()
        {
            var prefab = (GameObject)Resources.Load("Prefabs/Projectiles/Missile");
            // Trace: the passed (5, 0) plus 20 along +y gives (5, 20), so a 90 degree angle points
            // up.
            var missile = MissileObject.SpawnMissile(prefab, new Vector2(-40, -60), 90f, 20f, new Vector2(5, 0));
            Assert.Equal(new Vector2(5, 20), missile.NetworkProjectile.Velocity);
            missile.FuelTime = 0.1f;

            World.Frames(2);
            var body = missile.GetComponent<Rigidbody2D>();
            Assert.Equal(5f, body.velocity.x, 3);
            Assert.True(body.velocity.y > 20f);

            // The 0.1 s of fuel lasts 6 frames, so after 12 frames in all it is spent, and the
            // next 5 frames leave the velocity unchanged within Vector2's 1e-5 equality.
            World.Frames(10);
            var burnt = body.velocity;
            World.Frames(5);
            Assert.Equal(burnt, body.velocity);
            Assert.Equal(body.velocity, missile.NetworkProjectile.Velocity);
        }

        [Fact]
        public void MissileExpiryDamagesAroundItForItsOwnerThenDestroysTheProjectile()
        {
            var prefab = (GameObject)Resources.Load("Prefabs/Projectiles/Missile");
            var victimShip = m_victim.UnityPlayerObject;
            var missile = MissileObject.SpawnMissile(prefab, (Vector2)victimShip.transform.position + new Vector2(3, 0), 0f, 0f, Vector2.zero);
            missile.NetworkProjectile.OwnerId = m_attacker.PlayerId;

            // The victim, 3 units from the missile, loses 30 hull, booked against the attacker who
            // owns the missile.
            new MissileExpire(missile, 5f).Expire(missile.gameObject);

            Assert.Equal(70, victimShip.Entity.Hull);
            Assert.Equal(30, m_victim.PlayerDamageBook.GetDamage(m_attacker));
            Assert.Equal(100, m_attacker.UnityPlayerObject.Entity.Hull);
            Assert.Equal(NetworkObjectState.Destroyed, missile.NetworkProjectile.ObjectState);
            World.Frames(2);
            Assert.True(missile == null);
            Assert.NotNull(GameObject.Find("Explosion(Clone)"));
        }

        [Fact]
        public void LauncherFiresOncePerCooldownWhileTheInputIsHeld()
        {
            // The input is rebuilt from its payload bytes, so Update gets it as decoded from
            // bytes, with Action0 held at 1.
            var fire = new NetworkInput { Axis = new[] { new NetworkAxis((short)AxisCode.Action0, 1f) } };
            m_attacker.Update(new NetworkInput(new BinaryBlob(fire.Payload.Buffer)));
            // Two missiles in 45 frames (0.75 s) means a second shot after one cooldown but no
            // third.
            World.Frames(45);
            var missiles = UnityEngine.Object.FindObjectsOfType<MissileObject>();
            Assert.Equal(2, missiles.Length);
            Assert.All(missiles, m => Assert.Equal(m_attacker.PlayerId, m.NetworkProjectile.OwnerId));
            Assert.All(missiles, m => Assert.Equal(m_attacker.PlayerId, m.GetComponent<DamageSender>().Damage.SenderId));

            m_attacker.Update(new NetworkInput());
            World.Frames(45);
            Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<MissileObject>().Length);
        }
    }
}
