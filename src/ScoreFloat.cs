/*
 * A floating score label. It sways along the world left axis through a full sine cycle and rises
 * at floatUpSpeed units per second. After drifting more than 2 units from its start, it destroys
 * its parent object.
 */
using UnityEngine;

public class ScoreFloat : MonoBehaviour {

	Vector3 m_position = Vector3.zero;
	Vector3 m_originalPosition = Vector3.zero;
	
	public float anglePerSecond = 180.0f;
	public float bounceSpeed = 1.0f;
	public float bounceWidth = 1.0f;
	public float floatUpSpeed = 1.0f;
	
	float m_angle = 0.0f;

	// Use this for initialization
	void Start () {
		m_position = transform.position;
		m_originalPosition = m_position;
	}
	
	// Update is called once per frame
	void Update () {

        Vector3 a = m_position + Vector3.left * bounceWidth * Mathf.Sin(m_angle);
		transform.position = a;

		// The sway is applied only when setting the displayed position and never to m_position.
		// The 2-unit distance check therefore measures only the rise.
		m_position.y += floatUpSpeed * Time.deltaTime;
		
		m_angle += bounceSpeed * Time.deltaTime;
		
		if(m_angle > Mathf.PI * 2) {
			m_angle = 0.0f;
		}

		if(Vector3.Distance(m_originalPosition, m_position) > 2.0f) {
			// Destroys the parent object, so the whole label goes and not just this component's
			// object.
			Destroy(transform.parent.gameObject);
		}
	}
}
