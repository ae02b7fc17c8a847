using System.Xml.Serialization;

using System.Collections.Generic;

using UnityEngine;

public partial class LevelEditor : MonoBehaviour
{

	void LevelListWindowFunc( int windowID )
	{

		GUILayout.Label("Local Levels:");
		
		
		scrollPositionQuality = GUILayout.BeginScrollView(scrollPositionQuality,GUILayout.Width(300),GUILayout.Height(150));
        // Each button loads its level at once unless unsaved edits exist; then the choice is
        // parked in m_pendingLevel and the list is swapped for the load confirmation, so no data
        // is lost by a single click.
        foreach (Level lvl in GameManager.levelList)
		{

			if (GUILayout.Button(lvl.levelName))
			{
				Level opened = (Level)new XmlSerializer(typeof(Level)).Deserialize(new System.IO.MemoryStream(GameManager.LevelXml(lvl)));
				if (m_levelIsDirty)
				{
					//last minute check to warn user if they're about to lose data...
					m_pendingLevel = opened;
					m_showLevelList = false;
					m_showLoadConfirmation = true;
				}
				else
				{
					LoadLevel(opened);
					
					// Lighting is only touched when the loaded level's setting differs from the
					// current one, so m_lightsOn must always mirror the light state or this check
					// will skip a needed switch.
					if (m_currentLevel.lightsOn != m_lightsOn)
					{
						if (m_currentLevel.lightsOn)
						{
							m_directionalLight.active = true;
							// Restores the ambient colour captured in Start; turning lights off
							// sets black, so the original value must be kept there rather than
							// read back from RenderSettings.
							RenderSettings.ambientLight = m_ambientLight;
						}
						else
						{
							m_directionalLight.active = false;
							RenderSettings.ambientLight = Color.black;
						}
					
						m_lightsOn = m_currentLevel.lightsOn;
					}
				}
			}
		}
		GUILayout.EndScrollView();



		GUILayout.BeginHorizontal();

		if (GUILayout.Button("Close"))
		{
			m_showLevelList = false;
			m_showMainMenu = true;
		}


		GUILayout.EndHorizontal();
		
		
		GUI.DragWindow();
		
	}
	
