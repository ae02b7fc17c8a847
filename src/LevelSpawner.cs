using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Builds a saved level for play outside the editor, the way the editor's LoadLevel builds it but
/// without the editor's icons, and hands the level's settings to the scene's GameLogic.
/// </summary>
public class LevelSpawner : MonoBehaviour
{
    /// <summary>
    /// The level to play; the host sets it before the level starts.
    /// </summary>
    public Level currentLevel = null;

    /// <summary>
    /// Everything the last ReloadLevel made at the top of its own hierarchy, removed by the next.
    /// </summary>
    private List<GameObject> m_spawned = new List<GameObject>();

    /// <summary>
    /// Removes the objects spawned before and builds currentLevel again.
    /// </summary>
    public void ReloadLevel()
    {
        // Both guard against a second run, so calling them on every reload is safe.
        EditorManager.Startup();
        AudioClipManager.Startup();

        // As in the editor, destruction waits for the end of the frame.
        foreach (GameObject spawned in m_spawned)
        {
            if (spawned != null)
            {
                Object.DestroyObject(spawned);
            }
        }
        m_spawned.Clear();

        // Cannon balls are fired by the machines and belong to the run being replaced.
        CannonBall[] cannonBalls = (CannonBall[])FindObjectsOfType(typeof(CannonBall));
        foreach (CannonBall cb in cannonBalls)
        {
            Object.DestroyObject(cb.gameObject);
        }

        GameObject levelParent = GameObject.Find("Level");
        GameObject levelRBParent = GameObject.Find("LevelRB");
        GameObject pickupParent = GameObject.Find("Pickups");
        GameObject platformParent = GameObject.Find("Platforms");
        GameObject machineParent = GameObject.Find("Machines");

        SpawnBlocks(levelParent, levelRBParent);
        SpawnPickups(pickupParent);
        SpawnPortals();
        SpawnPlatforms(platformParent);
        SpawnMachines(machineParent);

        // Only the static blocks are under the level parent, so the moving ones are never combined.
        StaticBatchingUtility.Combine(levelParent);

        SetupGameLogic();
    }

    private void Keep(GameObject spawned, GameObject parent)
    {
        if (parent != null)
        {
            spawned.transform.parent = parent.transform;
        }
        m_spawned.Add(spawned);
    }

    /// <summary>
    /// A block from its prefab, at its position, turned orientation quarter turns about y.
    /// </summary>
    private GameObject CreateBlock(Block block)
    {
        GameObject newBlockObject = (GameObject)Instantiate(EditorManager.blocks[block.blockName]);
        newBlockObject.name = block.blockName;
        newBlockObject.transform.position = block.position;

        // x and z keep the prefab's rotation.
        Vector3 blockEuler = newBlockObject.transform.rotation.eulerAngles;
        blockEuler.y = block.orientation * 90.0f;

        Quaternion quater = new Quaternion();
        quater.eulerAngles = blockEuler;
        newBlockObject.transform.rotation = quater;

        return newBlockObject;
    }

    private void SpawnBlocks(GameObject levelParent, GameObject levelRBParent)
    {
        foreach (Block block in currentLevel.blocks)
        {
            // Blocks whose name has no prefab are skipped, as in the editor.
            if (!EditorManager.blocks.ContainsKey(block.blockName))
            {
                continue;
            }

            GameObject newBlockObject = CreateBlock(block);

            if (block.isRigidBody)
            {
                // Loose blocks start asleep and light, and go under their own parent.
                newBlockObject.AddComponent<SuicidePill>();
                Rigidbody newBlockRB = newBlockObject.AddComponent<Rigidbody>();
                newBlockRB.Sleep();
                newBlockRB.mass = 0.1f;
                Keep(newBlockObject, levelRBParent);
            }
            else
            {
                Keep(newBlockObject, levelParent);
            }
        }
    }

    private void SpawnPickups(GameObject pickupParent)
    {
        foreach (PickupPlacement pickupPlacement in currentLevel.pickups)
        {
            if (!EditorManager.pickups.ContainsKey(pickupPlacement.pickupName))
            {
                continue;
            }

            GameObject newPickupObject = (GameObject)Instantiate(EditorManager.pickups[pickupPlacement.pickupName]);
            newPickupObject.name = pickupPlacement.pickupName;
            newPickupObject.transform.position = pickupPlacement.position;
            Keep(newPickupObject, pickupParent);
        }
    }

    /// <summary>
    /// Each portal is an empty object at the origin holding its red end A and blue end B, and each
    /// end's mirror shows the other end.
    /// </summary>
    private void SpawnPortals()
    {
        foreach (Portal portal in currentLevel.portals)
        {
            GameObject portalSet = new GameObject();
            portalSet.name = portal.portalName;
            PortalParent portalPair = portalSet.AddComponent<PortalParent>();
            m_spawned.Add(portalSet);

            GameObject portalA = CreatePortalEnd("PortalRed", "PortalPointA", portalSet, portal.positionA,
                                                 portal.rotationAX, portal.rotationAY);
            portalPair.pointA = portalA.AddComponent<PortalPoint>();

            GameObject portalB = CreatePortalEnd("PortalBlue", "PortalPointB", portalSet, portal.positionB,
                                                 portal.rotationBX, portal.rotationBY);
            portalPair.pointB = portalB.AddComponent<PortalPoint>();

            portalA.GetComponentInChildren<MirrorReflection>().reflectionSource = portalB.transform;
            portalB.GetComponentInChildren<MirrorReflection>().reflectionSource = portalA.transform;
        }
    }

