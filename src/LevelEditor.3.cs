/*
 * Draws the level editor's windows for stamps, moving platforms, portals and the preview shot, and
 * moves blocks and travel points between the level data and platforms. Each window function is a
 * GUI.Window callback that runs on every GUI event, and its buttons flip the m_show* flags that
 * hand control from a placement window to its edit window and back. The m_currentlySelected*
 * fields are shared state: a placement window fills them with a data object and its scene objects,
 * and the edit windows and move helpers then read them. Edits are written both to the saved
 * definitions (Platform, Stamp, Portal, level block lists) and to the matching scene objects so
 * the two stay in step.
 */
using System;  
using System.Collections.Generic;  
using UnityEngine;

public partial class LevelEditor : MonoBehaviour
{
    /// <summary>
    /// Lets the user rename the selected stamp and shows the marking keys; Done returns to the
    /// stamp placement window. It reads m_currentlySelectedStamp without a null check, which holds
    /// because the New and Edit buttons in StampPlacementFunc only open this window with a stamp
    /// selected.
    /// </summary>
    void StampEditFunc(int windowID)
    {
        GUILayout.BeginVertical();

        GUILayout.Label("Stamp Name:");

        // TextField returns the edited text on every call, so writing it straight back renames the
        // stamp while the user types.
        m_currentlySelectedStamp.stampName = GUILayout.TextField(m_currentlySelectedStamp.stampName);

        GUILayout.BeginHorizontal();
        GUILayout.Box("Arrow Keys", GUILayout.MinWidth(100), GUILayout.MaxWidth(100));
        GUILayout.Label("Select Cursor Position");
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Box("A / Z", GUILayout.MinWidth(100), GUILayout.MaxWidth(100));
        GUILayout.Label("Change Cursor Height");
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Box("SPACE", GUILayout.MinWidth(100), GUILayout.MaxWidth(100));
        GUILayout.Label("Mark Block At Cursor");
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Box("X", GUILayout.MinWidth(100), GUILayout.MaxWidth(100));
        GUILayout.Label("Unmark Block At Cursor");
        GUILayout.EndHorizontal();


        GUILayout.Space(10);
        // Done goes back to the placement window before the stamp is checked, so both outcomes
        // below end in that window.
        if (GUILayout.Button("Done"))
        {						
            m_showStampEditMenu = false;
            m_showStampPlacementMenu = true;
			
			// A stamp with no marked blocks is not kept as the selection; the flag lets another
			// window report that no stamp was made. One with blocks is kept in the stamp files.
			if (m_currentlySelectedStamp.blocks.Count == 0)
			{
				m_showNoStamp = true;
                m_currentlySelectedStamp = null;
			}
			else
			{
				GameManager.SaveStamp(m_currentlySelectedStamp);
			}
				
		}
        GUILayout.EndVertical();

        // Called last so the controls above get their input first; with no rectangle the whole
        // window can be dragged.
        GUI.DragWindow();
    }


    /// <summary>
    /// Shows the marking keys for platform blocks; Done returns to the platform edit window.
    /// </summary>
    void EditPlatformBlocksFunc(int windowID)
    {
        GUILayout.BeginVertical();

        GUILayout.BeginHorizontal();
        GUILayout.Box("Arrow Keys", GUILayout.MinWidth(100), GUILayout.MaxWidth(100));
        GUILayout.Label("Select Cursor Position");
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Box("A / Z", GUILayout.MinWidth(100), GUILayout.MaxWidth(100));
        GUILayout.Label("Change Cursor Height");
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Box("SPACE", GUILayout.MinWidth(100), GUILayout.MaxWidth(100));
        GUILayout.Label("Mark Block At Cursor");
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Box("X", GUILayout.MinWidth(100), GUILayout.MaxWidth(100));
        GUILayout.Label("Unmark Block At Cursor");
        GUILayout.EndHorizontal();


        GUILayout.Space(10);
        if (GUILayout.Button("Done"))
        {						
            m_showPlatformBlocksEditMenu = false;
            m_showPlatformEditMenu = true;

            // Enumerating a Transform visits only its direct children, here the platform's blocks.
            // Each is set active again because this editor blinks them, and a block hidden at the
            // moment Done is pressed would otherwise stay hidden.
            Transform transform = m_currentlySelectedMovingPlatform.transform;
            foreach(Transform t in transform)
            {
                t.gameObject.active = true;
            }
		}
        GUILayout.EndVertical();

        GUI.DragWindow();
    }

