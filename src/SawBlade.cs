/*
 * A Machine that positions a saw rig relative to its own transform and spins the blade. Each game
 * update advances internalAngle by sawMovementSpeed degrees. The sine of that angle plus
 * sawMovementOffset, times sawMovementLength, moves the rig along its up axis or its forward axis,
 * or not at all, depending on sawType. Settings round-trip as comma-separated key=value pairs.
 * Editor keys change each setting, and C resets every saw's angle so all saws restart in step.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

public class SawBlade : Machine {

	/// <summary>
	/// GetSettings writes these integer values and ParseSettings reads them back, so the numbering
	/// is part of the saved format.
	/// </summary>
	public enum SawType {

		SawType_Simple = 0,
		SawType_UpDown = 1,
		SawType_SideToSide = 2
	};

	public GameObject sawObject;
	public float sawMovementOffset = 0.0f;
	public float sawMovementSpeed = 1.0f;
	public float sawMovementLength = 1.0f;
	public SawType sawType;

	public GameObject sawRig;
	/// <summary>
	/// Quarter turns about y, from 0 to 3, applied to sawRig.
	/// </summary>
	public int sawRotation = 0;

	/// <summary>
	/// Phase in degrees. The modulo in UpdateFromGame keeps it strictly between -360 and 360.
	/// </summary>
	public float internalAngle = 0.0f;

	public override void ParseSettings(string settingsText) {

		base.ParseSettings(settingsText);

		foreach(KeyValuePair<string, string> pair in m_values) {
		
			switch(pair.Key) {

			case "sawMovementSpeed":
				sawMovementSpeed = float.Parse(pair.Value, CultureInfo.InvariantCulture);
				break;
			case "sawMovementOffset":
				sawMovementOffset = float.Parse(pair.Value, CultureInfo.InvariantCulture);
				break;
			case "sawMovementLength":
				sawMovementLength = float.Parse(pair.Value, CultureInfo.InvariantCulture);
				break;
			case "sawType":
				// The integer is cast without a range check. Any value other than 1 or 2 falls to
				// the final else in UpdateFromGame and keeps the rig in place.
				sawType = (SawType)(int.Parse(pair.Value));
				break;
			case "sawRotation":
				sawRotation = int.Parse(pair.Value);
				break;
			}
			
			// The rig rotation is recomputed after every pair, so the final rotation uses the last
			// sawRotation parsed. A value outside 0 to 3 keeps the y angle of the machine's own
			// rotation. With no pairs, the rig is left untouched.
			Vector3 euler = transform.rotation.eulerAngles;
			
			switch(sawRotation) {
				
			case 0:
				euler.y = 0;
				break;
			case 1:
				euler.y = 90;
				break;
			case 2:
				euler.y = 180;
				break;
			case 3:
				euler.y = 270;
				break;
			}
			
			Quaternion q = new Quaternion();
			q.eulerAngles = euler;
			
			// Only the rig is rotated. Its x and z angles are copied from the machine's own
			// transform.
			sawRig.transform.rotation = q;
		}
	}

	public override string GetSettings () {

		return
			"sawMovementSpeed=" + sawMovementSpeed.ToString(CultureInfo.InvariantCulture) + "," +
			"sawMovementOffset=" + sawMovementOffset.ToString(CultureInfo.InvariantCulture) + "," +
			"sawMovementLength=" + sawMovementLength.ToString(CultureInfo.InvariantCulture) + "," +
			"sawType=" + ((int)(sawType)).ToString() + "," +
			"sawRotation=" + sawRotation.ToString();
	}

	public override string GetMachineName() {
		return "Saw Blade";
	}

	public override void OnStartup() {

		base.OnStartup();
	}

	public override string GetEditorString() {
		return "V / B - Change Saw Movement Speed\n" +
			"H / J - Change Saw Movement Length\n" +
			"R / T - Change Saw Movement Offset\n" +
			"D / F - Change Saw Type\n" +
			"N / M - Change Saw Rotation\n" +
			"C - Calibrate Level Saws To Cursor\n"
			;
	}

	public override void UpdateFromEditor() {
		
		if(Input.GetKeyDown(KeyCode.R)) {
			
			// The offset steps by 1 degree and wraps between 0 and 360.
			sawMovementOffset += 1.0f;

			if(sawMovementOffset > 360.0f) {
				sawMovementOffset = 0.0f;
			}
		}
		
		if(Input.GetKeyDown(KeyCode.T)) {
			
			sawMovementOffset -= 1.0f;
			
			if(sawMovementOffset < 0.0f) {
				sawMovementOffset = 360.0f;
			}
		}

		if(Input.GetKeyDown(KeyCode.H)) {
			
			// Length is in world units and may go negative, which mirrors the swing. It is clamped
			// to the range -100 to 100.
			sawMovementLength -= 0.1f;
			
			if(sawMovementLength < -100.0f) {
				sawMovementLength = -100.0f;
			}
		}
		
		if(Input.GetKeyDown(KeyCode.J)) {
			
			sawMovementLength += 0.1f;
			
			if(sawMovementLength > 100.0f) {
				sawMovementLength = 100.0f;
			}
		}
		
		//This moves the blade over to the left
		//Aka, the move speed is "negative"
		if(Input.GetKeyDown(KeyCode.V)) {
			sawMovementSpeed -= 0.1f;
			if(sawMovementSpeed < -5) {
				sawMovementSpeed = -5;
			}
		}
		
		//This moves the blade over to the right
		//Aka, the move speed is "positive"
		if(Input.GetKeyDown(KeyCode.B)) {
			sawMovementSpeed += 0.1f;
			if(sawMovementSpeed > 5) {
				sawMovementSpeed = 5;
			}
		}

		//This makes the saw stick out of the wall
		//in the "negative" direction on its Z
		if(Input.GetKeyDown(KeyCode.N)) {
			
			// N and M step the quarter-turn index with wraparound and apply it at once. For
			// example, index 3 followed by M gives 0, which sets a y angle of 0 degrees.
			sawRotation--;
			
			if(sawRotation < 0) {
				sawRotation = 3;
			}
			
			Vector3 currentEulerAngles = transform.rotation.eulerAngles;
			currentEulerAngles.y = sawRotation * 90;
			
			Quaternion euler = new Quaternion();
			euler.eulerAngles = currentEulerAngles;
			
			sawRig.transform.rotation = euler;
		}
		
		//This makes the saw stick out of the wall
		//in the "positive" direction on its Z
		if(Input.GetKeyDown(KeyCode.M)) {
			
			sawRotation++;
			
			if(sawRotation > 3) {
				sawRotation = 0;
			}
			
			Vector3 currentEulerAngles = transform.rotation.eulerAngles;
			currentEulerAngles.y = sawRotation * 90;
			
			Quaternion euler = new Quaternion();
			euler.eulerAngles = currentEulerAngles;
			
			sawRig.transform.rotation = euler;
		}
		
		if(Input.GetKeyDown(KeyCode.D)) {
			
			// D and F cycle through the three saw types by their integer values, with wraparound.
			int sawTypeInt = (int)(sawType);
			
			sawTypeInt--;
			
			if(sawTypeInt < 0) {
				sawTypeInt = 2;
			}

			sawType = (SawType)sawTypeInt;
		}
		
		if(Input.GetKeyDown(KeyCode.F)) {
			
			int sawTypeInt = (int)(sawType);
			
			sawTypeInt++;
			
			if(sawTypeInt > 2) {
				sawTypeInt = 0;
			}

			sawType = (SawType)sawTypeInt;
		}

		if(Input.GetKeyDown(KeyCode.C)) {

			//FIND ALL THE SAW BLADES AND SET THEIR ANGLES TO 0
			SawBlade[] blades = (SawBlade[])FindSceneObjectsOfType(typeof(SawBlade));

			foreach(SawBlade b in blades) {
				b.internalAngle = 0.0f;
			}
		}
	}

	public override void UpdateFromGame() {

		base.UpdateFromGame();

		// The speed is added once per UpdateFromGame call and not scaled by time. Motion rate
		// therefore follows how often the machine is updated.
		internalAngle += sawMovementSpeed;

		internalAngle = internalAngle % 360.0f;

		// Example: internalAngle 30, offset 60 and length 2 give sin(90°) × 2, which is 2 units of
		// displacement.
		float vel = Mathf.Sin(Mathf.Deg2Rad * (internalAngle + sawMovementOffset)) * sawMovementLength;

		if(sawType == SawType.SawType_UpDown) {
			// The position is recomputed from the machine's position on each call rather than
			// accumulated, so the rig oscillates around it.
			sawRig.transform.position = (transform.position) + (sawRig.transform.up * vel);
		}
		else if(sawType == SawType.SawType_SideToSide) {
			sawRig.transform.position = (transform.position) + (sawRig.transform.forward * vel);
		}
		else {
			sawRig.transform.position = (transform.position);
		}

		// The blade spins about its own forward axis, scaled by Time.deltaTime.
		sawObject.transform.RotateAround(sawObject.transform.forward, 10 * Time.deltaTime);
	}
}
