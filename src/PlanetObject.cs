using UnityEngine;

public class PlanetObject : MonoBehaviour 
{	

    public Sprite RadarIcon;

    // Use this for initialization
	void Start () 
    {
	    // Indicator is configured after spawning and before Radar.AddIndicator, so the radar
	    // receives it with both sprites and line-of-sight already set.
	    RadarIndicator radarindicator = RadarIndicator.SpawnRadarIndicator(gameObject);
        radarindicator.RadarSprite = RadarIcon;
        radarindicator.IndicatorSprite = RadarIcon;
        // Planets stay on the radar even when blocked from view.
        radarindicator.RequireLineOfSight = false;
        Radar.AddIndicator(radarindicator);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
