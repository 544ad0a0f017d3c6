using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using BraroTor.Networking;

/// <summary>
/// Lists the last chat lines in its Text, and registers the chat RPC service on this peer.
/// </summary>
public class Chat : MonoBehaviour {
    private static Chat m_instance;
    public int MaxMessages = 8;

    private List<string> m_messages = new List<string>();
    private Text m_text;

    public static Chat GetInstance() {
        return m_instance;
    }

    void Awake() {
        m_instance = this;
        m_text = GetComponent<Text>();
        RpcControl.Register(new ChatRpc());
    }

    public void AddMessage(string message) {
        m_messages.Add(message);
        if (m_messages.Count > MaxMessages) {
            m_messages.RemoveAt(0);
        }
        m_text.text = string.Join("\n", m_messages.ToArray());
    }

    public void ShowChat() {
        m_text.gameObject.SetActive(true);
    }
}
