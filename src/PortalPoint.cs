/*
 * One end of a portal pair. In Start it fetches the PortalParent from its parent transform. When a
 * collider carrying a GameLogic component enters its trigger, it moves that body just behind the
 * opposite end and reflects its velocity about that end's forward axis. Start must run before the
 * first trigger, since portal is only set there.
 */
using UnityEngine;

public class PortalPoint : MonoBehaviour {

	PortalParent portal;

	// Use this for initialization
	void Start () {

		GameObject option = gameObject.transform.parent.gameObject;
		portal = option.GetComponent<PortalParent>();
	}
	
	// Update is called once per frame
	void Update () {

		GameObject player = GameObject.Find("Player");

		if(player != null) {

		}
	}

	void OnTriggerEnter(Collider collider) {

		Debug.Log("Hit " + gameObject.name);

		GameLogic l = collider.GetComponent<GameLogic>();

		if(l == null) {
			return;
		}

		// The opposite end is the destination, chosen by checking whether this is pointA.
		if(portal.pointA == this) {

			Vector3 vel;

			// An exit whose x Euler angle reads exactly 90 reflects the incoming velocity as it
			// is. Any other exit reflects the negated velocity.
			if(portal.pointB.transform.localEulerAngles.x == 90) {
				vel= Vector3.Reflect(collider.attachedRigidbody.velocity, portal.pointB.transform.forward);
			}
			else {
				vel= Vector3.Reflect(-collider.attachedRigidbody.velocity, portal.pointB.transform.forward);
			}
			// Places the body 0.2 units back along the exit's forward axis, so it appears just off
			// the exit point.
			collider.attachedRigidbody.MovePosition(portal.pointB.transform.position -
			                                        portal.pointB.transform.forward * 0.2f);
			collider.attachedRigidbody.velocity = vel;

			// A 90-degree exit also adds a push of 6 units against its forward axis after the
			// reflected velocity is set.
			if(portal.pointB.transform.localEulerAngles.x == 90) {
				Vector3 tempVel = collider.attachedRigidbody.velocity;
				tempVel += -portal.pointB.transform.forward * 6;
				collider.attachedRigidbody.velocity = tempVel;
			}
		}
		else {

			// Mirror of the branch above, with pointA as the exit.
			Vector3 vel;

			if(portal.pointA.transform.localEulerAngles.x == 90) {
				vel= Vector3.Reflect(collider.attachedRigidbody.velocity, portal.pointA.transform.forward);
			}
			else {
				vel= Vector3.Reflect(-collider.attachedRigidbody.velocity, portal.pointA.transform.forward);
			}
			collider.attachedRigidbody.MovePosition(portal.pointA.transform.position -
			                                        portal.pointA.transform.forward * 0.2f);
			collider.attachedRigidbody.velocity = vel;

			if(portal.pointA.transform.localEulerAngles.x == 90) {
				Vector3 tempVel = collider.attachedRigidbody.velocity;
				tempVel += -portal.pointA.transform.forward * 6;
				collider.attachedRigidbody.velocity = tempVel;
			}
		}
	}
}
