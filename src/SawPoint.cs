/*
 * Each physics step a collider stays in this trigger, logs it and hits its GameLogic for 50.
 */
using UnityEngine;

public class SawPoint : MonoBehaviour {

	void OnTriggerStay(Collider other) {
		Debug.Log("Saw point collided with: " + other.name);
		GameLogic gl = other.GetComponent<GameLogic>();
		if (gl != null) {
			gl.HitPlayer(50);
		}
	}
}
