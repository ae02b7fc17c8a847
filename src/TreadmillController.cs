/*
 * A Machine that builds a belt from treadmillLength one-unit sections laid along its right axis.
 * It creates physics sections that carry rigidbodies and box colliders, plus visual copies. Each
 * game update slides every physics section along the right axis and shrinks its collider past the
 * belt's far end. Once a section travels a full length it is sent back to the start, and all
 * sections are rebuilt if any was destroyed. OnStartup must run before UpdateFromGame, because
 * sections is filled there.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

public class TreadmillController : Machine {

	/// <summary>
	/// These integer values are saved in settings. They map to y rotations of 0 for XAxis, 90 for
	/// ZAxis, 180 for XAxisInverted and 270 for ZAxisInverted, which does not follow the numeric
	/// order.
	/// </summary>
	public enum Direction {

		XAxis = 0,
		XAxisInverted = 1,
		ZAxis = 2,
		ZAxisInverted = 3
	};

	public GameObject treadmillSection;
	public GameObject treadmillSectionVisuals;
	public float treadmillSpeed = 1.0f;
	public int treadmillLength = 1;
	public Direction treadmillDirection = Direction.XAxis;

	/// <summary>
	/// Tracks only the physics sections. The visual copies are reached only when CreateSections
	/// clears all children.
	/// </summary>
	private GameObject[] sections;
	private int m_treadmillRotation = 0;

	void CreateSections() {
	
		//Remove past sections...
		foreach(Transform t in transform) {
			// Unity defers Destroy until later in the frame, so the old children still exist while
			// the new ones are added.
			Destroy(t.gameObject);
		}

		sections = new GameObject[treadmillLength];

		//Movement hitboxes...
		for(int i = 0; i < treadmillLength; i++) {
			sections[i] = (GameObject)Instantiate(treadmillSection, Vector3.zero, Quaternion.identity);
			sections[i].name = "Section - " + i;
			// Sections sit one unit apart along the machine's right axis. A length of 3 places
			// them at offsets 0, 1 and 2.
			sections[i].transform.position = transform.position + transform.right * i;
			sections[i].transform.rotation = transform.rotation;
			sections[i].transform.parent = transform;
		}

		//Visual representation...
		for(int i = 0; i < treadmillLength; i++) {
			GameObject section = (GameObject)Instantiate(treadmillSectionVisuals, Vector3.zero, Quaternion.identity);
			section.name = "Section - " + i;
			section.transform.position = transform.position + transform.right * i;
			section.transform.rotation = transform.rotation;
			section.transform.parent = transform;
		}
	}

	public override void ParseSettings(string settingsText) {

		base.ParseSettings(settingsText);

		foreach(KeyValuePair<string, string> pair in m_values) {
			
			switch(pair.Key) {
				
			case "treadmillSpeed":
				treadmillSpeed = float.Parse(pair.Value, CultureInfo.InvariantCulture);
				break;
			case "treadmillLength":
				treadmillLength = int.Parse(pair.Value);
				break;
			case "treadmillDirection":
				treadmillDirection = (Direction)(int.Parse(pair.Value));
				break;
			}

			// The direction is reapplied after every pair. A value outside 0 to 3 keeps the
			// current y angle.
			Vector3 euler = transform.rotation.eulerAngles;

			switch(treadmillDirection) {
				
			case Direction.XAxis:
				euler.y = 0;
				break;
			case Direction.ZAxis:
				euler.y = 90;
				break;
			case Direction.XAxisInverted:
				euler.y = 180;
				break;
			case Direction.ZAxisInverted:
				euler.y = 270;
				break;
			}

			Quaternion q = new Quaternion();
			q.eulerAngles = euler;
			
			transform.rotation = q;
		}
	}
	
	public override string GetSettings() {

		return
			"treadmillSpeed=" + treadmillSpeed.ToString(CultureInfo.InvariantCulture) + "," +
			"treadmillLength=" + treadmillLength.ToString() + "," +
			"treadmillDirection=" + ((int)(treadmillDirection)).ToString()
			;
	}
	
	public override string GetMachineName() {
		return "Treadmill";
	}
	
	public override void OnStartup() {
		
		base.OnStartup();

		CreateSections();
	}
	
	public override string GetEditorString() {
		return "V / B - Change Treadmill Speed\n" +
			"H / J - Change Treadmill Length\n" +
			"N / M - Change Treadmill Direction\n"
			;
	}
	
	public override void UpdateFromEditor() {

		if(Input.GetKeyDown(KeyCode.N)) {
			
			// m_treadmillRotation is not set from loaded settings, so the first N or M press steps
			// from index 0 whatever direction was loaded.
			m_treadmillRotation--;
			
			if(m_treadmillRotation < 0) {
				m_treadmillRotation = 3;
			}
			
			Vector3 currentEulerAngles = transform.rotation.eulerAngles;
			currentEulerAngles.y = m_treadmillRotation * 90;
			
			Quaternion q = new Quaternion();
			q.eulerAngles = currentEulerAngles;

			transform.rotation = q;

			// Turns the quarter-turn index back into the matching Direction so that saved settings
			// follow the new rotation.
			switch(m_treadmillRotation) {

			case 0:
				treadmillDirection = Direction.XAxis;
				break;
			case 1:
				treadmillDirection = Direction.ZAxis;
				break;
			case 2:
				treadmillDirection = Direction.XAxisInverted;
				break;
			case 3:
				treadmillDirection = Direction.ZAxisInverted;
				break;
			}

			// Sections are rebuilt so their positions follow the new right axis.
			CreateSections();
		}
		
		if(Input.GetKeyDown(KeyCode.M)) {
			
			m_treadmillRotation++;
			
			if(m_treadmillRotation > 3) {
				m_treadmillRotation = 0;
			}
			
			Vector3 currentEulerAngles = transform.rotation.eulerAngles;
			currentEulerAngles.y = m_treadmillRotation * 90;
			
			Quaternion q = new Quaternion();
			q.eulerAngles = currentEulerAngles;
			
			transform.rotation = q;

			switch(m_treadmillRotation) {

			case 0:
				treadmillDirection = Direction.XAxis;
				break;
			case 1:
				treadmillDirection = Direction.ZAxis;
				break;
			case 2:
				treadmillDirection = Direction.XAxisInverted;
				break;
			case 3:
				treadmillDirection = Direction.ZAxisInverted;
				break;
			}

			CreateSections();
		}
		
		if(Input.GetKeyDown(KeyCode.H)) {
			
			// The length stays between 1 and 100, and each press rebuilds the sections.
			treadmillLength--;
			
			if(treadmillLength < 1) {
				treadmillLength = 1;
			}
			
			CreateSections();
		}
		
		if(Input.GetKeyDown(KeyCode.J)) {
			
			treadmillLength++;
			
			if(treadmillLength > 100) {
				treadmillLength = 100;
			}
			
			CreateSections();
		}
		
		if(Input.GetKeyDown(KeyCode.V)) {
			
			// Speed steps by 1 within the range 1 to 16. It is copied to every child Treadmill so
			// their texture scrolling matches.
			treadmillSpeed -= 1;
			
			if(treadmillSpeed < 1) {
				treadmillSpeed = 1;
			}

			Treadmill[] tms = (Treadmill[])GetComponentsInChildren<Treadmill>();

			foreach(Treadmill tm in tms) {
				tm.treadmillSpeed = treadmillSpeed;
			}
		}
		
		if(Input.GetKeyDown(KeyCode.B)) {
			
			treadmillSpeed += 1;
			
			if(treadmillSpeed > 16) {
				treadmillSpeed = 16;
			}

			Treadmill[] tms = (Treadmill[])GetComponentsInChildren<Treadmill>();
			
			foreach(Treadmill tm in tms) {
				tm.treadmillSpeed = treadmillSpeed;
			}
		}
	}
	
	public override void UpdateFromGame() {
		
		base.UpdateFromGame();

		bool recreate = false;

		foreach(GameObject go in sections) {

			if(go != null) {

				// Moves the section along the machine's right axis at treadmillSpeed units per
				// second.
				go.rigidbody.MovePosition(go.rigidbody.position + transform.right * treadmillSpeed * Time.deltaTime);

				float gap = 0.0f;
				float scale = 1.0f;

				switch(treadmillDirection) {

				case Direction.XAxis:

					// Each case sets gap to the start of the last section's slot, then shrinks
					// sections that are past it. Example: machine at x = 0 with length 4 gives gap
					// 3, and a section at x = 3.4 gets scale 0.6.
					gap = transform.position.x + (treadmillLength - 1);
					
					if(go.rigidbody.position.x > gap) {
						float remainder = go.rigidbody.position.x - gap;
						scale = 1.0f - remainder;
					}
					else {
						scale = 1.0f;
					}

					break;

				case Direction.XAxisInverted:

					gap = transform.position.x - (treadmillLength - 1);
					
					if(go.rigidbody.position.x < gap) {
						float remainder = Mathf.Abs(go.rigidbody.position.x - gap);
						scale = 1.0f - remainder;
					}
					else {
						scale = 1.0f;
					}

					break;

				case Direction.ZAxis:

					// A 90-degree y turn points the right axis along world -z, so this case
					// subtracts from z and tests with less-than. The 270-degree case points along
					// +z.
					gap = transform.position.z - (treadmillLength - 1);

					if(go.rigidbody.position.z < gap) {
						float remainder = Mathf.Abs(go.rigidbody.position.z - gap);
						scale = 1.0f - remainder;
					}
					else {
						scale = 1.0f;
					}

					break;

				case Direction.ZAxisInverted:

					gap = transform.position.z + (treadmillLength - 1);

					if(go.rigidbody.position.z > gap) {
						float remainder = Mathf.Abs(go.rigidbody.position.z - gap);
						scale = 1.0f - remainder;
					}
					else {
						scale = 1.0f;
					}

					break;
				}

				// The clamp keeps scale between 0 and 1. A section more than a unit past the gap
				// gets a zero-width collider instead of a negative one.
				scale = Mathf.Clamp(scale, 0.0f, 1.0f);

				BoxCollider bc = go.GetComponent<BoxCollider>();

				Vector3 size = bc.size;

				Vector3 center = bc.center;
				
				size.x = scale;
				// Scale 1 gives a full-width box centred at 0. Scale 0.6 gives width 0.6 centred
				// at -0.4.
				center.x = -1.0f + scale;

				bc.size = size;
				bc.center = center;

				switch(treadmillDirection) {
					
				case Direction.XAxis:

					// A section more than a full length past the machine's position is moved
					// straight back to it, which makes the belt loop.
					if(go.rigidbody.position.x > transform.position.x + treadmillLength) {
						go.rigidbody.position = transform.position;
					}

					break;

				case Direction.XAxisInverted:

					if(go.rigidbody.position.x < transform.position.x - treadmillLength) {
						go.rigidbody.position = transform.position;
					}

					break;

				case Direction.ZAxis:

					if(go.rigidbody.position.z < transform.position.z - treadmillLength) {
						go.rigidbody.position = transform.position;
					}

					break;

				case Direction.ZAxisInverted:

					if(go.rigidbody.position.z > transform.position.z + treadmillLength) {
						go.rigidbody.position = transform.position;
					}
					
					break;
				}

			}
			else {
				// A destroyed section reads as null. The whole set is rebuilt after the loop
				// rather than during it, because CreateSections replaces the array being iterated.
				recreate = true;
			}
		}

		if(recreate == true) {
			CreateSections();
		}
	}
}
