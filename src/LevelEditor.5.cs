/*
 * Draws the level editor's GUILayout window bodies for level details, level setup, the load and
 * new confirmations and the main level menu, and rebuilds the scene from a Level object. Each
 * window function edits m_currentLevel in place while it is drawn and ends with GUI.DragWindow.
 * The m_show* flags decide which window is drawn next, and m_levelIsDirty decides whether starting
 * a new level goes through a confirmation window first. Every save goes through the same steps:
 * render the screenshot camera, read m_levelTexture into a Texture2D, then pass the level and the
 * texture to GameManager.SaveLevel. LoadLevel destroys the previous level's objects and
 * instantiates blocks, pickups, portals, platforms and machines from the level's lists.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Security.Cryptography;

public partial class LevelEditor : MonoBehaviour
{

    /// <summary>
    /// Edits the level's text and score fields in place on each draw; the level is marked modified
    /// on every draw, not only when a field changes.
    /// </summary>
    void LevelDetailsFunc(int windowID)
    {
        m_levelIsDirty = true;
        
        GUILayout.BeginVertical();
        
        GUILayout.Label("Level Name:");
        m_currentLevel.levelName = GUILayout.TextField(m_currentLevel.levelName);
        
        GUILayout.Label("Level Description:");
        m_currentLevel.levelDescription = GUILayout.TextArea(m_currentLevel.levelDescription);
        
        GUILayout.Label("Creator:");
        m_currentLevel.creator = GUILayout.TextField(m_currentLevel.creator);
        
        GUILayout.Label("Par Time:");
        int parTime = 0;
        // TryParse writes 0 to the out value when the text is not a whole number, so typing "12a"
        // or clearing the field stores 0, and the field shows "0" on the next draw.
        int.TryParse(GUILayout.TextField(m_currentLevel.parTime.ToString()), out parTime);
        m_currentLevel.parTime = parTime;
        
        GUILayout.Label("Min Score for Awesome:");
        int awesomeTime = 0;
        // Parsed the same way as par time, so non-numeric input stores 0.
        int.TryParse(GUILayout.TextField(m_currentLevel.awesomeScore.ToString()), out awesomeTime);
        m_currentLevel.awesomeScore = awesomeTime;
       
               
        // Close only swaps windows; the edits are already in m_currentLevel, so nothing needs
        // applying here.
        if(GUILayout.Button("Close"))
        {
            m_showLevelDetails = false;
            m_showMainMenu = true;
        }
        
        GUILayout.EndVertical();
        
        // Makes the whole window draggable; it comes after the layout so the buttons still receive
        // their clicks.
        GUI.DragWindow();
    }
    
    /// <summary>
    /// Edits the level's look and placement settings; the camera colour and ocean state are pushed
    /// to the scene at the end of every draw, so changes show at once.
    /// </summary>
    void LevelSetupFunc(int windowID)
    {        
        m_levelIsDirty = true;
        
        GUILayout.BeginVertical();        
        
        GUILayout.Label("Level Background Color:");
        GUILayout.BeginHorizontal();
        GUILayout.Label("Red:");
        // Each slider keeps its channel in 0..1; only r, g and b are edited, so alpha stays as
        // loaded.
        m_currentLevel.backgroundColor.r = GUILayout.HorizontalSlider(m_currentLevel.backgroundColor.r, 0, 1, GUILayout.Width(100));
        GUILayout.EndHorizontal();
        
        GUILayout.BeginHorizontal();
        GUILayout.Label("Green:");
        m_currentLevel.backgroundColor.g = GUILayout.HorizontalSlider(m_currentLevel.backgroundColor.g, 0, 1, GUILayout.Width(100));
        GUILayout.EndHorizontal();  
        
        GUILayout.BeginHorizontal();
        GUILayout.Label("Blue:");
        m_currentLevel.backgroundColor.b = GUILayout.HorizontalSlider(m_currentLevel.backgroundColor.b, 0, 1, GUILayout.Width(100));
        GUILayout.EndHorizontal();
        
        GUILayout.BeginHorizontal();
        
        m_currentLevel.oceanEnabled = GUILayout.Toggle(m_currentLevel.oceanEnabled, "Ocean Enabled");
        m_currentLevel.lightsOn = GUILayout.Toggle(m_currentLevel.lightsOn, "Lights On");
        // m_lightsOn caches the state last applied to the scene, so the light and ambient colour
        // change only when the toggle changes. For example, turning the toggle off deactivates the
        // directional light and sets ambient to black, and later draws skip this block until it is
        // turned back on.
        if(m_currentLevel.lightsOn != m_lightsOn)
        {
            if(m_currentLevel.lightsOn)
            {
                m_directionalLight.active = true;
                RenderSettings.ambientLight = m_ambientLight;
            }
            else
            {
                m_directionalLight.active = false;
                RenderSettings.ambientLight = Color.black;
            }
            m_lightsOn = m_currentLevel.lightsOn;           
        }
        

        GUILayout.EndHorizontal();
        // Each Set button swaps this window for a placement window and moves the editor cursor and
        // selector to the thing being placed, so editing starts from its current spot.
        if(GUILayout.Button("Set Start Position..."))
        {
            m_showLevelSetupMenu = false;
            m_showStartMarkerMenu = true;
            
            m_editorCursor.transform.position = m_startPositionMarker.transform.position;
            m_selector.transform.position = m_startPositionMarker.transform.position;
        }
        
        if(GUILayout.Button("Set Finish Position..."))
        {
            m_showLevelSetupMenu = false;
            m_showEndMarkerMenu = true;
            
            m_editorCursor.transform.position = m_endPositionMarker.transform.position;
            m_selector.transform.position = m_endPositionMarker.transform.position;
        }
            
        if(GUILayout.Button("Set Ball Out Height..."))
        {
            m_showLevelSetupMenu = false;
            m_showBallOutHeightMenu = true;
            // Only the height matters here: the size cube is put at x 0, z 0 and y at
            // ballOutHeight, so 5 gives (0, 5, 0).
            Vector3 heightV = new Vector3(0, m_currentLevel.ballOutHeight, 0);
            m_sizeCube.transform.position = heightV;
        }
        
        GUILayout.Label("Level Music:");
        scrollPositionQuality = GUILayout.BeginScrollView(scrollPositionQuality, GUILayout.Width(300), GUILayout.Height(75));
        // The clip's name is stored and then used as the dictionary key, so this works only when
        // each clip is stored under its own name; any other key makes this lookup, and the ones in
        // LoadLevel and Run Level, throw KeyNotFoundException.
        foreach(KeyValuePair<string, AudioClip> kvp in AudioClipManager.music)
        {
            if(GUILayout.Button(kvp.Value.name))
            {
                m_currentLevel.musicTrackToPlay = kvp.Value.name;
                AudioManager.SwapMusic(AudioClipManager.music[m_currentLevel.musicTrackToPlay]);
            }
        }
        
        GUILayout.EndScrollView();
        
        GUILayout.Label("Ball Type:");
        scrollPositionBallType = GUILayout.BeginScrollView(scrollPositionBallType, GUILayout.Width(300), GUILayout.Height(75));
				
				// Stores the material's name; Run Level looks it up in EditorManager.materials, so
				// the key there must equal the material name.
				foreach( KeyValuePair<string, Material> kvp in EditorManager.materials )
				{
					if( GUILayout.Button( kvp.Value.name ) )
					{
						m_currentLevel.ballType = kvp.Value.name;
						
					}
				}

				GUILayout.EndScrollView();
        GUILayout.EndVertical();
         
        // Applied after the layout so the camera and ocean show the values just edited this frame.
        m_editorCamera.backgroundColor = m_currentLevel.backgroundColor;
        ocean.active = m_currentLevel.oceanEnabled; 
        
        m_levelIsDirty = true;
        
        GUI.DragWindow();
    }
    
 
    /// <summary>
    /// The label asks about loading m_pendingLevel over unsaved edits; m_pendingLevel holds that
    /// level until one of the buttons is pressed.
    /// </summary>
    void LoadConfirmationConfirmationFunc(int windowID)
    {
        GUILayout.BeginVertical();
        GUILayout.Label("The current level has been modified but NOT saved.  Are you sure you want to load this one?");
        GUILayout.BeginHorizontal();
        if(GUILayout.Button("Yes"))
        {
            LoadLevel(m_pendingLevel);
            
            // LoadLevel does not touch the lights, so they are synced to the loaded level here
            // with the same cached-state check as the setup window.
            if(m_currentLevel.lightsOn != m_lightsOn)
            {
                if(m_currentLevel.lightsOn)
                {
                    m_directionalLight.active = true;
                    RenderSettings.ambientLight = m_ambientLight;
                }
                else
                {
                    m_directionalLight.active = false;
                    RenderSettings.ambientLight = Color.black;
                }
                m_lightsOn = m_currentLevel.lightsOn;           
            }

            // Returns to the level list; the modified flag is cleared because the scene now
            // matches a stored level.
            m_showLoadConfirmation = false;
            m_showLevelList = true;
            m_levelIsDirty = false;
        }
        // Saves the current level with a fresh preview image, then loads the pending one.
        if(GUILayout.Button("Save First"))
        {
            m_screenShotCamera.gameObject.active = true;
            m_screenShotCamera.backgroundColor = m_editorCamera.backgroundColor;
            m_screenShotCamera.transform.position = m_currentLevel.previewScreenPosition;
            m_screenShotCamera.orthographicSize = m_currentLevel.previewScreenZoom;
            m_screenShotCamera.Render();
            
						// ReadPixels copies from whichever render texture is active, so
						// m_levelTexture is made active first; Apply then uploads the copied
						// pixels to the new texture.
						RenderTexture.active = m_levelTexture;
            Texture2D texture = new Texture2D(m_levelTexture.width, m_levelTexture.height);
            texture.ReadPixels(new Rect(0,0, m_levelTexture.width, m_levelTexture.height), 0, 0);
            texture.Apply();
            
            // The screenshot camera is switched off again once its image has been read.
            m_screenShotCamera.gameObject.active = false;
            
            GameManager.SaveLevel(m_currentLevel, texture);
            
            LoadLevel(m_pendingLevel);
            
            m_showLoadConfirmation = false;
            m_showLevelList = true;
            m_levelIsDirty = false;
        }
        // Cancel keeps the current level and leaves m_levelIsDirty as it was.
        if(GUILayout.Button("Cancel"))
        {
            m_showLoadConfirmation = false;
            m_showLevelList = true;
        }
        GUILayout.EndHorizontal();
        GUILayout.EndVertical();
        GUI.DragWindow();
    }
    
    /// <summary>
    /// Offers the same three choices as the load confirmation, but here a fresh Level replaces the
    /// current one and the main menu is shown afterwards.
    /// </summary>
    void NewConfirmationFunc(int windowID)
    {
        GUILayout.BeginVertical();
        GUILayout.Label("This level has been modified but NOT saved.  Are you sure you want to start a new one?");
        GUILayout.BeginHorizontal();
        if(GUILayout.Button("Yes"))
        {
            m_showNewConfirmation = false;
            m_showMainMenu = true;
            m_levelIsDirty = false;
            // The new Level goes through LoadLevel, which clears the scene and builds whatever a
            // default Level holds.
            m_currentLevel = new Level();
            LoadLevel(m_currentLevel);
            
        }
        // Saves with a preview image before discarding; the steps after the save match the Yes
        // branch.
        if(GUILayout.Button("Save First"))
        {
            m_screenShotCamera.gameObject.active = true;
            m_screenShotCamera.backgroundColor = m_editorCamera.backgroundColor;
            m_screenShotCamera.transform.position = m_currentLevel.previewScreenPosition;
            m_screenShotCamera.orthographicSize = m_currentLevel.previewScreenZoom;
            m_screenShotCamera.Render();
            
						RenderTexture.active = m_levelTexture;
            Texture2D texture = new Texture2D(m_levelTexture.width, m_levelTexture.height);
            texture.ReadPixels(new Rect(0,0, m_levelTexture.width, m_levelTexture.height), 0, 0);
            texture.Apply();
            
            m_screenShotCamera.gameObject.active = false;
            
            GameManager.SaveLevel(m_currentLevel, texture);
            
            m_showNewConfirmation = false;
            m_showMainMenu = true;
            m_levelIsDirty = false;
            m_currentLevel = new Level();
            LoadLevel(m_currentLevel);
            
        }
        if(GUILayout.Button("Cancel"))
        {
            m_showNewConfirmation = false;
            m_showMainMenu = true;
        }
        GUILayout.EndHorizontal();
        GUILayout.EndVertical();
        GUI.DragWindow();
    }
    
    /// <summary>
    /// Main editor menu: each button either switches to another window through the m_show* flags or
    /// acts at once.
    /// </summary>
    void LevelMenuWindowFunc(int windowID)
    {
        GUILayout.BeginVertical();
        if(GUILayout.Button("New"))
        {
            // With unsaved edits, the new level waits for the confirmation window; otherwise it
            // replaces the current one at once.
            if(m_levelIsDirty)
            {
                m_showMainMenu = false;
                m_showNewConfirmation = true;
            }
            else
            {
                m_currentLevel = new Level();
                LoadLevel(m_currentLevel);
            }
            
            // The cursor and selector return to the origin in both branches, even while the
            // confirmation is still pending.
            m_editorCursor.transform.position = Vector3.zero;
            m_selector.transform.position = Vector3.zero;
        }
        if(GUILayout.Button("Open..."))
        {
            m_showMainMenu = false;
            m_showLevelList = true;
        }
        if(GUILayout.Button("Save"))
        {
            // Uses the same preview capture as the other save paths, then clears the modified
            // flag.
            m_screenShotCamera.gameObject.active = true;
            m_screenShotCamera.backgroundColor = m_editorCamera.backgroundColor;
            m_screenShotCamera.transform.position = m_currentLevel.previewScreenPosition;
            m_screenShotCamera.orthographicSize = m_currentLevel.previewScreenZoom;
            m_screenShotCamera.Render();
            
						RenderTexture.active = m_levelTexture;
            Texture2D texture = new Texture2D(m_levelTexture.width, m_levelTexture.height);
            texture.ReadPixels(new Rect(0,0, m_levelTexture.width, m_levelTexture.height), 0, 0);
            texture.Apply();
            
            m_screenShotCamera.gameObject.active = false;
            
            GameManager.SaveLevel(m_currentLevel, texture);
            m_levelIsDirty = false;
        }
        if(GUILayout.Button("Set Level Details..."))
        {
            m_showLevelDetails = true;
            m_showMainMenu = false;
        }
        
        // Sharing needs the online login. The preview is rendered and the server asked about the
        // level while the agreement is read; the share windows' Close undoes all of this.
        if(GUILayout.Button("Share..."))
        {
            m_showMainMenu = false;
            // m_allowUpdates is cleared whether or not the user is online.
            m_allowUpdates = false;
            if(!GameManager.mwOnline)
            {
                m_showNeedOnlineWindow = true;
            }
            else
            {
                // The icon display flags are copied before being cleared, so the copies hold the
                // user's settings and the preview renders without editor icons.
                m_lastDisplayMachineIcons = displayMachineIcons;
                m_lastDisplayPlatformIcons = displayPlatformIcons;
                m_lastDisplayRigidBodies = displayRigidBodyIcons;
                displayMachineIcons = false;
                displayPlatformIcons = false;
                displayRigidBodyIcons = false;
                
                m_screenShotCamera.gameObject.active = true;
                m_screenShotCamera.backgroundColor = m_editorCamera.backgroundColor;
                m_screenShotCamera.transform.position = m_currentLevel.previewScreenPosition;
                m_screenShotCamera.orthographicSize = m_currentLevel.previewScreenZoom;
                m_screenShotCamera.Render();
                m_firstTimeShare = true;
                
                // Hashes the level's XML with MD5 and builds a lowercase hex string of two
                // characters per byte, so the 16-byte hash gives 32 characters and a byte of 10
                // becomes "0a".
                m_md5 = string.Empty;
                foreach(byte b in MD5.Create().ComputeHash(GameManager.LevelXml(m_currentLevel)))
                {
                    m_md5 += b.ToString("x2");
                }
                // The check runs as a coroutine over later frames while the licence window is
                // open, and it is given both the hash and the level name.
                StartCoroutine(GameManager.CheckLevelExists(m_md5, m_currentLevel.levelName));
                m_showLicenceWindow = true;
            }
        }
        
        // Saves the level, then builds a play session inside the editor from the game logic
        // prefab.
        if(GUILayout.Button("Run Level"))
        {
            m_screenShotCamera.gameObject.active = true;
            m_screenShotCamera.backgroundColor = m_editorCamera.backgroundColor;
            m_screenShotCamera.transform.position = m_currentLevel.previewScreenPosition;
            m_screenShotCamera.orthographicSize = m_currentLevel.previewScreenZoom;
            m_screenShotCamera.Render();
            
						RenderTexture.active = m_levelTexture;
            Texture2D texture = new Texture2D(m_levelTexture.width, m_levelTexture.height);
            texture.ReadPixels(new Rect(0,0, m_levelTexture.width, m_levelTexture.height), 0, 0);
            texture.Apply();
            
            m_screenShotCamera.gameObject.active = false;
            
            GameManager.SaveLevel(m_currentLevel, texture);
            
            
            m_showMainMenu = false;
            m_playingLevel = true;
            // A fresh copy of the game logic prefab is made on each run and kept in
            // m_gameLogicObject.
            m_gameLogicObject = (GameObject)Instantiate(gameLogicObject);
            //prevent showing the main game menu and hud
            GUIText[] guiText = m_gameLogicObject.GetComponentsInChildren<GUIText>();
            foreach(GUIText guiTexto in guiText)
            {
                guiTexto.gameObject.active = false;
            }
						// The markers, cursor, floor indicator and selector are deactivated
						// together with all their children, so none of them shows during play.
						RecursiveActive(m_startPositionMarker.transform, false);
						RecursiveActive(m_endPositionMarker.transform, false);
						RecursiveActive(m_editorCursor.transform, false);
						RecursiveActive(m_floorIndicator.transform, false);
						RecursiveActive(m_selector.transform, false);
						
            // logic is fully set up before Startup: editor mode, cameras, start, finish, music,
            // timing and ball material all come from m_currentLevel.
            GameLogic logic = m_gameLogicObject.GetComponentInChildren<GameLogic>();
            logic.levelEditor = true;
            logic.PreviewCameraPerspective = previewCameraPerspective.GetComponent<Camera>();
            logic.PreviewCameraPerspective.transform.position = m_currentLevel.previewScreenPosition;
            logic.PreviewCameraPerspective.camera.backgroundColor = m_currentLevel.backgroundColor;
            
						// The follow camera, ball input and depth of field all target the
						// GameLogic object, whose renderer also gets the ball material.
						LazyFollowBall cameraFollow = mainCameraPerspective.GetComponent<LazyFollowBall>();
            cameraFollow.followTarget = logic.transform;
            
						BallInput ballInput = logic.gameObject.GetComponent<BallInput>();
            ballInput.camera = mainCameraPerspective.GetComponent<Camera>();
          
						DepthOfField dof = mainCameraPerspective.GetComponent<DepthOfField>();
            dof.objectFocus = logic.transform;
            
            
            logic.MainCameraPerspective = mainCameraPerspective.GetComponent<Camera>();
            logic.MainCameraPerspective.camera.backgroundColor = m_currentLevel.backgroundColor;
            
            
            logic.playerStart = m_currentLevel.startPosition;
            // The music name and the ball type must both be keys in their dictionaries, or the
            // lookup throws KeyNotFoundException before Startup runs.
            logic.levelMusic = AudioClipManager.music[m_currentLevel.musicTrackToPlay];
            logic.SetFinishLine(m_currentLevel.endPosition, m_currentLevel.endSize); 
            logic.levelParTime = m_currentLevel.parTime;
            logic.AssessmentAwesome = m_currentLevel.awesomeScore;
            logic.levelBallOutHeight = m_currentLevel.ballOutHeight;
            logic.gameObject.renderer.material = EditorManager.materials[m_currentLevel.ballType];
            logic.Startup();
            // The editor camera and its children are turned off last, which leaves the perspective
            // cameras to render play.
            RecursiveActive(m_editorCamera.transform,  false);
        }
        GUILayout.EndVertical();
        GUI.DragWindow();
    }
	
		/// <summary>
		/// Sets active on the given object and then on every descendant, depth first;
		/// GameObject.active affects only that one object, so the walk is needed to reach the
		/// children.
		/// </summary>
		void RecursiveActive( Transform parent, bool active )
		{
			parent.gameObject.active = active;
			foreach( Transform child in parent )
			{
				RecursiveActive( child, active );
			}
		}
	
    /// <summary>
    /// Makes level the current level and rebuilds the scene from it: old content is destroyed, each
    /// list in the level is instantiated in turn, music is chosen and started, and the static
    /// blocks are batched.
    /// </summary>
    void LoadLevel(Level level)
    {
        m_currentLevel = level;
        
        // The four parent containers are emptied child by child; Unity carries out Destroy after
        // the current update, so removed objects still exist until then.
        foreach(Transform child in m_levelParent.transform)
        {
            Object.DestroyObject(child.gameObject);
        }
        foreach(Transform child in m_levelRBParent.transform)
        {
            Object.DestroyObject(child.gameObject);
        }  
        
        foreach(Transform child in m_pickupParent.transform)
        {
            Object.DestroyObject(child.gameObject);
        }

        foreach(Transform child in m_machineParent.transform)
        {
            Object.DestroyObject(child.gameObject);
        }

        // Cannon balls, platforms and portal sets are found by component type anywhere in the
        // scene rather than through a parent; platforms live under m_platformParent, which the
        // loops above do not empty.
        CannonBall[] cannonBalls = (CannonBall[])FindSceneObjectsOfType(typeof(CannonBall));
        foreach(CannonBall cb in cannonBalls)
        {
            Object.DestroyObject(cb.gameObject);
        }
        
        PlatformParent[] platformParents = (PlatformParent[])FindSceneObjectsOfType(typeof(PlatformParent));
        foreach(PlatformParent ppChild in platformParents)
        {
            Object.DestroyObject(ppChild.gameObject);
        }
        
        PortalParent[] portalSets = (PortalParent[])FindSceneObjectsOfType(typeof(PortalParent));
        foreach(PortalParent ppChild in portalSets)
        {
            Object.DestroyObject(ppChild.gameObject);
        }
       
       
        m_editorCamera.backgroundColor = m_currentLevel.backgroundColor;
        ocean.active = m_currentLevel.oceanEnabled;
        m_startPositionMarker.transform.position = m_currentLevel.startPosition;
        m_endPositionMarker.transform.position = m_currentLevel.endPosition;
        m_sizeCube.transform.localScale = m_currentLevel.endSize;
        
        // Blocks whose name is not in EditorManager.blocks are skipped without notice.
        foreach(Block block in m_currentLevel.blocks)
        {
            if(EditorManager.blocks.ContainsKey(block.blockName))
            {
                GameObject newBlockObject = (GameObject)Instantiate(EditorManager.blocks[block.blockName]);
                newBlockObject.name = block.blockName;
                newBlockObject.transform.position = block.position;
                // Rigid-body blocks get a SuicidePill, a light Rigidbody (mass 0.1) that is put to
                // sleep so it stays still until woken, and a rigid-body icon child.
                if(block.isRigidBody)
                {
                    newBlockObject.AddComponent<SuicidePill>();
                    Rigidbody newBlockRB = newBlockObject.AddComponent<Rigidbody>();
                    newBlockRB.Sleep();
                    newBlockRB.mass = 0.1f;
                    GameObject blockIcon = (GameObject)Instantiate(iconObject);
                    blockIcon.guiTexture.texture = rigidBodyIcon;
                    blockIcon.transform.parent = newBlockObject.transform;
                }
                // Only the Y rotation comes from the level, in quarter turns, so orientation 2
                // gives 180°; X and Z keep the prefab's values.
                Vector3 blockEuler = newBlockObject.transform.rotation.eulerAngles;
                blockEuler.y = block.orientation * 90.0f;
                                
                Quaternion quater = new Quaternion();
                quater.eulerAngles = blockEuler;
                newBlockObject.transform.rotation = quater;
                // Rigid-body blocks go under m_levelRBParent so that the static batch made from
                // m_levelParent at the end holds only static blocks.
                if(block.isRigidBody)
                {
                    newBlockObject.transform.parent = m_levelRBParent.transform;
                }
                else
                {
                    newBlockObject.transform.parent = m_levelParent.transform;
                }
            }
        }
        
        // Pickups with an unknown name are skipped, as blocks are.
        foreach(PickupPlacement pickupPlacement in m_currentLevel.pickups)
        {
            if(EditorManager.pickups.ContainsKey(pickupPlacement.pickupName))
            {
                GameObject newPickupObject = (GameObject)Instantiate(EditorManager.pickups[pickupPlacement.pickupName]);
                newPickupObject.name = pickupPlacement.pickupName;
                newPickupObject.transform.position = pickupPlacement.position;
                newPickupObject.transform.parent = m_pickupParent.transform;
            }
        }
        
        // Each portal becomes an empty object with PortalParent, named after the portal and
        // holding two points: red as A, blue as B. EditorManager.portals must hold both PortalRed
        // and PortalBlue.
        foreach(Portal portal in m_currentLevel.portals)
        {
            GameObject portalSet = new GameObject();
            portalSet.name = portal.portalName;
            PortalParent portalPair = portalSet.AddComponent<PortalParent>();
            
            GameObject portalA = (GameObject)Instantiate(EditorManager.portals["PortalRed"]);
            portalA.name = "PortalPointA";
            portalA.transform.parent = portalSet.transform;
            // portalSet was just created at the origin with no rotation, so A's world position and
            // B's localPosition both land on the stored coordinates.
            portalA.transform.position = portal.positionA;
            portalPair.pointA = portalA.AddComponent<PortalPoint>();     
            
            // Y is set first and X is then applied to the result, each in quarter turns floored to
            // whole degrees; for an unrotated prefab, rotationAY 1 and rotationAX 3 give y 90 and
            // x 270.
            Quaternion rotationRedY = portalA.transform.rotation;
            Vector3 eulersRedY = rotationRedY.eulerAngles;
            eulersRedY.y = 90.0f * portal.rotationAY;
            eulersRedY.y = Mathf.FloorToInt(eulersRedY.y); //to clean up some grotty looking decimals
            rotationRedY.eulerAngles = eulersRedY;
            portalA.transform.rotation = rotationRedY;
            
            Quaternion rotationRedX = portalA.transform.rotation;
            Vector3 eulersRedX = rotationRedX.eulerAngles;
            eulersRedX.x = 90.0f * portal.rotationAX;
            eulersRedX.x = Mathf.FloorToInt(eulersRedX.x);
            rotationRedX.eulerAngles = eulersRedX;
            portalA.transform.rotation = rotationRedX;
            

            GameObject portalB = (GameObject)Instantiate(EditorManager.portals["PortalBlue"]);
            portalB.name = "PortalPointB";
            portalB.transform.parent = portalSet.transform;
            portalB.transform.localPosition = portal.positionB;
            portalPair.pointB = portalB.AddComponent<PortalPoint>();
            
            Quaternion rotationBlueY = portalB.transform.rotation;
            Vector3 eulersBlueY = rotationBlueY.eulerAngles;
            eulersBlueY.y = 90.0f * portal.rotationBY;
            eulersBlueY.y = Mathf.FloorToInt(eulersBlueY.y); //to clean up some grotty looking decimals
            rotationBlueY.eulerAngles = eulersBlueY;
            portalB.transform.rotation = rotationBlueY;
            
            Quaternion rotationBlueX = portalB.transform.rotation;
            Vector3 eulersBlueX = rotationBlueX.eulerAngles;
            eulersBlueX.x = 90.0f * portal.rotationBX;
            eulersBlueX.x = Mathf.FloorToInt(eulersBlueX.x);
            rotationBlueX.eulerAngles = eulersBlueX;
            portalB.transform.rotation = rotationBlueX;            
            

            
            // The two points are cross-linked as each other's reflection source; both prefabs need
            // a MirrorReflection in their children, or the assignment throws
            // NullReferenceException.
            MirrorReflection mirrorA = portalA.GetComponentInChildren<MirrorReflection>();
            MirrorReflection mirrorB = portalB.GetComponentInChildren<MirrorReflection>();
            mirrorA.reflectionSource = portalB.transform;
            mirrorB.reflectionSource = portalA.transform;

            
        }
        
        
        
        // Each platform gets a root with PlatformParent at platform.position under
        // m_platformParent, holding a MovementPoints child and a PlatformBlocks child, both at the
        // root's local origin.
        foreach(Platform platform in m_currentLevel.platforms)
        {
            GameObject newPlatformObject = new GameObject();
            newPlatformObject.name = platform.platformName;
            newPlatformObject.transform.position = platform.position;
            newPlatformObject.AddComponent<PlatformParent>();
            newPlatformObject.transform.parent = m_platformParent.transform;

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
            
            // The Rigidbody on PlatformBlocks is kinematic, so physics does not move it;
            // MovingPlatform takes the wait time, close distance and speed from the level.
            movingKinematicRB.isKinematic = true;
            
            movingPlatform.timeToWaitAtPoint = platform.timeToWaitAtEachPoint;
            movingPlatform.closeDistance = platform.closeDistance;
            movingPlatform.speed = platform.speed;

            // Platform blocks are placed at their world positions before parenting, and each gets
            // a platform icon; unknown block names are skipped.
            foreach(Block block in platform.platformBlocks)
            {
                if(EditorManager.blocks.ContainsKey(block.blockName))
                {
                    GameObject newBlockObject = (GameObject)Instantiate(EditorManager.blocks[block.blockName]);
                    newBlockObject.name = block.blockName;
                    newBlockObject.transform.position = block.position;

                    Vector3 blockEuler = newBlockObject.transform.rotation.eulerAngles;
                    blockEuler.y = block.orientation * 90.0f;
                                    
                    Quaternion quater = new Quaternion();
                    quater.eulerAngles = blockEuler;
                    newBlockObject.transform.rotation = quater;
                    newBlockObject.transform.parent = newPlatformBlocksObject.transform;

                    GameObject platformIconObject = (GameObject)Instantiate(iconObject);
                    platformIconObject.guiTexture.texture = platformIcon;
                    platformIconObject.transform.parent = newBlockObject.transform;
                }
            }
            
            
            // points is sized to the number of stored points and filled in list order, so three
            // points fill points[0] to points[2] in the level's order; each marker's mesh
            // renderers are turned off so it is not seen.
            movingPlatform.points = new Transform[platform.platformPoints.Count];
            int i = 0;
            foreach(Vector3 point in platform.platformPoints)
            {
                GameObject block = (GameObject)Instantiate(EditorManager.pointers["Point"]);
                block.name = "PlatformPoint";
                block.transform.position = point;
                block.transform.parent = newPlatformPointsObject.transform;
                movingPlatform.points[i] = block.transform;
                MeshRenderer[] rens = block.GetComponentsInChildren<MeshRenderer>();
                foreach(Renderer ren in rens)
                {
                    ren.enabled = false;
                }
                i++;
            }
        }
            
            
        // A machine with a type name is built from its prefab, its settings are parsed before
        // OnStartup so startup sees them, and an icon is added; a machine with an empty type
        // becomes a bare object with a Machine component and no icon.
        foreach(MachinePlacement machine in m_currentLevel.machines)
        {
            if(machine.machineType.Length > 0)
            {
                // The type is not checked against EditorManager.machines first, so an unknown type
                // throws KeyNotFoundException.
                GameObject machineObj = (GameObject)Instantiate(EditorManager.machines[machine.machineType]);
                machineObj.transform.position = machine.position;
                machineObj.name = machine.machineName;
                
                Machine machineComp = machineObj.GetComponent<Machine>();
                
                machineComp.ParseSettings(machine.settings);
                
                machineComp.OnStartup();

                machineObj.transform.parent = m_machineParent.transform;
                
                GameObject icon = (GameObject)Instantiate(iconObject);
                icon.guiTexture.texture = machineIcon;
                icon.transform.parent = machineObj.transform;
            }
            else
            {
                GameObject newMachineObject = new GameObject();
                newMachineObject.name = machine.machineName;
                newMachineObject.transform.position = machine.position;
                newMachineObject.AddComponent<Machine>();
                newMachineObject.transform.parent = m_machineParent.transform;
            }
        }

        // When the level names no track, the first clip the dictionary enumerates is used and
        // written back to the level.
        if(m_currentLevel.musicTrackToPlay.Length > 0)
        {
            
        }
        else
        {
            foreach(KeyValuePair<string, AudioClip> kvp in AudioClipManager.music)
            {
                m_currentLevel.musicTrackToPlay = kvp.Value.name;
                break;
            }
        }
        // AudioManager is initialised before the chosen track is swapped in.
        AudioManager.Init();
        AudioManager.SwapMusic(AudioClipManager.music[m_currentLevel.musicTrackToPlay]);
				// Combines the static blocks under m_levelParent for batching; blocks added after
				// this call are not part of the batch.
				StaticBatchingUtility.Combine( m_levelParent);
    }
    
    /// <summary>
    /// Returns the first PlatformParent whose GameObject name matches exactly, or null when none
    /// does; with duplicate names, the order from FindSceneObjectsOfType decides which one wins.
    /// Each comparison is logged.
    /// </summary>
    PlatformParent FindPlatformForName(string platformName)
    {
        PlatformParent[] parents = (PlatformParent[])FindSceneObjectsOfType(typeof(PlatformParent));
        foreach(PlatformParent parent in parents)
        {
            Debug.Log("Comparing " + platformName + " to " + parent.name);
            if(parent.gameObject.name == platformName)
            {
                return parent;
            }
        }
        
        return null;
    }
    
    /// <summary>
    /// Runs the same name search as FindPlatformForName, over PortalParent objects.
    /// </summary>
    PortalParent FindPortalForName(string portalName)
    {
        PortalParent[] parents = (PortalParent[])FindSceneObjectsOfType(typeof(PortalParent));
        foreach(PortalParent parent in parents)
        {
            Debug.Log("Comparing " + portalName + " to " + parent.name);
            if(parent.gameObject.name == portalName)
            {
                return parent;
            }
        }
        
        return null;
    }

    /// <summary>
    /// Runs the same name search over Machine components; a machine's GameObject name is the
    /// machineName that LoadLevel sets.
    /// </summary>
    Machine FindMachineForName(string machineName)
    {
        Machine[] parents = (Machine[])FindSceneObjectsOfType(typeof(Machine));
        foreach(Machine parent in parents)
        {
            Debug.Log("Comparing " + machineName + " to " + parent.name);
            if(parent.gameObject.name == machineName)
            {
                return parent;
            }
        }
        
        return null;
    }


}
