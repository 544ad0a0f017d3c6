/*
 * Start takes the Image and shows IndicatorSprite. Each LateUpdate moves the indicator to the
 * target's screen point, or destroys it once the target is gone. The empty virtual messages and
 * the protected helpers exist for subclasses to build on.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A HUD image that sits at its target's screen point and is gone with its target.
/// </summary>
public class EntityIndicator : MonoBehaviour {
    public GameObject Target;
    public Sprite IndicatorSprite;
    protected Image m_indicatorImage;

    protected virtual void Start() {
        m_indicatorImage = GetComponent<Image>();
        UseDefaultSprite();
    }

    protected virtual void Update() {
    }

    protected virtual void LateUpdate() {
        // Unity's == reports a destroyed target as null, so the indicator removes itself the frame
        // after its target is destroyed.
        if (Target == null) {
            Destroy(gameObject);
            return;
        }
        setFromScreenPosition(Camera.main.WorldToScreenPoint(Target.transform.position));
    }

    protected virtual void OnDestroy() {
    }

    public void SetSprite(Sprite sprite) {
        // Before Start has taken the Image, a sprite passed here is dropped.
        if (m_indicatorImage != null) {
            m_indicatorImage.sprite = sprite;
        }
    }

    public void UseDefaultSprite() {
        SetSprite(IndicatorSprite);
    }

    public bool OutOfScreen {
        get {
            if (Target == null) {
                return false;
            }
            Vector3 point = Camera.main.WorldToScreenPoint(Target.transform.position);
            // A point outside 0 to Screen.width or 0 to Screen.height counts as off screen; with
            // width 800, x = 801 is off. With no target, the result is false.
            return point.x < 0 || point.y < 0 || point.x > Screen.width || point.y > Screen.height;
        }
    }

    protected void setFromScreenPosition(Vector2 position) {
        transform.position = position;
    }
}
