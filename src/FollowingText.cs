/*
 * Creates a HUD text object when this component starts. It shows Text in TextColor and TextFont,
 * is parented under the scene object named "UI Hud", and carries a FollowUi aimed at this game
 * object so the label tracks it.
 */
using UnityEngine;
using UnityEngine.UI;
using BraroTor.Networking;

public class FollowingText : MonoBehaviour {

  public string Text = "A named Object";
  public Color TextColor = Color.yellow;
  public Font TextFont;
  private Text m_text;
   
  // Use this for initialization
  void Start () {
    GameObject canvasObj = GameObject.Find("UI Hud");
    GameObject textObj = new GameObject();
    var text = textObj.AddComponent<Text>();
    text.text = Text;
    text.color = TextColor;
    text.font = TextFont;
    var movingText = textObj.AddComponent<FollowUi>();
    movingText.Target = gameObject;
    // The text's transform is parented after its components are set up, so the label is fully
    // configured before it joins the HUD hierarchy.
    textObj.transform.parent = canvasObj.transform;
  }
	
  // Update is called once per frame
  void Update () {
	
  }
}
