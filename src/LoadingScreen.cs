using UnityEngine;

public class LoadingScreen : MonoBehaviour {

	public GameObject objectToSpawn;
	public GameObject boundsObject;

	/// <summary>
	/// Static, so it keeps its value across scene changes.
	/// </summary>
	public static string targetLevel = "Frontend";

	public float objectDropInterval = 0.1f;
	private float m_lastTimeSpawnedBall;
	private float m_timeEntered;
	private AsyncOperation m_levelLoadAsync;

	private Object[] blocksToSpawn;

	void Start () {
		m_timeEntered = Time.time;
		blocksToSpawn = Resources.LoadAll("Blocks/");
	}

	void Update () {

		// At most one block spawns per frame: with interval 0.1 and the last spawn at 3.0, the
		// next comes on the first frame after 3.1.
		if (m_lastTimeSpawnedBall + objectDropInterval < Time.time) {
			Vector3 spawnPos = new Vector3(boundsObject.transform.position.x + Random.Range(-10.0f, 10.0f), boundsObject.transform.position.y, boundsObject.transform.position.z + Random.Range(-10.0f, 10.0f));
			// Integer Random.Range excludes its upper bound, so the index stays below Length.
			GameObject newObject = ((GameObject)Instantiate(blocksToSpawn[Random.Range(0, blocksToSpawn.Length)], spawnPos, Quaternion.identity));
			newObject.AddComponent<Rigidbody>();
			newObject.AddComponent<SuicidePill>();
			m_lastTimeSpawnedBall = Time.time;
		}

		// The null check starts the load only once, two seconds after Start.
		if (m_levelLoadAsync == null && m_timeEntered + 2.0f < Time.time)
		{
			m_levelLoadAsync = Application.LoadLevelAsync(targetLevel);
		}
	}

}