	// Use this for initialization
	void Start ()
	{
		AudioClipManager.Startup();
		EditorManager.Startup();
		
		// The key arrays are copied once at startup, so their order fixes the menu order and index
		// 0 picks the first cursor block. An empty blocks dictionary would make the cursor
		// instantiation below throw.
		m_blockList = new string[EditorManager.blocks.Count];
		EditorManager.blocks.Keys.CopyTo(m_blockList,0);
		
		m_pickupList = new string[EditorManager.pickups.Count];
		EditorManager.pickups.Keys.CopyTo(m_pickupList,0);
		
		m_machineList = new string[EditorManager.machines.Count];
		EditorManager.machines.Keys.CopyTo(m_machineList,0);
		
		m_portalList = new string[EditorManager.portals.Count];
		EditorManager.portals.Keys.CopyTo(m_portalList,0);
		
		
		m_showWelcomeScreen 		= true;
		m_showMainMenu 				= true;
		m_showLevelSetupMenu 		= true;
		m_showBlockPlacementMenu 	= true;
		m_showPickupsPlacementMenu  = true;
		m_showStampPlacementMenu    = true;
		m_showPlatformPlacementMenu = true;
		m_showMachinePlacementMenu  = true;
		m_showPortalPlacementMenu   = true;
		m_showPreviewScreenMenu		= true;
		
		GameManager.CheckForLevelFolder("MarbleWorld");
		GameManager.LoadLevels();
		
		
		GameManager.CheckForStampFolder("MarbleWorld");
		GameManager.LoadStamps();
		
		m_currentLevel = new Level();
		
		GameLogic.currentState = GameLogic.LevelState.LevelState_Editor;
		
		ocean = GameObject.Find("Daylight Water");
		m_editorCursor = (GameObject) Instantiate (EditorManager.blocks[m_blockList[0]]);
		m_editorCursor.name = EditorManager.blocks[m_blockList[0]].name;
		//------------
		
		m_editorCursor.layer = LayerMask.NameToLayer("EditorObjects");

		//add a little rotation functionality to the editor cursor....
		Vector3 rotAmount = m_editorCursor.transform.rotation.eulerAngles;
		// The cursor rotation counts quarter turns; for example a value of 3 gives 270 degrees
		// about Y. The X and Z angles of the prefab are kept.
		rotAmount.y = m_editorCursorRotation * 90;
		
		Quaternion yrot = new Quaternion();
		yrot.eulerAngles = rotAmount;
		m_editorCursor.transform.rotation = yrot;

		m_editorCamera = GameObject.Find("EditorCamera").GetComponent<Camera>();
		m_selectorCamera = GameObject.Find("LocationCamera").GetComponent<Camera>();
		m_screenShotCamera = GameObject.Find ("ScreenshotCamera").GetComponent<Camera>();
		
		
		LazyFollowBall lfb = m_editorCamera.GetComponent<LazyFollowBall>();//provides some cursor smoothing...
		lfb.followTarget = m_editorCursor.transform;
		
		m_startPositionMarker = GameObject.Find ("StartPositionMarker");
		m_endPositionMarker = GameObject.Find ("EndPositionMarker");
		m_sizeCube = GameObject.Find ("SizeCube");
		
		m_levelParent = GameObject.Find("Level");
		m_levelRBParent = GameObject.Find ("LevelRB");
		m_pickupParent = GameObject.Find ("Pickups");
		m_machineParent = GameObject.Find ("Machines");
		m_selector = GameObject.Find("Selector");
		m_platformParent = GameObject.Find("Platforms");
		
		m_directionalLight = GameObject.Find("Directional light");
		m_ambientLight = RenderSettings.ambientLight;
		//------------
		
		previewCameraPerspective.active = false;
		mainCameraPerspective.active = false;
		m_screenShotCamera.gameObject.active = false;
		
		m_sizeCube.active = false;
		
		// Loads the fresh empty Level so the scene starts in the same state as any other loaded
		// level.
		LoadLevel(m_currentLevel);
		
		m_editorCursor.isStatic = false;	

		//set up some texture capture inideo...
		m_capturedTexture = new Texture2D (m_levelTexture.width,m_levelTexture.height);
		
		// Any non-normal display mode adds a Stereo3D effect to the editor camera; normal mode
		// resets and removes one left from earlier, so the camera is never left stereo.
		if (GameManager.currentMode != GameManager.gameDisplayMode.DISPLAY_NORMAL )
		{
			Material stereoMaterial = (Material)Resources.Load("3DMaterial/stereo3DMat",typeof(Material));
			Stereo3D stereoEffect = m_editorCamera.gameObject.AddComponent<Stereo3D>() as Stereo3D;
			stereoEffect.stereoMaterial = stereoMaterial;
		} else {
			Stereo3D stereoEffect = m_editorCamera.gameObject.GetComponent<Stereo3D>() as Stereo3D;
			if (stereoEffect != null)
			{
				stereoEffect.ResetMainCamera();
				DestroyObject(stereoEffect);
			}
		}

	}
	
	void AddPickup(string pickupName, Vector3 position)
	{
		//don't allow drops where there already is a pickup...
		foreach(PickupPlacement p in m_currentLevel.pickups)
		{
			// The duplicate check uses the cursor position, not the position argument, so callers
			// must pass the cursor position for it to hold. Vector3 equality here is approximate,
			// so positions snapped to the grid match.
			if (p.position == m_editorCursor.transform.position)
				return;
		}
		
		GameObject go = (GameObject) Instantiate (EditorManager.pickups[pickupName]);
		go.name = pickupName;
		go.transform.position = position;
		go.transform.parent = m_pickupParent.transform;
				
		PickupPlacement pp = new PickupPlacement();
		pp.pickupName = pickupName;
		pp.position = position;
		
		m_currentLevel.pickups.Add (pp);		
		m_levelIsDirty = true;
		
		AudioManager.PlaySample("BigPop",1);
	}
	
