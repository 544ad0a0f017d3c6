/*
 * Keeps one static list of network scores shared by every scoreboard. Once Init has subscribed to
 * network discovery and destruction events, those events add and remove scores. Each frame the
 * scoreboard rewrites the Text on its own object with one line per listed score.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Text;
using BraroTor.Networking;

/// <summary>
/// The HUD scoreboard: one line per score, with name, kills and deaths.
/// </summary>
public class PlayerScore : MonoBehaviour {
    private static bool m_init = false;
    private static List<NetworkScore> m_scores = new List<NetworkScore>();
    private Text m_text;

    public static void Init() {
        if (!m_init) {
            m_init = true;
            // The m_init guard keeps these handlers from being subscribed twice, which would run
            // each of them twice per event.
            NetworkObject.OnTypeDiscoveredEvent += OnScoreDiscovered;
            NetworkObject.OnDestroyedEvent += OnScoreDestroyed;
        }
    }

    public static void Add(NetworkScore score) {
        m_scores.Add(score);
    }

    public static void Remove(NetworkScore score) {
        // Matches by ObjectId, so every entry with that id is removed, not only the instance
        // passed in.
        m_scores.RemoveAll(s => s.ObjectId == score.ObjectId);
    }

    public static void OnScoreDiscovered(NetworkObject nObject, SyncThatIsType type) {
        // A discovered object whose wrapper is replaced is discovered again; it is listed once.
        if (type == SyncThatIsType.Score && !m_scores.Exists(s => s.ObjectId == nObject.ObjectId)) {
            Add(new NetworkScore(nObject.ObjectId));
        }
    }

    public static void OnScoreDestroyed(NetworkObject nObject) {
        if (nObject.ThatIsType == SyncThatIsType.Score) {
            m_scores.RemoveAll(s => s.ObjectId == nObject.ObjectId);
        }
    }

    void Start() {
        m_text = GetComponent<Text>();
    }

    void Update() {
        StringBuilder text = new StringBuilder();
        foreach (NetworkScore score in m_scores) {
            text.AppendLine(string.Format("{0}  kills {1}  deaths {2}", score.PlayerName, score.Kills, score.Deaths));
        }
        // TrimEnd drops the newline that AppendLine leaves after the last score; an empty list
        // shows an empty text.
        m_text.text = text.ToString().TrimEnd();
    }
}
