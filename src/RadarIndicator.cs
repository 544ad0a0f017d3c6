/*
 * Screen indicator that a Radar can take over. While ShowOnRadar is set, its base LateUpdate
 * positioning is skipped and the Radar places it through SetRadarPosition instead. A ping fades
 * the image alpha each frame; after the given duration, resetPing restores full alpha and stops
 * the fading. On destruction it unregisters from the radar.
 */
using UnityEngine;
using Enforcer;

public class RadarIndicator : EntityIndicator {
  [Tooltip("Sprite that shows on radar. Can be different than the one shown on screen.")]
  public Sprite RadarSprite;
  public bool ShowOnRadar = false;
  public bool AlwaysShowOnRadar = false;
  public LayerMask RadarLayerMask;
  public bool RequireLineOfSight = true;

  float pingFadeOutMultiplier = 1.5f;
  /// <summary>
  /// Starts true, so the image fades from spawn until a Ping's reset has run.
  /// </summary>
  bool ping = true;
  
	// Use this for initialization
  protected override void Start () {
    base.Start();
	}
	
	// Update is called once per frame
	protected override void Update () {
    base.Update();

    if (ping)
      spriteFadeout();
	}

  private void spriteFadeout() {
    if (m_indicatorImage != null) {
      var color = m_indicatorImage.color;
      // Alpha shrinks by a per-frame factor; e.g. the starting multiplier 1.5 at 60 fps multiplies
      // alpha by 0.975 per frame.
      color.a = color.a * (1f - pingFadeOutMultiplier * Time.deltaTime);
      m_indicatorImage.color = color;
    }
  }

  protected override void LateUpdate() {
    if (!ShowOnRadar)
      base.LateUpdate();
  }

  override protected void OnDestroy() {
    Radar.RemoveIndicator(this);
    base.OnDestroy();
  }

  public void Ping(float duration, float magnitude) {
    ping = true;
    // With the radar defaults (duration 0.2, magnitude 0.25) this gives 0.9 * 0.2 * 0.25 = 0.045.
    pingFadeOutMultiplier = 0.9f * duration * magnitude;
    // Every ping schedules its own reset, so overlapping pings each restore alpha when their timer
    // ends.
    Invoke("resetPing", duration);
  }

  private void resetPing() {
    ping = false;

    var color = m_indicatorImage.color;
    color.a = 1;
    m_indicatorImage.color = color;
  }

  public static RadarIndicator SpawnRadarIndicator(GameObject target) {
    GameObject newSpawn = (GameObject)Instantiate(Resources.Load("Prefabs/Hud/RadarIndicator"));
    RadarIndicator indicator = newSpawn.GetComponent<RadarIndicator>();

    indicator.transform.SetParent(GameObject.Find("UI").transform, false);
    indicator.Target = target;

    return indicator;
  }

  public void UseRadarSprite() {
    SetSprite(RadarSprite);
  }

  public bool HasLineOfSight(GameObject to) {
    if (!RequireLineOfSight)
      return true;

    Collider2D targetCollider = null;
    foreach (Collider2D col in to.GetComponentsInChildren<Collider2D>()) {
      if (!col.isTrigger) {
        targetCollider = col;
        break;
      }      
    }
    
    // The line starts 25 units from Target toward the other object, so colliders closer to Target
    // than that are not tested. Sight holds only if the first collider the mask hits is the other
    // object's first non-trigger collider.
    Vector2 start = (Vector2)((to.transform.position - Target.transform.position).normalized
                  * 25 + Target.transform.position);
    RaycastHit2D ray = Physics2D.Linecast(start, to.transform.position, RadarLayerMask);
    
    if (targetCollider != null && ray.collider == targetCollider) {      
      return true;
    }
    return false;
  }

  public void SetRadarPosition(Vector2 position) {
    setFromScreenPosition(position);
  }
}