	void AddBlock(string blockName, Vector3 position)
	{
		//don't allow drops where there already is a block....
		foreach(Block b in m_currentLevel.blocks)
		{
			if (b.position == m_editorCursor.transform.position)
				return;
		}
		
		//or a platform block....
		foreach (Platform p in m_currentLevel.platforms)
		{
			// Platform blocks are kept apart from level blocks, so both lists must be searched to
			// keep one block per cell.
			foreach (Block b in p.platformBlocks)
			{
				if (b.position == m_editorCursor.transform.position)
					return;
			}
		}
		
		GameObject go = (GameObject) Instantiate (EditorManager.blocks[blockName]);
		go.name = blockName;
		go.transform.position = position;
		go.transform.parent = m_levelParent.transform;
		
		
		//this is a bit of a hack to force the blocks to have a specific rotation, not rotation at time of placement...
		Vector3 rotAmount = go.transform.rotation.eulerAngles;
		rotAmount.y = m_editorCursorRotation * 90;
		
		Quaternion yrot = new Quaternion();
		yrot.eulerAngles = rotAmount;
		go.transform.rotation = yrot;
		
		//end hack
		
		//put this in our levelDefinition
		Block b2 = new Block();
		
		b2.blockName = blockName;
		b2.position = position;
		b2.orientation = m_editorCursorRotation;
		
		m_currentLevel.blocks.Add(b2);
		m_levelIsDirty = true;
		
		AudioManager.PlaySample("BigPop",1);
		
		// Static batches are rebuilt after each add or remove so the level parent's combined
		// geometry matches its children.
		StaticBatchingUtility.Combine(m_levelParent);
	}
	
	void RemovePickup (Vector3 position)
	{
		PickupPlacement deadPickup = null;
		foreach (PickupPlacement pp in m_currentLevel.pickups)
		{
			//compare the position instead to the definition so we don't accidentally clobber any rigid body stuff in second pass...
			if (pp.position == position)
			{
				Debug.Log("Found in level data");
				//we've found our block, remove from scene....
				foreach (Transform t in m_pickupParent.transform)
				{
					if (t.position == position)
					{
						//going to take the hit for deleting the contents of the prefabs for now...
						DestroyObject(t.gameObject);
						Debug.Log ("Remove in level scene");
						// The loops break after the first match; destroying or removing while
						// still iterating could disturb the enumeration.
						break;//quit immediately b/c this will disrupt the scene enumeration...
					}
				}
				
				deadPickup = pp;
				break;//we're done and this will disrupt the level pickup enumeration...
			}
		}
		
		if (deadPickup != null)
		{
			//get rid of stuff in level defintion.... 
			//note	MUST Use remove to ensure removal, yay c#
			//collectionModifiedException otherwise....
			m_currentLevel.pickups.Remove(deadPickup);			
			m_levelIsDirty = true;
			
			AudioManager.PlaySample("BigPop",1.0f);
			
			Debug.Log("Remove from level data");
		}
	}
		
