using UnityEngine;

/// <summary>
/// Decides what happens when a LifeExistance expires.
/// </summary>
public interface ILifetimeWatcher {
    void Expire(GameObject gObject);
}
