/*
 * Players register in a shared list guarded by its own lock and are handed colors in turn from six
 * entries. Each player owns a NetworkScore and a DamageBook. PlayerId holds the current ship's
 * object id, so RemovePlayer and DamageInfo.Sender find players by ship.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BraroTor.Networking
{
    /// <summary>
    /// A player in the game: registered in a static list, with its color, its score and the
    /// ship it currently flies.
    /// </summary>
    public abstract class Player
    {
        private static List<Player> m_players = new List<Player>();
        private static Color32[] m_colors =
        {
            new Color32(255, 64, 64, 255),
            new Color32(64, 160, 255, 255),
            new Color32(64, 255, 64, 255),
            new Color32(255, 220, 64, 255),
            new Color32(255, 64, 255, 255),
            new Color32(64, 255, 255, 255)
        };
        private static int m_nextColor = 0;

        private string m_playerName;
        private Color32 m_playerColor;
        private NetworkScore m_networkScore;
        private DamageBook m_damageBook = new DamageBook();
        private int m_playerId;
        protected PlayerObject m_unityPlayerObject;

        protected Player(string playerName)
        {
            m_playerName = playerName;
            lock (m_players)
            {
                // The counter only grows and is read modulo six, so the seventh player wraps to
                // the first color (6 % 6 = 0). Incrementing under the lock gives concurrent
                // constructors distinct counter values.
                m_playerColor = m_colors[m_nextColor++ % m_colors.Length];
                m_players.Add(this);
            }
            m_networkScore = new NetworkScore(this);
        }

        public string PlayerName
        {
            get { return m_playerName; }
        }

        public Color32 PlayerColor
        {
            get { return m_playerColor; }
        }

        /// <summary>
        /// The id of its current ship's network object.
        /// </summary>
        public int PlayerId
        {
            get { return m_playerId; }
            set { m_playerId = value; }
        }

        public PlayerObject UnityPlayerObject
        {
            get { return m_unityPlayerObject; }
        }

        /// <summary>
        /// Its ship's network object, kept after the ship is destroyed so that its state tells so.
        /// </summary>
        public NetworkObject NPlayerObject
        {
            // ReferenceEquals skips Unity's overloaded ==, which reports a destroyed object as
            // null. A destroyed ship therefore still yields its NObject here.
            get { return ReferenceEquals(m_unityPlayerObject, null) ? null : m_unityPlayerObject.NObject; }
        }

        public NetworkScore PlayerNetworkScore
        {
            get { return m_networkScore; }
        }

        /// <summary>
        /// Returns the same NetworkScore as PlayerNetworkScore.
        /// </summary>
        public NetworkScore PlayerScoreBook
        {
            get { return m_networkScore; }
        }

        public DamageBook PlayerDamageBook
        {
            get { return m_damageBook; }
        }

        public abstract PlayerObject SpawnPlayer();

        /// <summary>
        /// The copy is taken under the lock, so callers can iterate it while other threads add or
        /// remove players.
        /// </summary>
        public static Player[] Players
        {
            get
            {
                lock (m_players)
                    return m_players.ToArray();
            }
        }

        public static bool RemovePlayer(int id)
        {
            // Removes every player with that PlayerId and reports whether at least one was
            // removed.
            lock (m_players)
                return m_players.RemoveAll(player => player.PlayerId == id) > 0;
        }
    }
}
