using UnityEngine;

/// <summary>
/// Eases the camera after followTarget, keeping the offset it had from the target when it started
/// following it.
/// </summary>
public class LazyFollowBall : MonoBehaviour {

	public Transform followTarget;

	/// <summary>
	/// How quickly the camera closes the gap: the share of it covered per second.
	/// </summary>
	public float smoothing = 5.0f;

	private Transform m_currentTarget;
	private Vector3 m_offset = Vector3.zero;

	void LateUpdate() {

		// A destroyed target compares equal to null, so the camera just stops.
		if(followTarget == null) {
			m_currentTarget = null;
			return;
		}

		// A new target keeps the camera where it is: the offset is taken again from here.
		if(followTarget != m_currentTarget) {
			m_currentTarget = followTarget;
			m_offset = transform.position - followTarget.position;
		}

		Vector3 goal = followTarget.position + m_offset;

		transform.position = Vector3.Lerp(transform.position, goal, Mathf.Clamp01(smoothing * Time.deltaTime));
	}
}