	void RemoveBlock(Vector3 position)
	{
		Block deadBlock = null;
		
		//don't let user remove a block from a level when marked as being part of a platform...
		foreach (Platform p in m_currentLevel.platforms)
		{
			foreach (Block b in p.platformBlocks)
			{
				// The platform check uses the cursor position while the level search uses the
				// argument, so the two must be the same point.
				if (b.position == m_editorCursor.transform.position)
				{
					Debug.Log ("Cannot remove block from level when it is assigned to a platform");
					AudioManager.PlaySample("Fail",1);
					return;
				}
			}
		}
		
		
		// Pickups, blocks and machines are found the same way: locate the data entry, destroy the
		// matching scene child, then remove the entry after the loop ends.
		foreach (Block b in m_currentLevel.blocks)
		{
			//compare the position instead to the definition so we don't accidentally clobber any rigid body stuff in second pass...
			if (b.position == position)
			{
				Debug.Log("Found in level data");
				//we've found our block, remove from scene....
				foreach (Transform t in (b.isRigidBody ? m_levelRBParent : m_levelParent).transform)
				{
					if (t.position == position)
					{
						//going to take the hit for deleting the contents of the prefabs for now...
						DestroyObject(t.gameObject);
						Debug.Log ("Remove in level scene");
						break;//quit immediately b/c this will disrupt the scene enumeration...
					}
				}
				
				deadBlock = b;
				break;//we're done and this will disrupt the level block enumeration...
			}
		}
		
		if (deadBlock != null)
		{
			//get rid of stuff in level defintion.... 
			//note	MUST Use remove to ensure removal, yay c#
			//collectionModifiedException otherwise....
			m_currentLevel.blocks.Remove(deadBlock);			
			m_levelIsDirty = true;
			
			AudioManager.PlaySample("BigPop",1.0f);
			
			Debug.Log("Remove from level data");
		}
		
		StaticBatchingUtility.Combine(m_levelParent);
	}
	
	void MarkOrUnMarkBlockAsRigidBody(Vector3 position)
	{
		Block markedBlock = null;
		
		//don't let user mark as being a rigid body when marked as being part of a platform...
		foreach (Platform p in m_currentLevel.platforms)
		{
			foreach (Block b in p.platformBlocks)
			{
				if (b.position == m_editorCursor.transform.position)
				{
					Debug.Log ("Cannot mark block as Rigid Bodies when it is assigned to a platform");
					AudioManager.PlaySample("Fail",1);
					return;
				}
			}
		}
		
		
		foreach (Block b in m_currentLevel.blocks)
		{
			//compare the position instead to the definition so we don't accidentally clobber any rigid body stuff in second pass...
			if (b.position == position)
			{
				Debug.Log("Found in level data");
				//check rigid body level first.... then...
				bool alreadyExists = false;
				// A block is toggled by where it lives: under LevelRB it is a rigid body and goes
				// back to the level parent; otherwise it is rebuilt under LevelRB.
				foreach (Transform t in m_levelRBParent.transform) //level RB includes suicide pill component, etc...
				{
					if (t.position == position)
					{
						//rigid body block exists already, destructively reset back to normal level block
						SuicidePill sp = t.gameObject.GetComponent<SuicidePill>();
						Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
						
						DestroyObject(rb);
						DestroyObject(sp);
						
						//this is an ugly hack to get around the silly icon thing....
						Icon ic = t.gameObject.GetComponentInChildren<Icon>();
						// Rigid body blocks carry an Icon child, and it has to be removed when
						// they go back to static blocks.
						Destroy (ic.gameObject);
						
						t.parent = m_levelParent.transform;
						
						alreadyExists = true;
						
						//combine the level parent again for static batching...
						StaticBatchingUtility.Combine(m_levelParent);
						
						Debug.Log ("Block modified");
						break; //this block (from level definition) has been handled...
					}
				}
				
				if (!alreadyExists)
				{
					foreach (Transform t in m_levelParent.transform) //level can only contain a single block at a time...
					{
						if (t.position == position)
						{
							//normal block exists already, destructively reset back to rigid body blocks...
							
							Destroy (t.gameObject);
							
							//totally new block...
							GameObject go = (GameObject) Instantiate (EditorManager.blocks[b.blockName]);
							go.name = b.blockName;
							go.transform.position = b.position;
							
							go.AddComponent<SuicidePill>();
	
							Rigidbody rb = go.AddComponent<Rigidbody>();
							// The body starts asleep so it stays put until something hits it.
							rb.Sleep ();
							rb.mass = 0.1f; // needs to be smaller than the pit_plane const...
							
							//add icon to rigid body blocks
							GameObject icon = (GameObject) Instantiate (iconObject);
							icon.guiTexture.texture = rigidBodyIcon;
							icon.transform.parent = go.transform;
							
							Vector3 rotAmount = go.transform.rotation.eulerAngles;
							// The rotation is taken from the stored orientation, not the cursor,
							// so the rebuilt block keeps the angle it was placed with.
							rotAmount.y = b.orientation * 90;
							
							Quaternion yrot = new Quaternion();
							yrot.eulerAngles = rotAmount;
							go.transform.rotation = yrot;
							
							go.transform.parent = m_levelRBParent.transform;
							
							Debug.Log ("Block modified");
							break; //this block (from level definition) has been handled...
						}
					}
				}
				
				markedBlock = b;
				break;//we're done and this will disrupt the level block enumeration...
			}
		}
		
		if (markedBlock != null)
		{
			//note that we're setting the level block to rigid body mode....
			markedBlock.isRigidBody = !markedBlock.isRigidBody;
			
			m_levelIsDirty = true;

			AudioManager.PlaySample("BigPop",1);
			Debug.Log("Level block modified");
			
		}
		
	}
	
