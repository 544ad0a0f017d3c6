using UnityEngine;
using BraroTor.Networking;

public class Gravity {
    /// <summary>
    /// Gravitational constant.
    /// </summary>
    const double G = 6.673e-11;

    /// <summary>
    /// Calculates force.
    /// </summary>
    /// <param name="mass1">Body 1 mass</param>
    /// <param name="mass2">Body 2 mass</param>
    /// <param name="distance">Distance between body 1 and body 2.</param>
    /// <returns>The resulting force in newtons.</returns>
    public static double Force(double mass1, double mass2, double distance, float multiplier = 1000000) {
        // Inverse square: doubling distance quarters the force. The multiplier, 1e6 by default,
        // scales the tiny real G to game units.
        return G * (mass1 * mass2 / (distance * distance)) * multiplier;
    }
}
