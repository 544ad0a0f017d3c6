/*
 * Keeps a per-object list of PointEffector2D gravity sources with no duplicates: Register adds an
 * effector only if it is absent, and Unregister removes it only if it is present.
 * GetGravitySources returns the live list itself.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using BraroTor.Networking;

internal class GravityRegistry : MonoBehaviour {
    private List<PointEffector2D> m_gravitySources = new List<PointEffector2D>();
    public List<PointEffector2D> GetGravitySources() {
        return m_gravitySources;
    }

    public void Register(PointEffector2D effector) {
        Debug.Log(gameObject.GetHashCode() + " Registering gravity source");
        if(!m_gravitySources.Contains(effector)) {
            m_gravitySources.Add(effector);
        }
    }

    public void Unregister(PointEffector2D effector) {
        if(m_gravitySources.Contains(effector)) {
            m_gravitySources.Remove(effector);
        }
    }
}
