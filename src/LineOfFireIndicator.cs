/*
 * Places a HUD line-of-fire marker on its target. Each LateUpdate it aims the AdjustRotation at
 * the screen point 50 units behind the target's up direction. It also sets the RectTransform pivot
 * y from the Vertical axis, so the marker slides along that line as the player thrusts.
 */
using UnityEngine;
using BraroTor;

public class LineOfFireIndicator : PlayerHudIndicator {

  private AdjustRotation m_adjRot;

  /// <summary>
  /// Maps the Vertical axis to a pivot y. Full forward (1) gives -4 - 5 = -9, neutral gives 0 - 5 =
  /// -5, and full back (-1) gives 2 - 5 = -3. While input is ignored it stays at 2 - 5 = -3.
  /// </summary>
  public float PivotLength {
    get {
      float defaultGap = 4f;
      float pivotDistBase = 2f;
      float baseGap = -5f;
      float pivotDist = pivotDistBase;
      if (!LocalInput.IgnoreInput) {        
        float pressed = Input.GetAxis("Vertical");        
        if (pressed > 0) {
          pivotDist = -pressed * defaultGap;
        } else {
          pivotDist = -pressed * pivotDistBase;
        }      
      }

      return pivotDist + baseGap;
    }
  }

  protected override void Start() {
    base.Start();
    m_adjRot = GetComponent<AdjustRotation>();
  }

  protected override void LateUpdate() {
    base.LateUpdate();
    if (Target != null) {
      Vector3 t = Target.transform.position + Target.transform.up * -50;
      m_adjRot.TargetPoint = Camera.main.WorldToScreenPoint(t);

      RectTransform rect = (RectTransform)gameObject.transform;
      var p = rect.pivot;
      p.y = PivotLength;
      rect.pivot = p;
    }
  }

  /// <summary>
  /// Loads the LofIndicator prefab from Resources and casts its EntityIndicator to
  /// LineOfFireIndicator, so the prefab must carry that subtype. It then parents the indicator
  /// under "UI" without keeping world position, and sets Target.
  /// </summary>
  public static LineOfFireIndicator SpawnLineOfFireIndicator(GameObject target) {
    GameObject lineOfFire = (GameObject)Instantiate(Resources.Load("Prefabs/Hud/LofIndicator"));
    LineOfFireIndicator indicator = (LineOfFireIndicator)lineOfFire.GetComponent<EntityIndicator>();

    indicator.transform.SetParent(GameObject.Find("UI").transform, false);
    indicator.Target = target;
    
    return indicator;
  }
}