    /// <summary>
    /// Edits the selected platform's name and motion values and opens its sub-editors. Every value
    /// is written both to the Platform data and to the live MovingPlatform, so the scene platform
    /// uses a new value at once.
    /// </summary>
    void PlatformEditFunc(int windowID)
    {
        GUILayout.BeginVertical();

        GUILayout.Label("Platform Name:");
        m_currentlySelectedPlatform.platformName = GUILayout.TextField(m_currentlySelectedPlatform.platformName);

        // Keeps the scene object's name equal to the data name, because PlatformPlacementFunc
        // finds the scene object by passing platformName to FindPlatformForName.
        m_currentlySelectedPlatformParent.name = m_currentlySelectedPlatform.platformName;
        
        
        GUILayout.Label("Speed:");
        float speed = 0F;
        // The field is rebuilt each call from the stored float. TryParse sets the out value to 0
        // when the text fails to parse, so an empty or non-numeric field stores 0, and the field
        // then shows "0".
        float.TryParse(GUILayout.TextField(m_currentlySelectedPlatform.speed.ToString()), out speed);        
        m_currentlySelectedPlatform.speed = speed;
        m_currentlySelectedMovingPlatform.speed = speed;

        GUILayout.Label("Time to wait at each point:");
        float timeAtpoint = 0F;
        float.TryParse(GUILayout.TextField(m_currentlySelectedPlatform.timeToWaitAtEachPoint.ToString()), out timeAtpoint);
        m_currentlySelectedPlatform.timeToWaitAtEachPoint = timeAtpoint;
        m_currentlySelectedMovingPlatform.timeToWaitAtPoint = timeAtpoint;

        GUILayout.Label("Close distance:");
        float closeDistance = 0F;
        float.TryParse(GUILayout.TextField(m_currentlySelectedPlatform.closeDistance.ToString()), out closeDistance);
        m_currentlySelectedPlatform.closeDistance = closeDistance;
        m_currentlySelectedMovingPlatform.closeDistance = closeDistance;


        // Each of these three buttons hides this window and shows one sub-editor; they rely on the
        // selection fields set by the placement window.
        if (GUILayout.Button("Set platform location..."))
        {
			m_showSetPlatformLocationMenu = true;
            m_showPlatformEditMenu = false;
        }
        
        if (GUILayout.Button("Edit platform blocks..."))
        {
            m_showPlatformEditMenu = false;
            m_showPlatformBlocksEditMenu = true;
        }

        if (GUILayout.Button("Set travel points..."))
        {
            m_showPlatformEditMenu = false;
            m_showPlatformPointsEditMenu = true;

            // The travel point markers are made visible here. GetComponentsInChildren includes the
            // point object itself as well as its descendants, so every renderer under each point
            // is enabled.
            Transform transform = m_currentlySelectedPlatformPointParent.transform;
            foreach (Transform t in transform)
            {
                MeshRenderer[] meshs = t.gameObject.GetComponentsInChildren<MeshRenderer>();
                foreach (Renderer r in meshs)
                {
                    r.enabled = true;
                }
            }
        }

        if (GUILayout.Button("Close"))
        {						
            m_showPlatformEditMenu = false;
            m_showPlatformPlacementMenu = true;
			
		}

        // Runs on every call while this window is open, not only when a value changes, so opening
        // the window marks the level dirty.
        m_levelIsDirty = true;

        GUILayout.EndVertical();

        GUI.DragWindow();
    }

