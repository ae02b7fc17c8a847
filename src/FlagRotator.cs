using UnityEngine;

public class FlagRotator : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
		if(Camera.main != null)
		{
			transform.LookAt(Camera.main.transform.position, Vector3.up);
			Quaternion rotation = transform.rotation;
			Vector3 angles = rotation.eulerAngles;
			// Only yaw is kept, so the flag turns to the camera but stays upright.
			angles.x = 0.0f;
			angles.z = 0.0f;
			rotation.eulerAngles = angles;
			transform.rotation = rotation;
		}
	}
}
