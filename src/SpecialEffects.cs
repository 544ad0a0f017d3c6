using UnityEngine;

public class SpecialEffects {
    /// <summary>
    /// Shows the explosion prefab at the position, scaled by the magnitude, for 2 seconds.
    /// </summary>
    public static void CreateExplosion(Vector2 position, float magnitude) {
        GameObject explosion = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Effects/Explosion"));
        explosion.transform.position = position;
        explosion.transform.localScale = Vector3.one * magnitude;
        Object.Destroy(explosion, 2f);
    }
}