    /// <summary>
    /// Moves the level block under the editor cursor into the platform. It aborts if the platform
    /// already has a block there, if no scene object under the level parent sits there, or if no
    /// level data block matches. Only after all three checks pass are the data and the scene object
    /// moved, so an abort leaves both lists unchanged. Positions are compared with Unity's Vector3
    /// ==, which treats vectors within a tiny distance as equal.
    /// </summary>
    private void MoveBlockFromLevelToPlatform(Platform platform, Transform platformBlocksParent)
    {        
		foreach (Block b in platform.platformBlocks)
		{
			if (b.position == m_editorCursor.transform.position)
			{
				Debug.Log("Block already exists in platform.... aborting MoveFromLevelToPlatform");
	            return;	
			}			
		}

        //ok, we have a point marked for adding to the platofrm!
        GameObject go = null;
        // Only direct children of the level parent are searched. There is no break, so if two
        // objects share the cursor position the last one wins.
        foreach (Transform p in m_levelParent.transform)
        {
            if (p.position == m_editorCursor.transform.position)
            {
                go = p.gameObject;
                Debug.Log("Found block in level at cursor location");
            }
        }

        if (go == null)
        {
            Debug.Log("Failed to find block in level.  Aborting MoveFromLevelToPlatform");
            return;
        }

        Block levelBlock = null;
        // Matched against the scene object's position rather than the cursor, so the data block
        // and the scene object found above refer to the same spot.
        foreach (Block b in m_currentLevel.blocks)
        {
            if (b.position == go.transform.position)
            {
                levelBlock = b;
			}
		}

		if (levelBlock == null)
		{
			Debug.Log("Oh dear no block found in level definition, block will be lost!  Aborting!");
            return;				
		}

		// The same Block instance moves from the level list to the platform list, so it is never
		// in both.
		m_currentLevel.blocks.Remove(levelBlock);
		platform.platformBlocks.Add(levelBlock);
				
        // The platform icon is parented to the block so it moves with it;
        // MoveBlockFromPlatformToLevel later finds it through GetComponentInChildren<Icon> and
        // destroys it.
        GameObject tempgo = (GameObject)Instantiate(iconObject);
        tempgo.guiTexture.texture = platformIcon;
        tempgo.transform.parent = go.transform;
        
        // Reparenting makes the block's transform follow the platform blocks object, which
        // CreatePlatformObjects gives the MovingPlatform and the kinematic Rigidbody.
        go.transform.parent = platformBlocksParent;

        Debug.Log("Block successfully moved to platform!");
    }

    /// <summary>
    /// Reverse of MoveBlockFromLevelToPlatform: finds the platform data block at the cursor, then
    /// the matching scene object under the platform's blocks parent, and refuses if the level
    /// already holds a block at that spot. Data lists and the scene parent are changed only after
    /// every check passes.
    /// </summary>
    private void MoveBlockFromPlatformToLevel(Platform platform, Transform platformBlocksParent)
    {
        Block platformBlock = null;
        foreach (Block b in platform.platformBlocks)
        {
			if (b.position == m_editorCursor.transform.position)
			{
			    Debug.Log("Level block found in platform.  Transferring...");
				platformBlock = b;
			}    
		}

		if (platformBlock == null)
		{
			Debug.Log("Level block was NOT found... it will be lost!");
            return;
		}

        //ok, we have a point marked for removal from the platform!
        GameObject go = null;
        foreach (Transform p in platformBlocksParent.transform)
        {
            if (p.position == m_editorCursor.transform.position)
            {
                go = p.gameObject;
                Debug.Log("Found block in platform at cursor location");
            }
        }

        if (go == null)
        {
            Debug.Log("Failed to find block in platform.  Aborting MoveFromPlatformToLevel");
            return;
        }

		// Checked before any list changes, so a refusal leaves the block on the platform.
		foreach (Block block in m_currentLevel.blocks)
		{
			if (block.position == go.transform.position)
			{
			   Debug.Log("Block already exists at location.  Aborting MoveFromPlatformToLevel");
			   return;
			}
		}

        platform.platformBlocks.Remove(platformBlock);
        m_currentLevel.blocks.Add(platformBlock);

        // The block is made active again first because the platform block editor blinks its
        // blocks, and the icon of a hidden block is not found.
        go.active = true;        

        //ok lets delete the icon too!
        Icon i = go.GetComponentInChildren<Icon>();
        // Destroy is deferred to the end of the frame; the icon's game object is removed, not just
        // the component.
        Destroy(i.gameObject);

        // Back under the level parent, so the level search in MoveBlockFromLevelToPlatform can
        // find the block again.
        go.transform.parent = m_levelParent.transform;

        Debug.Log("Block successfully moved to level!");        
    }

