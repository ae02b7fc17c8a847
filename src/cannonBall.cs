/*
 * Marks the ball on any trigger contact, dealing 10 damage if the contact holds GameLogic, then
 * explodes it on the next Update.
 */
using UnityEngine;

public class CannonBall : MonoBehaviour {

	private bool m_explode = false;
	private bool m_exploding = false;

	void OnTriggerEnter(Collider other)
	{

		Debug.Log("Ball hit: " + other.gameObject.name);
		m_explode = true;
		GameLogic player = other.GetComponent<GameLogic>();
		if(player != null)
		{
			player.HitPlayer(10);
		}
	} 

	void Start () {
	
	}

	// Update is called once per frame
	void Update () {

		if(transform.position.y < -100.0f && !m_exploding)
		{
			Destroy(gameObject);
		}

		// The m_exploding flag keeps the explosion and sound from repeating each frame.
		if(m_explode && !m_exploding)
		{
			Detonator d = GetComponent<Detonator>();
			d.Explode();
			m_exploding = true;
			AudioManager.PlaySample("Explosion", 1.0f);
		}
	}
}