	//Obsolete, primarily for those machines that have unremovable mechanisms ...
	void RemoveMachine (Vector3 position)
	{
		MachinePlacement deadMachine = null;
		foreach (MachinePlacement mp in m_currentLevel.machines)
		{
			//compare the position instead to the definition so we don't accidentally clobber any rigid body stuff in second pass...
			if (mp.position == position)
			{
				Debug.Log("Found in level data");
				//we've found our block, remove from scene....
				foreach (Transform t in m_machineParent.transform)
				{
					if (t.position == position)
					{
						//going to take the hit for deleting the contents of the prefabs for now...
						DestroyObject(t.gameObject);
						Debug.Log ("Remove in level scene");
						break;//quit immediately b/c this will disrupt the scene enumeration...
					}
				}
				
				deadMachine = mp;
				break;//we're done and this will disrupt the level machine enumeration...
			}
		}
		
		if (deadMachine != null)
		{
			//get rid of stuff in level defintion.... 
			//note	MUST Use remove to ensure removal, yay c#
			//collectionModifiedException otherwise....
			m_currentLevel.machines.Remove(deadMachine);			
			m_levelIsDirty = true;
			
			AudioManager.PlaySample("BigPop",1);
			
			Debug.Log("Remove from level data");
		}
	}
	
	void FixedUpdate ()
	{
		if (!m_allowUpdates )
			return;
		
		//process platform movement...
		foreach(Transform t in m_platformParent.transform)
		{
			MovingPlatform mp = t.GetComponentInChildren<MovingPlatform>();
			// Platforms are moved from here each physics step, and only while m_allowUpdates is
			// set. Each platform child must hold a MovingPlatform.
			mp.FixedUpdateInternal();
		}
	}
	