    /// <summary>
    /// Builds the scene hierarchy for a new platform under m_platformParent: a root named after the
    /// platform with PlatformParent, plus "MovementPoints" with PlatformPointsParent and
    /// "PlatformBlocks" with MovingPlatform. PlatformPlacementFunc finds the last two through
    /// GetComponentInChildren on the root, so it depends on this layout.
    /// </summary>
    private void CreatePlatformObjects(string platformName)
    {
        GameObject platformObject = new GameObject();
        platformObject.name = platformName;
        PlatformParent platformParent = platformObject.AddComponent<PlatformParent>();
        platformObject.transform.parent = m_platformParent.transform;

        GameObject platformPointsParent = new GameObject();
        platformPointsParent.name = "MovementPoints";
        platformPointsParent.transform.parent = platformObject.transform;
        // Both child objects sit at the root's origin, so points and blocks placed in world space
        // keep their world positions when parented.
        platformPointsParent.transform.localPosition = Vector3.zero;
        PlatformPointsParent pppointsParent = platformPointsParent.AddComponent<PlatformPointsParent>();

        
        GameObject platformBlocksParent = new GameObject();
        platformBlocksParent.name = "PlatformBlocks";
        platformBlocksParent.transform.parent = platformObject.transform;
        platformBlocksParent.transform.localPosition = Vector3.zero;
        MovingPlatform movingplatform = platformBlocksParent.AddComponent<MovingPlatform>();

        Rigidbody rb = platformBlocksParent.AddComponent<Rigidbody>();
        // A kinematic body is moved only by script, so physics forces and gravity do not act on
        // the platform.
        rb.isKinematic = true;
    }

    /// <summary>
    /// Builds a portal root with two end points made from the "PortalRed" and "PortalBlue" prefabs.
    /// The root is left at the scene root at the default origin, and both points sit at local zero,
    /// so a new portal starts with both ends at the world origin. The added PortalPoint components
    /// are stored on the root as pointA and pointB, which PortalPlacementFunc reads back.
    /// </summary>
    private void CreatePortalObjects(string portalName)
    {
        GameObject portalObject = new GameObject();
        portalObject.name = portalName;
        PortalParent portalParent = portalObject.AddComponent<PortalParent>();

        GameObject portalPointA = (GameObject)Instantiate(EditorManager.portals["PortalRed"]);
        portalPointA.name = "PortalPointA";
        portalPointA.transform.parent = portalObject.transform;
        portalPointA.transform.localPosition = Vector3.zero;
        portalParent.pointA = portalPointA.AddComponent<PortalPoint>();
                    
        GameObject portalPointB = (GameObject)Instantiate(EditorManager.portals["PortalBlue"]);
        portalPointB.name = "PortalPointB";
        portalPointB.transform.parent = portalObject.transform;
        portalPointB.transform.localPosition = Vector3.zero;
        portalParent.pointB = portalPointB.AddComponent<PortalPoint>();        
    }



    /// <summary>
    /// Clones a machine prefab into the level. OnStartup runs on the clone before the original's
    /// settings string is parsed into it. Then placement.settings is read back from the clone, so
    /// the saved record holds what the clone reports after parsing.
    /// </summary>
    private void CreateMachineObjectFromOriginal(GameObject original, Vector3 position, MachinePlacement placement, string name)
    {
        GameObject go = (GameObject)Instantiate(original);
        go.name = name;
        Machine m = go.GetComponent<Machine>();

        m.OnStartup();
		m.ParseSettings(original.GetComponent<Machine>().GetSettings());
        go.transform.position = position;
        go.transform.parent = m_machineParent.transform;


        placement.settings = m.GetSettings();

        // The machine icon is parented to the machine so it follows it.
        GameObject tempgo = (GameObject)Instantiate(iconObject);
        tempgo.guiTexture.texture = machineIcon;
        tempgo.transform.parent = go.transform;
    }


