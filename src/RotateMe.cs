using UnityEngine;

public class RotateMe : MonoBehaviour {

	/// <summary>
	/// Degrees per second around the world up axis; 90 turns a quarter each second.
	/// </summary>
	public float anglePerSecond=1; 
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		transform.Rotate(Vector3.up, anglePerSecond*Time.deltaTime);
	}
}
