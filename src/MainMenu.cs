/*
 * Runs the main menu. It holds the player name, game name and server address edited through UI
 * fields, and owns a NetworkGameFinder for discovering games. HostGame and JoinGame hand the
 * chosen settings to the next scene through AppValues, then load scene index 1. Awake looks up the
 * panels by name; Start creates the finder and appends a random number to the default name.
 * Opening the server panel starts the search and closing it stops it, and the host and server
 * panels are kept from showing together.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using BraroTor;

public class MainMenu : MonoBehaviour {
  private GameObject m_uiObject;

  public GameObject ServerText;
  private GameObject m_serverList;
  private GameObject m_serverPanel;
  private GameObject m_hostPanel;
  private GameObject m_searchText;

  private NetworkGameFinder m_gameFinder;

  private string m_serverAddress = "127.0.0.1";
  public string ServerAddress {
    get { return m_serverAddress; }
    set { m_serverAddress = value; }
  }
  private string m_playerName = "Drone";
  public string PlayerName {
    get { return m_playerName; }
    set { m_playerName = value; }
  }
  private string m_gameName = "PlanetShock";
  public string GameName {
    get { return m_gameName; }
    set { m_gameName = value; }
  }

  private bool m_menuActive = true;

  // Use this for initialization
  void Start () {
    m_uiObject = GameObject.Find("UI/ServerMenuPanel");

    m_gameFinder = new NetworkGameFinder();
    // The integer overload of Random.Range excludes its maximum, so the suffix is 100 to 998; e.g.
    // "Drone" becomes "Drone457".
    PlayerName += UnityEngine.Random.Range(100, 999);
  }

  /// <summary>
  /// Awake runs before Start, so the panel references are set before Start and before the handlers
  /// used after it. GameObject.Find only finds objects that are active at that moment.
  /// </summary>
  void Awake() {
    m_serverList = GameObject.Find("ServerList");
    m_serverPanel = GameObject.Find("ServerMenuPanel");
    m_hostPanel = GameObject.Find("HostGamePanel");
    m_searchText = GameObject.Find("SearchingForGamesText");
  }

  // Update is called once per frame
  void Update () {
    
  }

  // UI Event Handlers
  public void OnQuitButtonClick() {
    Debug.Log("Quit clicked");
    Quit();
  }

  public void Quit() {
    Application.Quit();
  }

  public void OnHostGameButtonClick() {
    Debug.Log("Passing to HostGame: " + ServerAddress + ", " + PlayerName + " and " + GameName);
    HostGame(PlayerName, GameName);
  }

  public void OnJoinGameButtonClick() {
    Debug.Log("Passing to JoinGame: " + ServerAddress + " and " + PlayerName);
    JoinGame(ServerAddress, PlayerName);
  }

  public void OnJoinFirstButtonClick() {
    FindFirst(PlayerName);
  }
  
  /// <summary>
  /// Stops discovery first, then stores the settings. This path writes an empty Host value, whereas
  /// JoinGame writes the address there.
  /// </summary>
  public void HostGame(string playerName, string gameName) {
    m_gameFinder.Stop();

    AppValues.SetValue("PlayerName", playerName);
    AppValues.SetValue("GameName", gameName);
    AppValues.SetValue("Host", "");

    Application.LoadLevel(1);
  }

  public void JoinGame(string ip, string playerName) {
    m_gameFinder.Stop();

    AppValues.SetValue("PlayerName", playerName);
    AppValues.SetValue("Host", ip);

    Application.LoadLevel(1);
  }

  /// <summary>
  /// Joins the first game in FoundGames, using its address and the PlayerName property.
  /// </summary>
  public void FindFirst(string playername) {    
    // Does nothing when no game has been found.
    var games = m_gameFinder.FoundGames;
    if (games.Length == 0)
      return;
    ServerAddress = games[0].GameAddress;
    JoinGame(ServerAddress, PlayerName);
  }

  public void OnIpChange(string value) {
    ServerAddress = value;
  }

  public void OnNameChange(string value) {
    PlayerName = value;
  }
  
  public void OnGameNameChange(string value) {
    GameName = value;
  }

  /// <summary>
  /// Rebuilds the list by first destroying every Button under it, including inactive ones. If games
  /// were found, it hides the searching text and creates one ServerText per game, stacked 20 units
  /// apart; e.g. the third entry (i = 2) sits 40 below the prefab's own position.
  /// </summary>
  public void UpdateServerList() {
    if(m_serverList != null) {
      foreach (Button b in m_serverList.GetComponentsInChildren<Button>(true)) {
        Destroy(b.gameObject);
      }

      if (m_gameFinder.FoundGames.Length > 0) {
        var list = m_gameFinder.FoundGames;
        m_searchText.SetActive(false);

        for (int i = 0; i < list.Length; i++) {
          Debug.Log("Creating new ServerText for IP: " + list[i].GameAddress);
          GameObject serverTextObj = (GameObject)Instantiate(ServerText);
          Text serverText = serverTextObj.GetComponent<Text>();
          serverTextObj.transform.SetParent(m_serverList.transform, false);

          var xPos = serverText.rectTransform.anchoredPosition.x;
          var yPos = serverText.rectTransform.anchoredPosition.y;
          serverText.rectTransform.anchoredPosition = new Vector2(xPos, yPos - i * 20);

          serverText.text = list[i].GameName;
          // The entry's ServerGame component receives its found game.
          serverTextObj.GetComponent<ServerGame>().Game = list[i];
        }        
      } else {
        Debug.Log("No games found");
      }     
    } else {
      Debug.Log("ERROR: ServerListPanel not found!");
    }
  }

  /// <summary>
  /// Starting or stopping the finder together with showing or hiding the panel keeps IsRunning
  /// matched to panel visibility, which the parameterless overload relies on.
  /// </summary>
  public void ToggleServerPanel(bool value) {
    if (value) {
      m_gameFinder.Start();
      Debug.Log("Started GameFinder");
      m_searchText.SetActive(true);
    } else {
      m_gameFinder.Stop();
      Debug.Log("Stopped GameFinder");
      m_searchText.SetActive(false);
    }

    m_serverPanel.SetActive(value);

    if (m_serverPanel.activeSelf)
      m_hostPanel.SetActive(false);
  }

  /// <summary>
  /// Toggles by the finder's running state rather than by the panel's own active flag.
  /// </summary>
  public void ToggleServerPanel() {
    ToggleServerPanel(!m_gameFinder.IsRunning);
  }

  /// <summary>
  /// Going through ToggleServerPanel(false) also stops the finder when the server panel closes.
  /// </summary>
  public void ToggleHostGamePanel() {
    m_hostPanel.SetActive(!m_hostPanel.activeSelf);

    if (m_serverPanel.activeSelf)
      ToggleServerPanel(false);
  }

  /// <summary>
  /// Hides both the server and host panels before starting the credits.
  /// </summary>
  public void ToggleCreditsPanel() {
    if (m_serverPanel.activeSelf)
      ToggleServerPanel(false);

    if (m_hostPanel.activeSelf)
      m_hostPanel.SetActive(false);
    StartCredits(true);
  }

  public void StartCredits(bool value) {
  }
}