    /// <summary>
    /// Adds a travel point at the cursor to the platform data, a marker object under the points
    /// parent, and the live MovingPlatform.points array. A point already at the cursor plays the
    /// "Fail" sample and changes nothing.
    /// </summary>
    private void AddPointToPlatform(Platform platform, Transform platformPointsParent, Transform platformBlocksParent)
    {        
        foreach (Vector3 existingPoint in platform.platformPoints)
        {
            if (existingPoint == m_editorCursor.transform.position)
            {
                Debug.Log("Point already at this location.  Aborting...");            
                AudioManager.PlaySample("Fail", 1F);
                return;
            }
        }

        platform.platformPoints.Add(m_editorCursor.transform.position);

        //ok, we have a point marked for adding to the platofrm!
        GameObject point = (GameObject)Instantiate(EditorManager.pointers["Point"]);
        point.name = "PlatformPoint";
        point.transform.position = m_editorCursor.transform.position;
        point.transform.parent = platformPointsParent;

        AudioManager.PlaySample("BigPop", 1F);
        
        //and lets update the platform
        MovingPlatform movingplatform = platformBlocksParent.gameObject.GetComponent<MovingPlatform>();         
        // The array is grown by one by copying. For example, with 2 points a 2-element copy is
        // made, a 3-element array is created, the copy fills slots 0 and 1, and the new marker
        // goes in slot 2. With a null or empty array arraysize stays 0 and temppoints stays null,
        // so the new array has one slot holding the marker.
        Transform[] temppoints = null;
        int arraysize = 0;
        if (movingplatform.points != null)
        {
            if (movingplatform.points.Length > 0)
            {
                temppoints = new Transform[movingplatform.points.Length];
                movingplatform.points.CopyTo(temppoints, 0);
            }
            arraysize = movingplatform.points.Length;
        }
        
        movingplatform.points = new Transform[arraysize + 1];
        if (temppoints != null)
        {
            temppoints.CopyTo(movingplatform.points, 0);
            movingplatform.points[temppoints.Length] = point.transform;
        }
        else
        {
            movingplatform.points[0] = point.transform;
        }

        Debug.Log("Block successfully moved to level!");
    }

    /// <summary>
    /// Removes the travel point at the cursor. Nothing happens, and no sound plays, when the data
    /// has no point there. For example, with points A, B, C and the cursor on B, the data list
    /// becomes A, C, the points array is rebuilt as A, C, and B's marker is destroyed.
    /// </summary>
    private void RemovePointFromPlatform(Platform platform, Transform platformPointsParent, Transform platformBlocksParent)
    {
        if (platform.platformPoints.Contains(m_editorCursor.transform.position))
        {
            platform.platformPoints.Remove(m_editorCursor.transform.position);

            MovingPlatform movingplatform = platformBlocksParent.gameObject.GetComponent<MovingPlatform>();
            List<Transform> temp = new List<Transform>();
            // Every transform at the cursor is left out of the rebuilt array, while List.Remove
            // above drops only the first equal point.
            foreach (Transform point in movingplatform.points)
            {
                if (point.position != m_editorCursor.transform.position)
                {
                    temp.Add(point);
                }
            }

            movingplatform.points = new Transform[temp.Count];
            temp.CopyTo(movingplatform.points);

            // Only the first marker at the cursor is destroyed, because the loop breaks.
            foreach (Transform child in platformPointsParent)
            {
                if (child.position == m_editorCursor.transform.position)
                {
                    Destroy(child.gameObject);
                    break;
                }
            }
            AudioManager.PlaySample("BigPop", 1F);
        }
    }

