using UnityEngine;

public class SpawnPoint : MonoBehaviour {
    /// <summary>
    /// The position of a random spawn point in the scene, or zero when there is none.
    /// </summary>
    public static Vector2 RandomSpawnPoint {
        get {
            SpawnPoint[] points = FindObjectsOfType<SpawnPoint>();
            if (points.Length == 0) {
                return Vector2.zero;
            }
            return points[Random.Range(0, points.Length)].transform.position;
        }
    }
}
