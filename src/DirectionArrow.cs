/*
 * Draws a flat green two-point line from a stored position along a stored direction scaled by a
 * length, redrawn every frame from whatever values were set last.
 */
using UnityEngine;

public class DirectionArrow : MonoBehaviour {

	private float m_length = 0.0f;
	private Vector3 m_direction = Vector3.zero;
	private Vector3 m_position = Vector3.zero;
	private LineRenderer lr;

	// Use this for initialization
	void Start () {
	
		lr = gameObject.AddComponent<LineRenderer>();
		lr.material = new Material (Shader.Find("Particles/Additive"));
		lr.SetColors(Color.green, Color.green);
		lr.SetWidth(0.1f, 0.1f);
		lr.SetVertexCount(2);
	}

	public void SetPositionAndDirection(Vector3 position, Vector3 direction, float length)
	{
		m_position = position;
		m_direction = direction;
		m_length = length;
		// Dropping y keeps the line level; e.g. direction (1,2,0) with length 3 ends at position
		// plus (3,0,0), since the direction is not normalized.
		m_direction.y = 0.0f;
	}

	// Update is called once per frame
	void Update () {
	
		lr.SetPosition(0, m_position);
		lr.SetPosition(1, m_position + m_direction * m_length);
	}
}