    /// <summary>
    /// Lists the level's platforms and manages the selection. Choosing one fills all four platform
    /// selection fields and moves the cursor and selector to the platform's stored position.
    /// </summary>
    void PlatformPlacementFunc(int windowID)
    {
        GUILayout.BeginVertical();

        GUILayout.Label("Platforms (select one or click new):");
        scrollPositionPlatforms = GUILayout.BeginScrollView(scrollPositionPlatforms, GUILayout.Width(365), GUILayout.Height(110));
        foreach (Platform platform in m_currentLevel.platforms)
        {
            if (GUILayout.Button(platform.platformName))
            {
                m_currentlySelectedPlatform = platform;
                m_currentlySelectedPlatformParent = FindPlatformForName(platform.platformName);
                m_currentlySelectedMovingPlatform = m_currentlySelectedPlatformParent.GetComponentInChildren<MovingPlatform>();
                m_currentlySelectedPlatformPointParent = m_currentlySelectedPlatformParent.GetComponentInChildren<PlatformPointsParent>();
                m_editorCursor.transform.position = platform.position;
                m_selector.transform.position = platform.position;
            }
        }
        GUILayout.EndScrollView();

        GUILayout.Label("Operations:");
        if (GUILayout.Button("New..."))
        {
            // The new platform joins the level list before its name is chosen.
            Platform p1 = new Platform();
            m_currentLevel.platforms.Add(p1);

            bool unique = false;
            string newName = "NewPlatform";
            string testName = newName;
            int cnt = 0;
            // Tries "NewPlatform", then "NewPlatform0", "NewPlatform1" and so on. If the first two
            // are taken, the loop stops at "NewPlatform1". Uniqueness is checked against the scene
            // objects through FindPlatformForName, not against the data list.
            while (!unique)
            {
                PlatformParent pparent = FindPlatformForName(testName);
                if (pparent == null)
                {
                    unique = true;
                }
                else
                {
                    testName = newName + cnt.ToString();
                    cnt++;
                }
            }

            p1.platformName = testName;
            
            m_currentlySelectedPlatform = p1;

            CreatePlatformObjects(testName);

            // This lookup only succeeds after CreatePlatformObjects has made a root with that
            // name.
            m_currentlySelectedPlatformParent = FindPlatformForName(p1.platformName);
            m_currentlySelectedMovingPlatform = m_currentlySelectedPlatformParent.GetComponentInChildren<MovingPlatform>();
            m_currentlySelectedPlatformPointParent = m_currentlySelectedPlatformParent.GetComponentInChildren<PlatformPointsParent>();

            m_showPlatformPlacementMenu = false;
            m_showPlatformEditMenu = true;            
            m_editorCursor.transform.position = p1.position;
            m_selector.transform.position = p1.position;
        }

        // Edit and Delete appear only while a platform is selected.
        if (m_currentlySelectedPlatform != null)
        {
            if (GUILayout.Button("Edit..."))
            {
                m_editorCursor.transform.position = m_currentlySelectedPlatform.position;
                m_selector.transform.position = m_currentlySelectedPlatform.position;
                m_showPlatformPlacementMenu = false;
                m_showPlatformEditMenu = true;                                
            }

            if (GUILayout.Button("Delete..."))
            {
                m_currentLevel.platforms.Remove(m_currentlySelectedPlatform);                
                // The data entry and the whole scene hierarchy are removed together. All four
                // fields are then cleared so that other windows do not act on destroyed objects.
                DestroyObject(m_currentlySelectedPlatformParent.gameObject);

                m_currentlySelectedPlatform = null;
                m_currentlySelectedMovingPlatform = null;
                m_currentlySelectedPlatformParent = null;
                m_currentlySelectedPlatformPointParent = null;
            }

            // Checked again because Delete may have cleared the selection in this same call.
            if (m_currentlySelectedPlatform != null)
            {
                GUILayout.Label("Selected Platform: " + m_currentlySelectedPlatform.platformName);
            }
        }

		displayPlatformIcons = GUILayout.Toggle(displayPlatformIcons, "Display Platform Indicators");

        GUILayout.EndVertical();

        GUI.DragWindow();
    }


    /// <summary>
    /// Makes the stamp's parent at the position, in place of the one before, holding an instance
    /// of each of its blocks at its stored position.
    /// </summary>
    private void CreateStampObjects(Stamp s, Vector3 position)
    {
        if (m_currentlySelectedStampParent != null)
        {
            // Only one stamp preview exists at a time; the previous preview is destroyed first.
            DestroyObject(m_currentlySelectedStampParent);
        }
        m_currentlySelectedStampParent = new GameObject();
        m_currentlySelectedStampParent.name = s.stampName;
        m_currentlySelectedStampParent.transform.position = position;

        foreach (StampBlock sb in s.blocks)
        {
            GameObject go = (GameObject)Instantiate(EditorManager.blocks[sb.blockName]);
            go.name = sb.blockName;
            // The position is set before parenting, and assigning transform.parent keeps the world
            // position. Blocks therefore land at their stored positions, and the position argument
            // only places the parent's own origin.
            go.transform.position = sb.position;
            Vector3 rotAmount = go.transform.rotation.eulerAngles;
            // Only the Y angle is replaced, keeping the prefab's X and Z rotation; orientation 3
            // gives 270 degrees about Y.
            rotAmount.y = sb.orientation * 90;
            Quaternion yrot = new Quaternion();
            yrot.eulerAngles = rotAmount;
            go.transform.rotation = yrot;
            go.transform.parent = m_currentlySelectedStampParent.transform;
        }
    }

