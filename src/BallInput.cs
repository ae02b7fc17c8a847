using UnityEngine;

/// <summary>
/// Rolls the ball with the arrow keys or the left stick, in the direction the camera looks, jumps
/// from the ground (Space / O) and brakes (Left Shift / U), only while the level is being played.
/// </summary>
public class BallInput : MonoBehaviour {

	/// <summary>
	/// The camera the controls are taken relative to; GameLogic and the editor set it.
	/// </summary>
	public new Camera camera;

	/// <summary>
	/// Speed gained per second while a direction is held (whatever the ball's mass).
	/// </summary>
	public float rollForce = 6.0f;

	/// <summary>
	/// Rolling stops adding speed at this ground speed, in units per second.
	/// </summary>
	public float maxRollSpeed = 5.0f;

	/// <summary>
	/// Upward speed a jump gives: 6 reaches about 1.8 units against gravity 9.81, so a block clears.
	/// </summary>
	public float jumpSpeed = 6.0f;

	/// <summary>
	/// Share of the ground speed taken off per second while braking.
	/// </summary>
	public float brakeStrength = 4.0f;

	/// <summary>
	/// A contact counts as ground when its normal's up part is at least this.
	/// </summary>
	public float groundNormalY = 0.5f;

	private bool m_grounded = false;
	private bool m_jumpRequested = false;
	private bool m_brakeRequested = false;

	void Update() {

		if(GameLogic.currentState != GameLogic.LevelState.LevelState_Playing) {
			m_jumpRequested = false;
			m_brakeRequested = false;
			return;
		}

		// Presses are read once a frame and kept for the next physics step, which need not fall in
		// every frame.
		if(Input.GetKeyDown(KeyCode.Space) || OuyaInputManager.GetButtonDown("O", OuyaSDK.OuyaPlayer.player1)) {
			m_jumpRequested = true;
		}

		if(OuyaInputManager.GetButtonDown("U", OuyaSDK.OuyaPlayer.player1)) {
			m_brakeRequested = true;
		}
	}

	void FixedUpdate() {

		bool grounded = m_grounded;
		// Contacts come again after this step, so ground only counts from the last one.
		m_grounded = false;

		Rigidbody body = rigidbody;

		if(GameLogic.currentState != GameLogic.LevelState.LevelState_Playing) {
			m_jumpRequested = false;
			m_brakeRequested = false;
			return;
		}

		Vector3 forward = Flatten(camera.transform.forward);
		Vector3 right = Flatten(camera.transform.right);

		Vector3 direction = Vector3.zero;

		if(Input.GetKey(KeyCode.UpArrow) || GameManager.OuyaLeftStickUp()) {
			direction += forward;
		}
		if(Input.GetKey(KeyCode.DownArrow) || GameManager.OuyaLeftStickDown()) {
			direction -= forward;
		}
		if(Input.GetKey(KeyCode.RightArrow) || GameManager.OuyaLeftStickRight()) {
			direction += right;
		}
		if(Input.GetKey(KeyCode.LeftArrow) || GameManager.OuyaLeftStickLeft()) {
			direction -= right;
		}

		if(direction.sqrMagnitude > 0.0f) {

			direction = direction.normalized;

			// Speed already going this way; past maxRollSpeed the push stops, so the ball does not
			// speed up for ever on the frictionless ground.
			float along = Vector3.Dot(body.velocity, direction);

			if(along < maxRollSpeed) {
				body.AddForce(direction * rollForce, ForceMode.Acceleration);
			}
		}

		if(Input.GetKey(KeyCode.LeftShift) || m_brakeRequested) {

			float keep = Mathf.Clamp01(1.0f - brakeStrength * Time.deltaTime);

			Vector3 velocity = body.velocity;
			velocity.x *= keep;
			velocity.z *= keep;
			body.velocity = velocity;
			body.angularVelocity = body.angularVelocity * keep;
		}
		m_brakeRequested = false;

		if(m_jumpRequested && grounded) {
			body.AddForce(Vector3.up * jumpSpeed, ForceMode.VelocityChange);
		}
		m_jumpRequested = false;
	}

	void OnCollisionEnter(Collision collision) {
		CheckGround(collision);
	}

	void OnCollisionStay(Collision collision) {
		CheckGround(collision);
	}

	/// <summary>
	/// Stops the ball where it is.
	/// </summary>
	public void ResetPhysics() {

		m_jumpRequested = false;
		m_brakeRequested = false;

		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
	}

	private void CheckGround(Collision collision) {

		foreach(ContactPoint contact in collision.contacts) {
			if(contact.normal.y >= groundNormalY) {
				m_grounded = true;
			}
		}
	}

	/// <summary>
	/// The direction laid onto the ground plane.
	/// </summary>
	private static Vector3 Flatten(Vector3 direction) {

		direction.y = 0.0f;
		return direction.normalized;
	}
}
