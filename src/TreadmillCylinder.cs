/*
 * Turns a rigidbody each physics step at the linked TreadmillController's treadmillSpeed in
 * degrees per second about y. It uses MoveRotation, so the physics engine drives the turn. tmc
 * must be assigned before the first FixedUpdate.
 */
using UnityEngine;

public class TreadmillCylinder : MonoBehaviour {

	public float treadmillSpeed = 1.0f;
	public Vector3 eulerAngleVelocity = new Vector3(0, 100, 0);
	public TreadmillController tmc = null;

	// Use this for initialization
	void Start () {
	
	}
	
	void FixedUpdate () {

		// Only y is replaced, so any x and z set in eulerAngleVelocity still add to the turn.
		eulerAngleVelocity.y = tmc.treadmillSpeed;

		Quaternion deltaRotation = Quaternion.Euler(eulerAngleVelocity * Time.deltaTime);

		rigidbody.MoveRotation(rigidbody.rotation * deltaRotation);

	}
}
