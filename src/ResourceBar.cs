/*
 * HUD bar that follows a target. At start it finds the child images named "Foreground" and
 * "Background", and SetBar sets the foreground's x scale to the given value. SpawnResourceBar
 * instantiates the HullBar prefab under "UI" and aims it at the target.
 */
using UnityEngine;
using Enforcer;
using UnityEngine.UI;

public class ResourceBar : FollowUi {
  private Image foreground;
  private Image background;
  
  protected override void Start () {
    base.Start();

    foreach (Image image in GetComponentsInChildren<Image>()) {
      if (image.gameObject.name == "Foreground") {        
        foreground = image;
      } else if (image.gameObject.name == "Background") {
        background = image;
      }
    }
  }
  
  protected override void LateUpdate () {
    base.LateUpdate();
  }

  /// <summary>
  /// E.g. 0.5 halves the foreground's width relative to scale 1. Nothing happens before Start has
  /// found the foreground.
  /// </summary>
  public void SetBar(float value) {
    if (foreground != null) {
      Vector3 vec = foreground.rectTransform.localScale;
      vec.x = value;
      foreground.rectTransform.localScale = vec;
    }
  }

  public static ResourceBar SpawnResourceBar(GameObject target) {
    GameObject newSpawn = (GameObject)Instantiate(Resources.Load("Prefabs/Hud/HullBar"));
    ResourceBar bar = newSpawn.GetComponent<ResourceBar>();

    bar.transform.SetParent(GameObject.Find("UI").transform, false);
    bar.Target = target;

    return bar;
  }
}
