using UnityEngine;

/// <summary>
/// Pass-through subclass that marks indicators meant for the player HUD.
/// </summary>
public class PlayerHudIndicator : EntityIndicator {

	// Use this for initialization
	protected override void Start () {
    base.Start();
	}
	
	// Update is called once per frame
	protected override void Update () {
    base.Update();
	}
}