    /// <summary>
    /// One portal end: turned rotationY quarter turns about y first, then rotationX about x.
    /// </summary>
    private GameObject CreatePortalEnd(string prefabName, string endName, GameObject portalSet, Vector3 position,
                                       int rotationX, int rotationY)
    {
        GameObject end = (GameObject)Instantiate(EditorManager.portals[prefabName]);
        end.name = endName;
        end.transform.parent = portalSet.transform;
        end.transform.position = position;

        Quaternion turnY = end.transform.rotation;
        Vector3 eulersY = turnY.eulerAngles;
        // FloorToInt keeps the multiples of 90 whole.
        eulersY.y = Mathf.FloorToInt(90.0f * rotationY);
        turnY.eulerAngles = eulersY;
        end.transform.rotation = turnY;

        // The x turn starts from the rotation that now holds the y turn.
        Quaternion turnX = end.transform.rotation;
        Vector3 eulersX = turnX.eulerAngles;
        eulersX.x = Mathf.FloorToInt(90.0f * rotationX);
        turnX.eulerAngles = eulersX;
        end.transform.rotation = turnX;

        return end;
    }

    /// <summary>
    /// Each platform: a root with a MovementPoints child for its waypoints (markers hidden) and a
    /// PlatformBlocks child, the kinematic body that MovingPlatform carries between them.
    /// </summary>
    private void SpawnPlatforms(GameObject platformParent)
    {
        foreach (Platform platform in currentLevel.platforms)
        {
            GameObject newPlatformObject = new GameObject();
            newPlatformObject.name = platform.platformName;
            newPlatformObject.transform.position = platform.position;
            newPlatformObject.AddComponent<PlatformParent>();
            Keep(newPlatformObject, platformParent);

            GameObject newPlatformPointsObject = new GameObject();
            newPlatformPointsObject.name = "MovementPoints";
            newPlatformPointsObject.transform.parent = newPlatformObject.transform;
            newPlatformPointsObject.transform.localPosition = Vector3.zero;
            newPlatformPointsObject.AddComponent<PlatformPointsParent>();

            GameObject newPlatformBlocksObject = new GameObject();
            newPlatformBlocksObject.name = "PlatformBlocks";
            newPlatformBlocksObject.transform.parent = newPlatformObject.transform;
            newPlatformBlocksObject.transform.localPosition = Vector3.zero;
            MovingPlatform movingPlatform = newPlatformBlocksObject.AddComponent<MovingPlatform>();
            Rigidbody movingKinematicRB = newPlatformBlocksObject.AddComponent<Rigidbody>();
            movingKinematicRB.isKinematic = true;

            movingPlatform.timeToWaitAtPoint = platform.timeToWaitAtEachPoint;
            movingPlatform.closeDistance = platform.closeDistance;
            movingPlatform.speed = platform.speed;

            foreach (Block block in platform.platformBlocks)
            {
                if (EditorManager.blocks.ContainsKey(block.blockName))
                {
                    GameObject newBlockObject = CreateBlock(block);
                    newBlockObject.transform.parent = newPlatformBlocksObject.transform;
                }
            }

            // In list order, which is the order the platform travels them.
            movingPlatform.points = new Transform[platform.platformPoints.Count];
            int i = 0;
            foreach (Vector3 point in platform.platformPoints)
            {
                GameObject marker = (GameObject)Instantiate(EditorManager.pointers["Point"]);
                marker.name = "PlatformPoint";
                marker.transform.position = point;
                marker.transform.parent = newPlatformPointsObject.transform;
                movingPlatform.points[i] = marker.transform;
                foreach (Renderer ren in marker.GetComponentsInChildren<Renderer>())
                {
                    ren.enabled = false;
                }
                i++;
            }
        }
    }

    /// <summary>
    /// Machines from their prefabs with the level's settings parsed before OnStartup; an empty
    /// machineType gives a bare Machine.
    /// </summary>
    private void SpawnMachines(GameObject machineParent)
    {
        foreach (MachinePlacement machine in currentLevel.machines)
        {
            if (machine.machineType.Length > 0)
            {
                GameObject machineObj = (GameObject)Instantiate(EditorManager.machines[machine.machineType]);
                machineObj.name = machine.machineName;
                machineObj.transform.position = machine.position;

                Machine machineComp = machineObj.GetComponent<Machine>();
                machineComp.ParseSettings(machine.settings);
                machineComp.OnStartup();

                Keep(machineObj, machineParent);
            }
            else
            {
                GameObject newMachineObject = new GameObject();
                newMachineObject.name = machine.machineName;
                newMachineObject.transform.position = machine.position;
                newMachineObject.AddComponent<Machine>();
                Keep(newMachineObject, null);
            }
        }
    }

    /// <summary>
    /// Hands the level's settings to the scene's GameLogic, as the editor's Run Level does.
    /// </summary>
    private void SetupGameLogic()
    {
        GameLogic logic = (GameLogic)FindObjectOfType(typeof(GameLogic));

        logic.playerStart = currentLevel.startPosition;
        logic.SetFinishLine(currentLevel.endPosition, currentLevel.endSize);
        logic.levelBallOutHeight = currentLevel.ballOutHeight;
        logic.levelParTime = currentLevel.parTime;
        logic.AssessmentAwesome = currentLevel.awesomeScore;

        // An empty track name falls back to the first music clip, as the editor's LoadLevel does.
        string track = currentLevel.musicTrackToPlay;
        if (track.Length == 0)
        {
            foreach (KeyValuePair<string, AudioClip> kvp in AudioClipManager.music)
            {
                track = kvp.Key;
                break;
            }
        }
        logic.levelMusic = AudioClipManager.music[track];
        logic.gameObject.renderer.material = EditorManager.materials[currentLevel.ballType];

        logic.PreviewCameraPerspective.transform.position = currentLevel.previewScreenPosition;
    }
}