    /// <summary>
    /// A linear search of GameManager.localStamps that returns the first stamp with that name, or
    /// null.
    /// </summary>
    private Stamp FindStampForName(string name)
    {
        foreach (Stamp stamp in GameManager.localStamps)
        {
            if (stamp.stampName == name)
            {
                return stamp;
            }
        }
		return null;
    }


    /// <summary>
    /// Shows the stamp keys, lists the saved stamps and manages the selection. Selecting or
    /// creating a stamp rebuilds its preview at the cursor.
    /// </summary>
    void StampPlacementFunc(int windowID)
    {
        GUILayout.BeginVertical();

        GUILayout.BeginHorizontal();
        GUILayout.Box("Arrow Keys", GUILayout.MinWidth(100), GUILayout.MaxWidth(100));
        GUILayout.Label("Select Cursor Position");
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Box("A / Z", GUILayout.MinWidth(100), GUILayout.MaxWidth(100));
        GUILayout.Label("Set Cursor Height");
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Box("SPACE", GUILayout.MinWidth(100), GUILayout.MaxWidth(100));
        GUILayout.Label("Apply Stamp");
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Box("X", GUILayout.MinWidth(100), GUILayout.MaxWidth(100));        
        GUILayout.Label("Delete Using Stamp");
        GUILayout.EndHorizontal();

        

        GUILayout.Label("Stamp (select one or click new):");
        scrollPositionStamps = GUILayout.BeginScrollView(scrollPositionStamps, GUILayout.Width(365), GUILayout.Height(110));
        foreach (Stamp stamp in GameManager.localStamps)
        {
            if (GUILayout.Button(stamp.stampName))
            {
                m_currentlySelectedStamp = stamp;
                CreateStampObjects(stamp, m_editorCursor.transform.position);
            }
        }
        GUILayout.EndScrollView();

        GUILayout.Label("Operations:");
        if (GUILayout.Button("New..."))
        {
            // This window does not add the new stamp to GameManager.localStamps. It reaches the
            // stamp store only through SaveStamp in StampEditFunc, and only if it has blocks.
            Stamp s1 = new Stamp();           

            bool unique = false;
            string newName = "NewStamp";
            string testName = newName;
            int cnt = 0;
            // Same naming scheme as platforms: "NewStamp", then "NewStamp0", "NewStamp1" and so
            // on, checked against GameManager.localStamps.
            while (!unique)
            {
                Stamp pparent = FindStampForName(testName);
                if (pparent == null)
                {
                    unique = true;
                }
                else
                {
                    testName = newName + cnt.ToString();
                    cnt++;
                }
            }

            s1.stampName = testName;

            m_currentlySelectedStamp = s1;            
            
            CreateStampObjects(s1, m_editorCursor.transform.position);

            m_showStampPlacementMenu = false;
            m_showStampEditMenu = true;
        }

        if (m_currentlySelectedStamp != null)
        {
            if (GUILayout.Button("Edit..."))
            {
                m_showStampPlacementMenu = false;
                m_showStampEditMenu = true;                                
            }


            if (GUILayout.Button("Delete..."))
            {
                // The selection is cleared right after deletion, so the label below is skipped in
                // this call.
                GameManager.DeleteStamp(m_currentlySelectedStamp);                
                m_currentlySelectedStamp = null;
            }

            if (m_currentlySelectedStamp != null)
            {
                GUILayout.Label("Selected Stamp: " + m_currentlySelectedStamp.stampName);
            }
        }


        GUILayout.EndVertical();

        GUI.DragWindow();
    }


