/*
 * A Machine that spins about its own up axis at rotationSpeed. The speed is saved and loaded as a
 * "rotationSpeed=" settings pair, and the V and B keys nudge it in the editor. ParseSettings
 * relies on the base call filling m_values before the loop reads it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

public class RevolvingDoor : Machine {
	
	
	public float rotationSpeed = 1.0f;
	
	public override void ParseSettings(string settingsText) {
		
		base.ParseSettings(settingsText);
		
		// Keys other than rotationSpeed fall through the switch and are ignored.
		foreach(KeyValuePair<string, string> pair in m_values) {
			
			switch(pair.Key) {
				
			case "rotationSpeed":
				// float.Parse reads the invariant culture that ToString writes in GetSettings, so
				// a decimal comma never meets the ',' between pairs.
				rotationSpeed = float.Parse(pair.Value, CultureInfo.InvariantCulture);
				break;
			}
		}
	}
	
	public override string GetSettings() {
		
		return "rotationSpeed=" + rotationSpeed.ToString(CultureInfo.InvariantCulture);
	}
	
	public override string GetMachineName() {
		
		return "Revolving Door";
	}
	
	public override void OnStartup() {
		
		base.OnStartup();
	}
	
	public override string GetEditorString() {
		
		return "V / B - Change Door Speed";
	}
	
	
	public override void UpdateFromEditor() {
		
		// Each key press moves the speed by 0.1, clamped to the range -5 to 5. A negative value
		// spins the door the other way.
		if(Input.GetKeyDown(KeyCode.V)) {
			rotationSpeed -= 0.1f;
			if(rotationSpeed < -5) {
				rotationSpeed = -5;
			}
		}
		
		if(Input.GetKeyDown(KeyCode.B)) {
			rotationSpeed += 0.1f;
			if(rotationSpeed > 5) {
				rotationSpeed = 5;
			}
		}
	}
	
	public override void UpdateFromGame() {
		
		base.UpdateFromGame();
		
		// Scaled by Time.deltaTime so the spin rate does not depend on frame rate.
		transform.RotateAround(transform.up, rotationSpeed * Time.deltaTime);
	}
}
