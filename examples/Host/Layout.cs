// The host's part of the game: the two scenes and the prefabs, laid out in code in place of
// Unity's scene and asset files. Art is blank: sprites are named placeholders.
using BraroTor.Networking;
using Enforcer;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Builds both scenes and every prefab in code, and every path passed to Resources.Load in this
    /// class is one registered below. RegisterAll must run before EngineHost.LoadScene, because the
    /// scene builders load prefabs by those paths.
    /// </summary>
    public static class Layout
    {
        /// <summary>
        /// Layer numbers are shared by the prefabs, the radar mask and the planet's gravity mask,
        /// and each mask is built as 1 &lt;&lt; layer. For example, ShipLayer 8 gives 256, and
        /// ships plus planets give 256 | 512 = 768.
        /// </summary>
        public const int ShipLayer = 8;
        public const int PlanetLayer = 9;
        public const int MissileLayer = 10;

        /// <summary>
        /// Creates a named object under parent, or at the root when parent is null, and sets its
        /// localPosition, so x and y are relative to the parent. With active false the object
        /// starts switched off, as the in-game menu panels do.
        /// </summary>
        static GameObject child(string name, GameObject parent, float x = 0, float y = 0, bool active = true)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent == null ? null : parent.transform, false);
            go.transform.localPosition = new Vector3(x, y);
            go.SetActive(active);
            return go;
        }

        /// <summary>
        /// Returns the same object it was given, so a call can be chained with AddComponent or
        /// passed on.
        /// </summary>
        static GameObject text(GameObject go, string value)
        {
            go.AddComponent<Text>().text = value;
            return go;
        }

        /// <summary>
        /// The screen size is fixed at 800 by 600, and the menu and HUD coordinates below are
        /// pixels within it. EntityIndicator's off-screen test compares against these sizes.
        /// </summary>
        public static void RegisterAll()
        {
            Screen.width = 800;
            Screen.height = 600;
            registerPrefabs();
            EngineHost.RegisterScene(0, mainMenu);
            EngineHost.RegisterScene(1, game);
        }

        static void registerPrefabs()
        {
            EngineHost.RegisterPrefab("Prefabs/Menu/ServerText", () =>
            {
                // The menu entry carries a Text, a ServerGame and a Button, all added together
                // when the object is created. MainMenu receives this prefab as its ServerText.
                var entry = new GameObject("ServerText", typeof(Text), typeof(ServerGame), typeof(Button));
                entry.transform.localPosition = new Vector3(0, -20);
                return entry;
            });
            EngineHost.RegisterPrefab("Prefabs/Effects/Explosion", () => new GameObject("Explosion"));
            EngineHost.RegisterPrefab("Prefabs/ServerPrefab", () =>
            {
                var server = new GameObject("ServerPrefab");
                server.AddComponent<NetworkGameBroadcaster>().BroadcastAddress = "127.0.0.1";
                return server;
            });
            EngineHost.RegisterPrefab("Prefabs/Hud/HullBar", () =>
            {
                var bar = new GameObject("HullBar", typeof(ResourceBar));
                child("Background", bar).AddComponent<Image>();
                child("Foreground", bar).AddComponent<Image>();
                return bar;
            });
            EngineHost.RegisterPrefab("Prefabs/Hud/RadarIndicator", () =>
            {
                var indicator = new GameObject("RadarIndicator", typeof(Image));
                var radar = indicator.AddComponent<RadarIndicator>();
                radar.RadarSprite = new Sprite("radar-blip");
                radar.IndicatorSprite = new Sprite("ship-marker");
                return indicator;
            });
            EngineHost.RegisterPrefab("Prefabs/Hud/LofIndicator", () =>
                new GameObject("LofIndicator", typeof(Image), typeof(LineOfFireIndicator), typeof(AdjustRotation)));
            EngineHost.RegisterPrefab("Prefabs/Projectiles/Missile", () =>
            {
                // The missile is on MissileLayer, which neither the radar mask nor the planet's
                // gravity mask includes. Its radius 1 trigger feeds DamageSender: on the server,
                // 30 heat damage goes to the first receiver touched and the LifeExistance is
                // expired. Otherwise the LifeExistance expires it after 3 seconds on the server.
                var missile = new GameObject("Missile") { layer = MissileLayer };
                var m = missile.AddComponent<MissileObject>();
                m.Acceleration = 600f;
                m.FuelTime = 2f;
                missile.AddComponent<Rigidbody2D>();
                var trigger = missile.AddComponent<CircleCollider2D>();
                trigger.isTrigger = true;
                trigger.radius = 1f;
                // A Destructible is itself a DamageReceiver, so the missile can be hit too. With
                // hull 10, one 30-damage hit destroys it.
                missile.AddComponent<Destructible>().HullStrength = 10;
                missile.AddComponent<DamageSender>().Damage = new DamageInfo(DamageInfo.DType.Heat, 30);
                missile.AddComponent<LifeExistance>().LifeTime = 3f;
                child("Trail", missile).AddComponent<ParticleSystem>();
                return missile;
            });
            EngineHost.RegisterPrefab("Prefabs/Ships/ShipAiOrbital", () =>
            {
                // The ship root is on ShipLayer, the layer selected by both the planet's
                // GravityAttract mask and the radar mask.
                var ship = new GameObject("Ship") { layer = ShipLayer };
                var body = ship.AddComponent<Rigidbody2D>();
                body.drag = 0.5f;
                body.angularDrag = 3f;
                ship.AddComponent<Destructible>().HullStrength = 100;
                // Controls before PlayerObject: the controls write the simulated rotation into the
                // entity before PlayerObject sets the transform from it.
                var controls = ship.AddComponent<SpaceFighterControls>();
                controls.Acceleration = 600f;
                controls.Deceleration = 300f;
                controls.Rotation = 300f;
                ship.AddComponent<PlayerObject>();
                ship.AddComponent<GravityRegistry>();

                // The collider sits on the Hull child. DamageSender finds receivers with
                // GetComponentInParent, so a missile touching the hull reaches the Destructible on
                // the ship root.
                var hull = child("Hull", ship);
                hull.tag = "Player";
                hull.layer = ShipLayer;
                hull.AddComponent<CircleCollider2D>().radius = 2f;
                var sprite = child("Body", ship);
                sprite.tag = "PlayerColor";
                sprite.AddComponent<SpriteRenderer>();
                child("Engine", ship, 0, -2).AddComponent<ParticleSystem>();
                // The launcher sits 4 units up the ship's local y axis. A radius 1 missile placed
                // there reaches down to 3, clear of the hull's radius 2.
                var launcher = child("Launcher", ship, 0, 4).AddComponent<MissileLauncher>();
                launcher.FireInput = BraroTor.AxisCode.Action0;
                // The path matches the missile registration above; the load runs only when this
                // ship factory is called.
                launcher.MissilePrefab = (GameObject)Resources.Load("Prefabs/Projectiles/Missile");
                return ship;
            });
        }

        static void mainMenu()
        {
            var ui = child("UI", null);
            child("ServerMenuPanel", ui, 200, 300);
            child("ServerList", ui, 200, 260);
            text(child("SearchingForGamesText", ui, 200, 280), "Searching for games...");
            text(child("HostGamePanel", ui, 400, 300), "Host a game");
            // MainMenu's ServerText is set to the server-entry prefab registered above.
            var menu = new GameObject("MainMenu").AddComponent<MainMenu>();
            menu.ServerText = (GameObject)Resources.Load("Prefabs/Menu/ServerText");
        }

        static void game()
        {
            var camera = new GameObject("Main Camera").AddComponent<Camera>();
            camera.pixelsPerUnit = 4f;
            var ui = child("UI", null);
            var hud = child("UI Hud", null);

            // The HUD listens for the local player before the network starts and names it.
            new GameObject("LocalPlayerHud", typeof(LocalPlayerHud));
            new GameObject("LocalInput", typeof(LocalInput));
            // Unity runs Awake before Start, so UnitySyncObject has set its Singleton by the time
            // GameStarter.Start starts the network.
            new GameObject("Network", typeof(UnitySyncObject), typeof(GameStarter));
            // The mask is (1 << 8) | (1 << 9) = 768, covering ships and planets but not missiles
            // on layer 10.
            new GameObject("Radar").AddComponent<ScreenEdgeRadar>().RadarLayerMask = (1 << ShipLayer) | (1 << PlanetLayer);

            var menu = new GameObject("InGameMenu").AddComponent<InGameMenu>();
            // Each panel is created inactive and handed to InGameMenu, which holds the references.
            menu.Menu = child("Menu", ui, 400, 300, false);
            text(menu.Menu, "Main menu | Options | Quit");
            menu.Help = child("Help", ui, 400, 500, false);
            text(menu.Help, "Destroy the other ships");
            menu.ControlsHelp = child("ControlsHelp", ui, 400, 480, false);
            text(menu.ControlsHelp, "Vertical: thrust  Horizontal: turn  Action0: fire");
            menu.Options = child("Options", ui, 400, 260, false);
            text(menu.Options, "Options");
            menu.Hints = child("Hints", ui, 400, 460, false);
            text(menu.Hints, "Planets pull; their air slows you");

            // Chat's Awake reads the Text component on its own object, so text() must add it
            // before Chat is added. Awake also registers ChatRpc.
            text(child("Chat", hud, 10, 100), "").AddComponent<Chat>();
            text(child("Scoreboard", hud, 600, 580), "").AddComponent<PlayerScore>();

            // One above the other: a ship at A, facing up as ships spawn, has a ship at B in its sights.
            new GameObject("SpawnPoint A", typeof(SpawnPoint)).transform.position = new Vector3(0, -60);
            // The planet sits at y 50 with a 30-unit atmosphere reaching down to y 20, so both
            // spawn points, at -60 and -30, start outside it.
            new GameObject("SpawnPoint B", typeof(SpawnPoint)).transform.position = new Vector3(0, -30);

            var planet = new GameObject("Planet") { layer = PlanetLayer };
            planet.transform.position = new Vector3(0, 50);
            planet.AddComponent<PlanetObject>().RadarIcon = new Sprite("planet");
            // The gravity mask is 1 << 8 = 256, so only ShipLayer objects are selected.
            planet.AddComponent<GravityAttract>().mask = 1 << ShipLayer;
            planet.GetComponent<GravityAttract>().Mass = 1e7;
            // Drag is 2 inside the atmosphere and 0.5 outside; the outside value matches the ship
            // body's own drag of 0.5.
            var air = planet.AddComponent<AtmosphereDrag>();
            air.OutAtmosphereDrag = 0.5f;
            air.InAtmosphereDrag = 2f;
            air.minRadius = 10f;
            // The atmosphere is a radius 30 trigger centred on the planet.
            var atmosphere = planet.AddComponent<CircleCollider2D>();
            atmosphere.isTrigger = true;
            atmosphere.radius = 30f;
            planet.AddComponent<PointEffector2D>();
            planet.AddComponent<GravityRegistryTrigger>();
            planet.AddComponent<FollowingText>().Text = "Kepler";
        }
    }
}
