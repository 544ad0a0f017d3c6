/*
 * Keeps HUD elements tied to the local player. Each PlayerSync event with a non-null player spawns
 * a line-of-fire indicator for it and records that indicator. Once the player reference reads
 * null, whether synced as null or destroyed, Update destroys every recorded element.
 */
using UnityEngine;
using System.Collections.Generic;
using BraroTor;
using BraroTor.Networking;

public class LocalPlayerHud : MonoBehaviour {
  private List<RectTransform> m_localUiElements;

  private PlayerObject m_myPlayer;

	// Use this for initialization
	void Start () {
    // Subscribed in Start, unsubscribed in OnDestroy.
    PlayerSync.OnPlayerSyncEvent += OnPlayerSync;
    m_localUiElements = new List<RectTransform>();  
	}

  void OnDestroy() {
    PlayerSync.OnPlayerSyncEvent -= OnPlayerSync;
  }
	
	// Update is called once per frame
	void Update () {
    // A destroyed Unity object compares equal to null, so this also fires after the player object
    // is destroyed.
    if (m_myPlayer == null && m_localUiElements.Count > 0) {
      clearUiElements();
    }
	}

  public void OnPlayerSync(PlayerObject player) {
    Debug.Log("Hud PlayerSync");
    m_myPlayer = player;

    if (m_myPlayer != null) {
      LineOfFireIndicator indicator = LineOfFireIndicator.SpawnLineOfFireIndicator(
        player.gameObject
      );

      // Each non-null sync adds one more indicator; earlier ones are kept until the player goes
      // null.
      m_localUiElements.Add((RectTransform)indicator.transform);
    }

    Debug.Log (m_myPlayer);
  }


  private void clearUiElements() {
    for (int i = 0; i < m_localUiElements.Count; i++) {
      Destroy(m_localUiElements[i].gameObject);
    }    
    // The list is cleared after destroying its entries, so the check in Update stops firing once
    // it is empty.
    m_localUiElements.Clear();
  }

}
