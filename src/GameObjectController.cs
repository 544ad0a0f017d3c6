using UnityEngine;

/// <summary>
/// Base of the components that control a game object; subclasses extend the Unity messages.
/// </summary>
public class GameObjectController : MonoBehaviour {
    protected virtual void Start() {
    }

    protected virtual void Update() {
    }

    protected virtual void FixedUpdate() {
    }
}
