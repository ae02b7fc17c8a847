/*
 * Scrolls the visual's main texture and bump map offsets along x at treadmillSpeed per second to
 * show belt motion. When there is a parent, Start copies the speed from the TreadmillController on
 * it.
 */
using UnityEngine;

public class Treadmill : MonoBehaviour {

	public Transform visualElement = null;
	public TreadmillController tmc = null;

	public float treadmillSpeed = 1.0f;

	// Use this for initialization
	public void Start () {

		if(transform.parent != null) {
			GameObject go = transform.parent.gameObject;
			TreadmillController t = go.GetComponent<TreadmillController>();
			treadmillSpeed = t.treadmillSpeed;
		}
	}
	
	// Update is called once per frame
	public void Update () {

		Vector2 offset = visualElement.renderer.material.mainTextureOffset;
		offset.x += -treadmillSpeed * Time.deltaTime;
		// Both maps get the same offset so that surface detail scrolls together with the colour.
		visualElement.renderer.material.SetTextureOffset("_MainTex", offset);
		visualElement.renderer.material.SetTextureOffset("_BumpMap", offset);
	}
}