    /// <summary>
    /// Same pattern as the platform window for portals: selecting one fills the portal selection
    /// fields from its PortalParent and moves the cursor to the stored positionA.
    /// </summary>
    void PortalPlacementFunc(int windowID)
    {
        GUILayout.BeginVertical();

        GUILayout.Label("Portals (select one or click new):");
        scrollPositionPlatforms = GUILayout.BeginScrollView(scrollPositionPlatforms, GUILayout.Width(365), GUILayout.Height(100));
        foreach (Portal portal in m_currentLevel.portals)
        {
            if (GUILayout.Button(portal.portalName))
            {
                m_currentlySelectedPortal = portal;
                m_currentlySelectedPortalParent = FindPortalForName(portal.portalName);

                m_currentlySelectedPortalPointA = m_currentlySelectedPortalParent.pointA;
                m_currentlySelectedPortalPointB = m_currentlySelectedPortalParent.pointB;

                m_editorCursor.transform.position = portal.positionA;
                m_selector.transform.position = portal.positionA;
            }
        }
        GUILayout.EndScrollView();

        GUILayout.Label("Operations:");
        if (GUILayout.Button("New..."))
        {
            Portal p1 = new Portal();
            m_currentLevel.portals.Add(p1);

            // Tries "NewPortal", then "NewPortal0", "NewPortal1" and so on, checked through
            // FindPortalForName.
            bool unique = false;
            string newName = "NewPortal";
            string testName = newName;
            int cnt = 0;
            while (!unique)
            {
                PortalParent pparent = FindPortalForName(testName);
                if (pparent == null)
                {
                    unique = true;
                }
                else
                {
                    testName = newName + cnt.ToString();
                    cnt++;
                }
            }

            p1.portalName = testName;
            
            m_currentlySelectedPortal = p1;

            CreatePortalObjects(testName);

            m_currentlySelectedPortalParent = FindPortalForName(p1.portalName);

            m_currentlySelectedPortalPointA = m_currentlySelectedPortalParent.pointA;
            m_currentlySelectedPortalPointB = m_currentlySelectedPortalParent.pointB;

            m_showPortalPlacementMenu = false;
            m_showPortalEditMenu = true;
            // Uses the scene position of point A, which for a new portal is the world origin
            // because CreatePortalObjects leaves the root there.
            m_editorCursor.transform.position = m_currentlySelectedPortalParent.pointA.transform.position;
            m_selector.transform.position = m_currentlySelectedPortalParent.pointA.transform.position;
        }

        if (m_currentlySelectedPortal != null)
        {
            if (GUILayout.Button("Edit..."))
            {
                m_editorCursor.transform.position = m_currentlySelectedPortalParent.pointA.transform.position;
                m_selector.transform.position = m_currentlySelectedPortalParent.pointA.transform.position;
                m_showPortalPlacementMenu = false;
                m_showPortalEditMenu = true;                                
            }

            if (GUILayout.Button("Delete..."))
            {
                m_currentLevel.portals.Remove(m_currentlySelectedPortal);                
                // The data entry and the scene hierarchy are removed together, and all four
                // selection fields are cleared so that no window keeps a destroyed reference.
                DestroyObject(m_currentlySelectedPortalParent.gameObject);

                m_currentlySelectedPortal = null;
                m_currentlySelectedPortalParent = null;
                m_currentlySelectedPortalPointA = null;
                m_currentlySelectedPortalPointB = null;
            }

            if (m_currentlySelectedPortal != null)
            {
                GUILayout.Label("Selected Portal: " + m_currentlySelectedPortal.portalName);
            }
        }

        GUILayout.EndVertical();

        GUI.DragWindow();
    }

    /// <summary>
    /// Set copies the editor camera's position and orthographic size into the level as its preview
    /// shot; nothing is stored until the button is pressed.
    /// </summary>
    void PreviewScreenFunc(int windowID)
    {
        GUILayout.BeginVertical();

        GUILayout.BeginHorizontal();
        GUILayout.Box("Arrow Keys", GUILayout.MinWidth(100), GUILayout.MaxWidth(100));
        GUILayout.Label("Select Cursor Position");
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Box("A / Z", GUILayout.MinWidth(100), GUILayout.MaxWidth(100));
        GUILayout.Label("Change Cursor Height");
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Box("- / +", GUILayout.MinWidth(100), GUILayout.MaxWidth(100));
        GUILayout.Label("Set Zoom");
        GUILayout.EndHorizontal();



        GUILayout.Space(10);
        if (GUILayout.Button("Set"))
        {		
            m_currentLevel.previewScreenPosition = m_editorCamera.transform.position;
            // For an orthographic camera this is half the visible height in world units, so it
            // stores the zoom.
            m_currentLevel.previewScreenZoom = m_editorCamera.camera.orthographicSize;
        }
        GUILayout.EndVertical();

        GUI.DragWindow();
    }
}
