/*
 * Drives the in-game pause menu. Escape toggles Menu and hides Options, F1 toggles the help
 * panels, and the button handlers leave for the main scene or quit. While Menu is active,
 * LocalInput.IgnoreInput is forced on every frame; only ToggleMenu clears it, when it hides the
 * menu.
 */
using UnityEngine;
using BraroTor.Networking;

public class InGameMenu : MonoBehaviour {

  public GameObject Menu;
  public GameObject Help;
  public GameObject ControlsHelp;
  public GameObject Options;
  public GameObject Hints;

  void Start () {
  }
  
  void Update() {
    if (Input.GetKeyDown(KeyCode.Escape)) {
      ToggleMenu();
      Options.SetActive(false);
    }

    // This is re-applied each frame, so anything that clears the flag while the menu is open is
    // overridden on the next Update.
    if (Menu.activeSelf)
      LocalInput.IgnoreInput = true;
    
    if(Input.GetKeyDown(KeyCode.F1)) {
      ToggleHelp();
    }
  }
  
  public void ToggleMenu() {
    Menu.SetActive(!Menu.activeSelf);

    if (!Menu.activeSelf)
      LocalInput.IgnoreInput = false;
  }

  public void ToggleHelp() {
    // Each panel is flipped on its own, so the three keep whatever relative on/off states they
    // started with.
    Help.SetActive(!Help.activeSelf);
    ControlsHelp.SetActive(!ControlsHelp.activeSelf);
    Hints.SetActive(!Hints.activeSelf);
    Chat.GetInstance().ShowChat();
  }

  public void ToggleOptions() {
    Options.SetActive(!Options.activeSelf);    
  }

  // UI event handlers
  public void OnMainMenuClick() {
    GoToMain();
  }

  public void OnQuitGameClick() {
    Quit();
  }

  public void GoToMain() {
    NetworkLoop.Stop();
    Application.LoadLevel(0);
  }

  public void Quit() {
    Application.Quit();
  }

  public void OnOptionsClick() {
    ToggleOptions();
  }  
}
