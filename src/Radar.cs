/*
 * Base for radars that place indicators for targets away from the screen. The most recently
 * awakened instance becomes the static singleton that indicators register with and unregister
 * from. Each physics step while the local player exists, a countdown decides whether to refresh.
 * On refresh, each registered indicator is either shown with its radar sprite, pinged and
 * positioned by the subclass's getPositionOnRadar, or reset to its default sprite and hidden.
 */
using UnityEngine;
using System.Collections.Generic;
using BraroTor.Networking;

public abstract class Radar : MonoBehaviour {
  public static Radar RadarSingleton;

  [Tooltip("Interval between radar updates, in seconds")]
  public float UpdateInterval = 0.2f;
  [Tooltip("Total range of the radar")]
  public float Radius = 1000f;
  public bool EnableRadarPing = true;

  private List<RadarIndicator> m_radarIndicators;
  public LayerMask RadarLayerMask;

  private float m_updateCountDown;
  public float PingMagnitude = 0;
  
  protected virtual void Awake() {
    m_radarIndicators = new List<RadarIndicator>();

    if (RadarSingleton != null) {
      Debug.Log("Assigned new radar singleton");
    }

    RadarSingleton = this;

    // sets up a default, otherwise spammy ping
    if(PingMagnitude == 0f) {
      // E.g. UpdateInterval 0.2 gives PingMagnitude 0.25; any non-zero value set beforehand is
      // kept.
      PingMagnitude = UpdateInterval * 1.25f;
    }
  }

  protected virtual void Start() {
    
  }

  protected virtual void FixedUpdate() {
    if (PlayerSync.MyPlayer != null)
      radarUpdate();
  }

  private void radarUpdate() {
    // Refreshes once the countdown reaches zero, then restarts it. In between it subtracts
    // Time.deltaTime, which inside FixedUpdate is the fixed step; with 0.2 and 0.02 steps, a
    // refresh happens about every 11 steps.
    if (m_updateCountDown <= 0) {

      int indicatorCount = 0;
      foreach (RadarIndicator ind in m_radarIndicators) {
        // Destroyed indicators compare equal to null and are skipped.
        if (ind == null)          
          continue;
        
        indicatorCount++;

        // && binds tighter than ||, so an indicator shows when it is always shown, or when it is
        // off screen and has line of sight to the local player.
        if (ind.AlwaysShowOnRadar || 
            ind.OutOfScreen &&  
            ind.HasLineOfSight(PlayerSync.MyPlayer.gameObject))
        {                    
          ind.UseRadarSprite();
          showOnRadar(ind);          
        } else {
          ind.UseDefaultSprite();
          ind.ShowOnRadar = false;
        }
      }

      m_updateCountDown = UpdateInterval;

    } else {
      m_updateCountDown -= Time.deltaTime;
    }
  }

  protected void showOnRadar(RadarIndicator radarObj) {
    radarObj.ShowOnRadar = true;

    if (EnableRadarPing)
      radarObj.Ping(UpdateInterval, PingMagnitude);

    radarObj.SetRadarPosition(getPositionOnRadar(radarObj));
  }

  private void addIndicator(RadarIndicator indicator) {    
    // Duplicates are ignored. A newly added indicator takes the radar's layer mask for its
    // line-of-sight casts.
    if (!m_radarIndicators.Contains(indicator)) {
      indicator.RadarLayerMask = RadarLayerMask;
      m_radarIndicators.Add(indicator);
    }
  }

  private void removeIndicator(RadarIndicator indicator) {
    if (m_radarIndicators.Contains(indicator)) {
      m_radarIndicators.Remove(indicator);
    }
  }

  // returns where the indicator would be on the output radar map
  protected abstract Vector2 getPositionOnRadar(RadarIndicator radarObj);

  /// <summary>
  /// Both static methods go through RadarSingleton, so a Radar must have awakened before indicators
  /// register or unregister.
  /// </summary>
  public static void AddIndicator(RadarIndicator indicator) {
    RadarSingleton.addIndicator(indicator);
  }

  public static void RemoveIndicator(RadarIndicator indicator) {
    RadarSingleton.removeIndicator(indicator);
  }
}
