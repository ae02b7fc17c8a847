/*
 * Picks a hit sound by impact speed whenever this object collides, unless its own name marks it as
 * a ball or player, and destroys it once it falls below y = -100.
 */
using UnityEngine;

public class SuicidePill : MonoBehaviour {

	private GameObject fountain;

	private AudioClip[] splashClips = new AudioClip[7];

	private GameObject splashEffect;
	private GameObject water;

	private bool playedEffect = false; 

	private GameObject newSplash;
	
	void OnCollisionEnter(Collision collision) {
		// Checks this object's own name, not the other collider's.
		if (name.Contains("Ball") || name.Contains("BallFodder") || name.Contains("Player"))
			return;

		// Thresholds run from highest down, so a speed of 4.5 plays Hit3; speeds of 1 or less play
		// nothing.
		if (collision.relativeVelocity.magnitude > 6) {
			AudioManager.PlaySample("Hit1", 1f);
		} else {
			if (collision.relativeVelocity.magnitude > 5) {
				AudioManager.PlaySample("Hit2", 1f);
			} else {
				if (collision.relativeVelocity.magnitude > 4) {
					AudioManager.PlaySample("Hit3", 1f);
				} else {
					if (collision.relativeVelocity.magnitude > 3) {
						AudioManager.PlaySample("Hit4", 1f);
					} else {
						if (collision.relativeVelocity.magnitude > 2) {
							AudioManager.PlaySample("Hit5", 1f);
						} else {
							if (collision.relativeVelocity.magnitude > 1) {
								AudioManager.PlaySample("Hit6", 1f);
							}
						}
					}
				}
			}
		}
	}

	// Use this for initialization
	void Start () {
		water = GameObject.Find("Daylight Water");
	}
	
	// Update is called once per frame
	void Update () {
		// Removes objects that have fallen far below the level.
		if (transform.position.y < -100f) {
			Destroy(gameObject);
		}
	}
}
