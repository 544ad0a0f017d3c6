using System;
using System.Diagnostics;
using BraroTor.Networking;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// The network code keeps static state and fixed ports: every test runs in this one collection.
    /// </summary>
    [CollectionDefinition("Game")]
    public class GameCollection
    {
    }

    public static class World
    {
        /// <summary>Loads a fresh scene holding a UnitySyncObject, then whatever the test builds.</summary>
        public static void Load(Action build = null)
        {
            EngineHost.RegisterScene(99, () =>
            {
                new GameObject("Network", typeof(UnitySyncObject));
                build?.Invoke();
            });
            EngineHost.LoadScene(99);
        }

        /// <summary>Loads the host's game scene with no address chosen: its starter hosts a server.</summary>
        public static void Host()
        {
            global::Host.Layout.RegisterAll();
            BraroTor.AppValues.SetValue("Host", "");
            EngineHost.LoadScene(1);
            Frames();
        }

        public static void StopHost()
        {
            NetworkLoop.Stop();
            NetworkObject.IsServer = false;
            Load();
        }

        public static void Frames(int count = 1)
        {
            for (int i = 0; i < count; i++)
                EngineHost.RunFrame(1f / 60f);
        }

        /// <summary>Runs frames until the condition holds, for at most a few seconds.</summary>
        public static bool RunUntil(Func<bool> condition, double seconds = 5)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > seconds)
                    return false;
                Frames();
                System.Threading.Thread.Sleep(5);
            }
            return true;
        }
    }
}
