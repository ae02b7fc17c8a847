/*
 * Animates a collectible that spins, bobs and scales its visual to its current score value. The
 * value counts down against GameLogic.currentSecondsGlobal. When the object named "Player" touches
 * it, it adds the value to GameLogic.score, spawns a floating score label and destroys itself.
 * Start must run before Update, because it fixes the base score, the random deviation and the
 * original scale that the later scaling divides by.
 */
using UnityEngine;

public class Pickup : MonoBehaviour {

	Vector3 m_position = Vector3.zero;
	Vector3 m_originalScale = Vector3.zero;

	public float anglePerSecond = 180.0f;
	public float bounceSpeed = 1.0f;
	public float bounceHeight = 1.0f;
	public int scoreForPickup = 50;
	public int scoreDeviation = 0;

	public bool platformPickUp = false;

	public GameObject scoreObject;

	public Transform visualObject;

	public int m_originalScore = 0;
	int m_scoreDeviationAmount = 0;

	float m_angle = 0.0f;

	public bool setForPickup = false;

	// Use this for initialization
	void Start () {
		// The integer overload of Random.Range excludes its upper bound, so with scoreDeviation 5
		// the deviation is between -5 and 4.
		m_scoreDeviationAmount = Random.Range(-scoreDeviation, scoreDeviation);

		// The visual size follows the score relative to its base. A base of 50 with deviation -10
		// gives delta 0.8, so the visual starts at 80% of its authored scale.
		float delta = (float)(scoreForPickup + m_scoreDeviationAmount) / (float)(scoreForPickup);

		m_originalScore = scoreForPickup;
		scoreForPickup += m_scoreDeviationAmount;

		m_originalScale = visualObject.localScale;

		m_position = transform.position;

		visualObject.localScale = new Vector3(delta * m_originalScale.x, delta * m_originalScale.y,
		                                      delta * m_originalScale.z);
	}
	
	// Update is called once per frame
	void Update () {

		if(setForPickup == false) {
			if(platformPickUp) {
				// Platform pickups bob from their local position so they ride along with a moving
				// parent. Other pickups bob around the world position captured in Start.
				Vector3 newPosition = transform.localPosition + Vector3.up * bounceHeight * Mathf.Sin(m_angle);
				visualObject.RotateAround(Vector3.up, anglePerSecond * Time.deltaTime);
				visualObject.localPosition = newPosition;
			}
			else {
				Vector3 newPosition = m_position + Vector3.up * bounceHeight * Mathf.Sin(m_angle);
				visualObject.RotateAround(Vector3.up, anglePerSecond * Time.deltaTime);
				visualObject.position = newPosition;
			}

			m_angle += bounceSpeed * Time.deltaTime;
			
			// m_angle only spans 0 to PI, so the sine never goes negative. The bob stays at or
			// above rest height and restarts from the bottom.
			if(m_angle > Mathf.PI) {
				m_angle = 0.0f;
			}
		}

		// The value falls as GameLogic.currentSecondsGlobal grows. For example, base 50, deviation
		// 4 and 10 seconds give 44. Once the result would go negative, the last value is kept.
		if(m_originalScore + m_scoreDeviationAmount - GameLogic.currentSecondsGlobal >= 0) {
			scoreForPickup = m_originalScore + m_scoreDeviationAmount - GameLogic.currentSecondsGlobal;
		}

		// A pickup whose value has reached zero pops and is removed instead of lingering.
		if(scoreForPickup == 0) {
			// Visual and sfx for pickup
			Destroy(gameObject);
			AudioManager.PlaySample("Pop", 0.25f);
		}

		// Uses the same ratio as Start, so the visual shrinks as the score counts down.
		float delta = (float)scoreForPickup / (float)m_originalScore;

		if(setForPickup == false) {
		visualObject.localScale = new Vector3(delta * m_originalScale.x, delta * m_originalScale.y,
		                                      delta * m_originalScale.z);
		}
	}

	void OnTriggerStay(Collider collider) {

		if(GameLogic.currentState != GameLogic.LevelState.LevelState_Playing && scoreObject) {
			return;
		}

		if(collider.transform.name != "Player") {
			return;
		}

		GameLogic.score += scoreForPickup;

		GameObject scoreScore = (GameObject)Instantiate(scoreObject, gameObject.transform.position,
		                             scoreObject.transform.rotation);

		// Writes the first two TextMesh components found, so the score prefab needs at least two.
		// Both show the same number.
		TextMesh[] meshes = scoreScore.GetComponentsInChildren<TextMesh>();
		meshes[0].text = scoreForPickup.ToString();
		meshes[1].text = scoreForPickup.ToString();

		Destroy(gameObject);

		AudioManager.PlaySample("Gem", 0.25f);
	}

	/// <summary>
	/// Same collection logic as OnTriggerStay, for pickups touched through a solid collider rather
	/// than a trigger.
	/// </summary>
	void OnCollisionStay(Collision collision) {

		if(GameLogic.currentState != GameLogic.LevelState.LevelState_Playing && scoreObject) {
			return;
		}

		if(collision.transform.name != "Player") {
			return;
		}
		
		GameLogic.score += scoreForPickup;
		
		GameObject scoreScore = (GameObject)Instantiate(scoreObject, gameObject.transform.position,
		                                                scoreObject.transform.rotation);
		
		TextMesh[] meshes = scoreScore.GetComponentsInChildren<TextMesh>();
		meshes[0].text = scoreForPickup.ToString();
		meshes[1].text = scoreForPickup.ToString();
		
		Destroy(gameObject);

		AudioManager.PlaySample("Gem", 0.25f);
	}
}
