/*
 * Radar that places each indicator at its target's screen position, clamped into the screen
 * rectangle so off-screen targets sit on the nearest edge.
 */
using UnityEngine;
using BraroTor.Networking;

public class ScreenEdgeRadar : Radar {

  protected override Vector2 getPositionOnRadar(RadarIndicator radarObj) {
    Vector2 radarPosition = (Vector2)Camera.main.WorldToScreenPoint(radarObj.Target.transform.position);
    
    // E.g. x = -40 becomes 0, and x = 2000 on a 1920-wide screen becomes 1920.
    radarPosition.x = Mathf.Max(Mathf.Min(Screen.width, radarPosition.x), 0);
    radarPosition.y = Mathf.Max(Mathf.Min(Screen.height, radarPosition.y), 0);

    return radarPosition;
  }
}
