/*
 * Moves a rigidbody platform through the points array in order. It eases toward the current point
 * with SmoothDamp, and once it is within closeDistance it waits timeToWaitAtPoint seconds. It then
 * advances to the next point, wrapping back to the first. The stepping only happens when
 * FixedUpdateInternal is called.
 */
using UnityEngine;

public class MovingPlatform : MonoBehaviour {

	public Transform[] points;
	public float speed = 1f;
	public float timeToWaitAtPoint = 1f;
	private float m_lastTimeArrivedAtPoint;
	private int m_currentIndex;
	private bool m_waiting;

	/// <summary>
	/// SmoothDamp state that is carried between calls by ref. speed is passed as the smooth time,
	/// so a larger value makes the platform slower.
	/// </summary>
	public Vector3 velocity = Vector3.zero;
	public float closeDistance = 0.1f;

	public void FixedUpdateInternal() {

		if(points != null && points.Length > 0) {

			// Resets the index to 0 if points has shrunk since the last call.
			if(m_currentIndex > points.Length - 1) {
				m_currentIndex = 0;
			}

			if(points[m_currentIndex] != null) {

				Vector3 pos = Vector3.SmoothDamp(gameObject.transform.position,
			                                points[m_currentIndex].position, ref velocity, speed);

				rigidbody.MovePosition(pos);
				
				// Arrival time is recorded only once per point. m_waiting stops the timestamp from
				// being refreshed on every step while the platform sits near the point.
				if(m_waiting == false && Vector3.Distance(points[m_currentIndex].position, gameObject.transform.position) < closeDistance) {
					m_lastTimeArrivedAtPoint = Time.time;
					m_waiting = true;
				}
				
				if(m_waiting == true && m_lastTimeArrivedAtPoint + timeToWaitAtPoint < Time.time) {
					m_waiting = false;
					m_currentIndex++;
					if(m_currentIndex == points.Length) {
						m_currentIndex = 0;
					}
				}
			}
		}
		
	}

	// Update is called once per frame
	void Update () {
	
	}
}