	void AddBlockToStamp (Stamp targetStamp, Transform StampParent)
	{
		//check to see if block already exists at cursor position
		foreach(StampBlock sb in targetStamp.blocks)
		{
			if (sb.position == m_editorCursor.transform.position)
			 {
				Debug.Log ("Block already exists in stamp.... aborting AddBlockToStamp");
				return;
			 }
		}
		
		//find the block in the level at the cursor position
		GameObject go = null;
		// Without a break the last match wins; with one block per cell this makes no difference.
		foreach(Transform t in m_levelParent.transform)
		{
			if (t.position == m_editorCursor.transform.position)
			{
				go = t.gameObject;
				Debug.Log ("Found block in level at cursor location");
			}
		}
		
		//check to see if we actually got something before we do anything destructive ...
		if (go == null)
		{
			Debug.Log ("Failed to find block in level.  Aborting MoveFromLevelToPlatform");
			return;
		}
		
		//go through level data to find a level block at the same spot and remove that...
		Block remBlock = null;
		foreach (Block b in m_currentLevel.blocks)
		{
			if (b.position == go.transform.position)
			{
				remBlock = b;		
			}
		}
		
		// The block is checked for in the level data before that data is changed, so a failed
		// lookup leaves the level untouched.
		if (remBlock == null)
		{
			Debug.Log ("Oh dear no block found in level definition, block will be lost!  Aborting!");
			return;
		}
		
		//destroy the level block info....
		m_currentLevel.blocks.Remove (remBlock);
		
		// The block goes into the stamp and its object under the stamp parent, marked by a platform
		// icon child. m_levelIsDirty is not set.
		StampBlock stampBlock = new StampBlock();
		stampBlock.blockName = remBlock.blockName;
		stampBlock.position = remBlock.position;
		stampBlock.orientation = remBlock.orientation;
		targetStamp.blocks.Add (stampBlock);
		
		GameObject icon = (GameObject) Instantiate (iconObject);
		icon.guiTexture.texture = platformIcon;
		
		//guess what, we need t oset the parent latre now...
		icon.transform.parent = go.transform; //hack to parent to the block, so that we can detect it later...
		go.transform.parent = StampParent;
		
		Debug.Log ("Block successfully moved to platform!");
		
		return;
	}
	
	/// <summary>
	/// The reverse of AddBlockToStamp: the marked block at the cursor leaves the stamp and goes
	/// back into the level, its data and its object, icon removed.
	/// </summary>
	void RemoveBlockFromStamp (Stamp targetStamp, Transform StampParent)
	{
		StampBlock stampBlock = null;
		foreach(StampBlock sb in targetStamp.blocks)
		{
			if (sb.position == m_editorCursor.transform.position)
				stampBlock = sb;
		}
		
		GameObject go = null;
		foreach(Transform t in StampParent)
		{
			if (t.position == m_editorCursor.transform.position)
				go = t.gameObject;
		}
		
		if (stampBlock == null || go == null)
		{
			Debug.Log ("No marked block at cursor location.  Aborting RemoveBlockFromStamp");
			return;
		}
		
		foreach (Block b in m_currentLevel.blocks)
		{
			if (b.position == stampBlock.position)
			{
				Debug.Log ("Block already exists at location.  Aborting RemoveBlockFromStamp");
				return;
			}
		}
		
		targetStamp.blocks.Remove (stampBlock);
		Block block = new Block();
		block.blockName = stampBlock.blockName;
		block.position = stampBlock.position;
		block.orientation = stampBlock.orientation;
		m_currentLevel.blocks.Add (block);
		
		// Shown again first: the stamp editor blinks its blocks, and the icon of a hidden block is
		// not found.
		go.active = true;
		Icon i = go.GetComponentInChildren<Icon>();
		if (i != null)
			Destroy(i.gameObject);
		go.transform.parent = m_levelParent.transform;
	}
	
	/// <summary>
	/// Puts each of the stamp's blocks at the cursor plus its offset from the stamp's first block,
	/// added as AddBlock adds one or, with remove set, taken out as RemoveBlock takes one out. Both
	/// check the cell at the cursor, so the cursor visits each cell and is put back after.
	/// </summary>
	void ApplyStamp (Stamp stamp, bool remove)
	{
		Vector3 cursor = m_editorCursor.transform.position;
		int rotation = m_editorCursorRotation;
		foreach(StampBlock sb in stamp.blocks)
		{
			m_editorCursor.transform.position = cursor + (sb.position - stamp.blocks[0].position);
			m_editorCursorRotation = sb.orientation;
			if (remove)
				RemoveBlock(m_editorCursor.transform.position);
			else
				AddBlock(sb.blockName, m_editorCursor.transform.position);
		}
		m_editorCursor.transform.position = cursor;
		m_editorCursorRotation = rotation;
	}
}
