/*
 * Draws the level editor's immediate-mode GUI, with two modes. In play mode it shows a single
 * window whose Cancel button leads back to editing. In edit mode a toolbar picks an operation
 * index. When that index changes, the editor cursor object is replaced with a prefab that suits
 * the new operation, and the camera follower is pointed at it. A switch on the index then opens
 * every window of that operation whose show flag is set. The window callbacks move between menus
 * by flipping those flags and writing into the current level. Together they share the show flags,
 * the window rectangles, m_editorCursor and m_currentLevel.
 */
using UnityEngine;
using System.Collections.Generic;


public partial class LevelEditor : MonoBehaviour
{
	/// <summary>
	/// Unity can call this several times per frame, once per GUI event, so everything here runs per
	/// event rather than once per frame. The skin is set first so every window below is drawn with
	/// it.
	/// </summary>
	void OnGUI ()
	{	
		// set skin
		GUI.skin = thisMetalGUISkin;
		
		// In play mode only the Run Level window is drawn; the toolbar and the editor windows are
		// skipped.
		if (m_playingLevel == true)
		{
			GUI.skin = thisMetalGUISkin;
			 		
			// Picks displayButtonTexture to match the mode GetNextDisplaMode returns; a mode not
			// listed in the switch leaves the previous texture in place.
			GUILayout.BeginArea(new Rect(Screen.width -64, 0, 64, 64));
			
			switch(GameManager.GetNextDisplaMode ())
			{
				case GameManager.DisplayMode.DisplayMode_2D:				displayButtonTexture = displayMode2D; 					break;
				case GameManager.DisplayMode.DisplayMode_3DAnaglyph:		displayButtonTexture = displayModeGlassesNormal; 		break;
				case GameManager.DisplayMode.DisplayMode_3DAnaglyphOptimized:		displayButtonTexture = displayModeGlassesOptimized; 		break;
				case GameManager.DisplayMode.DisplayMode_3DSideBySide:		displayButtonTexture = displayModeSidebySide; 			break;
				case GameManager.DisplayMode.DisplayMode_3DOverUnder:		displayButtonTexture = displayModeOverUnder; 			break;
			}
		
			GUILayout.EndArea();
			
			// GUI.Window returns the rectangle after any drag, and storing it back keeps the
			// window where the user left it. ID 1 is also used by the welcome and no-stamp
			// windows, but the if/else chains never draw them alongside this one.
			m_playingWindowRect = GUI.Window (1, m_playingWindowRect, PlayingWindowFunc, "Run Level", GUI.skin.GetStyle("window"));

		}
		else
		{
			GUI.skin = thisMetalGUISkin;
		
			GUILayout.BeginArea(new Rect(Screen.width -64, 0, 64, 64));
			
			switch(GameManager.GetNextDisplaMode ())
			{
				case GameManager.DisplayMode.DisplayMode_2D:				displayButtonTexture = displayMode2D; 					break;
				case GameManager.DisplayMode.DisplayMode_3DAnaglyph:		displayButtonTexture = displayModeGlassesNormal; 		break;
				case GameManager.DisplayMode.DisplayMode_3DAnaglyphOptimized:		displayButtonTexture = displayModeGlassesOptimized; 		break;
				case GameManager.DisplayMode.DisplayMode_3DSideBySide:		displayButtonTexture = displayModeSidebySide; 			break;
				case GameManager.DisplayMode.DisplayMode_3DOverUnder:		displayButtonTexture = displayModeOverUnder; 			break;
			}
		
			GUILayout.EndArea();
	
			// if main menu is being show slect from list that is being displayed
			// otherwise display currently operation setup
			if (m_showMainMenu == true
			     && m_showWelcomeScreen == false
			     && m_showNoStamp == false)
			{
				// Comparing with the previous index makes the cursor swap below run only on the
				// call where the selection changes, not on every GUI event.
				int prevSelectedOperation = selectedOperation;
				selectedOperation = GUILayout.Toolbar (selectedOperation, operations);
				if (prevSelectedOperation != selectedOperation)
				{
					// The cursor position is read before the old cursor is destroyed, so the
					// replacement cursor and the selector appear at the same spot.
					Vector3 position = m_editorCursor.transform.position;
					
					//most reset to preview screen camera view
					if (prevSelectedOperation == 7)
					{
						m_editorCamera.transform.position = m_lastEditorCameraPosition;
						m_editorCamera.camera.orthographicSize = m_lastEditorCameraZoom;
						m_selectorCamera.orthographicSize = m_editorCamera.orthographicSize;
						displayMachineIcons = m_lastDisplayMachineIcons;
						displayPlatformIcons = m_lastDisplayPlatformIcons;
						displayRigidBodyIcons = m_lastDisplayRigidBodies;
					}
					
					// Each branch destroys the old cursor and instantiates the prefab for the new
					// operation, taken from that kind's list at its currently selected index. It
					// copies the prefab name, puts the new cursor on the EditorObjects layer and
					// makes the camera follower track it.
					if (selectedOperation == 2)
					{
						GameObject.DestroyObject (m_editorCursor);
						m_editorCursor =  (GameObject) GameObject.Instantiate(EditorManager.blocks[m_blockList[m_selectedBlockIndex]]);
						m_editorCursor.name = EditorManager.blocks[m_blockList[m_selectedBlockIndex]].name;
						m_editorCursor.transform.position = position;
						m_editorCursor.layer = LayerMask.NameToLayer("EditorObjects");
						
						m_selector.transform.position = position;
						
						// Only the yaw is replaced, from the rotation step times 90 degrees; for
						// example, m_editorCursorRotation 3 gives y = 270, while the prefab's x
						// and z angles are kept.
						Quaternion newRotationQ = m_editorCursor.transform.rotation;
						Vector3 newRotationE = newRotationQ.eulerAngles;
						newRotationE.y = m_editorCursorRotation * 90f;
						Quaternion newRotation = new Quaternion();
						newRotation.eulerAngles = newRotationE;
						m_editorCursor.transform.rotation = newRotation;
						
						m_editorCursor.isStatic = false;
						
						LazyFollowBall follower = m_editorCamera.GetComponent<LazyFollowBall>();
						follower.followTarget = m_editorCursor.transform;
					}
					
					if (selectedOperation == 3)
					{
						GameObject.DestroyObject (m_editorCursor);
						m_editorCursor =  (GameObject) GameObject.Instantiate(EditorManager.pickups[m_pickupList[m_selectedPickupIndex]]);
						m_editorCursor.name = EditorManager.pickups[m_pickupList[m_selectedPickupIndex]].name;
						m_editorCursor.transform.position = position;
						m_editorCursor.layer = LayerMask.NameToLayer("EditorObjects");
						
						m_selector.transform.position = position;
						
						// The pickup component on the cursor copy is disabled, so its per-frame
						// Unity callbacks do not run while it serves as the cursor.
						Pickup pickup = m_editorCursor.GetComponent<Pickup>();
						pickup.enabled = false;
						m_editorCursor.isStatic = false;
						
						LazyFollowBall follower = m_editorCamera.GetComponent<LazyFollowBall>();
						follower.followTarget = m_editorCursor.transform;
					}
					
					if (selectedOperation == 4)
					{
						GameObject.DestroyObject (m_editorCursor);
						m_editorCursor =  (GameObject) GameObject.Instantiate(EditorManager.blocks[m_blockList[m_selectedBlockIndex]]);
						m_editorCursor.name = EditorManager.blocks[m_blockList[m_selectedBlockIndex]].name;
						m_editorCursor.transform.position = position;
						m_editorCursor.layer = LayerMask.NameToLayer("EditorObjects");
						
						m_selector.transform.position = position;
						
						m_editorCursor.isStatic = false;
						
						LazyFollowBall follower = m_editorCamera.GetComponent<LazyFollowBall>();
						follower.followTarget = m_editorCursor.transform;
						
						// reset any currently selected platform
						if (m_currentlySelectedPlatform != null)
						{
							foreach (Transform child in m_currentlySelectedMovingPlatform.transform)
							{
								child.gameObject.active = true;
							}
						}
						m_currentlySelectedPlatform = null;
						m_currentlySelectedPlatformParent = null;
						m_currentlySelectedMovingPlatform = null;
						m_currentlySelectedPlatformPointParent = null;
					}
					
					if (selectedOperation == 5)
					{
						GameObject.DestroyObject (m_editorCursor);
						m_editorCursor =  (GameObject) GameObject.Instantiate(EditorManager.machines[m_machineList[m_selectedMachineIndex]]);
						m_editorCursor.name = EditorManager.machines[m_machineList[m_selectedMachineIndex]].name;
						m_editorCursor.transform.position = position;
						m_editorCursor.layer = LayerMask.NameToLayer("EditorObjects");
						
						m_selector.transform.position = position;
						
						Machine machine = m_editorCursor.GetComponent<Machine>();
						// OnStartup is called on the fresh machine instance before it is used as
						// the cursor.
						machine.OnStartup();
						m_editorCursor.isStatic = false;
						
						LazyFollowBall follower = m_editorCamera.GetComponent<LazyFollowBall>();
						follower.followTarget = m_editorCursor.transform;
					}
					
					if (selectedOperation == 6)
					{
						GameObject.DestroyObject (m_editorCursor);
						// The portal cursor always uses the first entry of m_portalList; no portal
						// index is consulted.
						m_editorCursor =  (GameObject) GameObject.Instantiate(EditorManager.portals[m_portalList[0]]);
						m_editorCursor.name = EditorManager.portals[m_portalList[0]].name;
						m_editorCursor.transform.position = position;
						m_editorCursor.layer = LayerMask.NameToLayer("EditorObjects");
						
						m_selector.transform.position = position;
						
						m_editorCursor.isStatic = false;
						
						LazyFollowBall follower = m_editorCamera.GetComponent<LazyFollowBall>();
						follower.followTarget = m_editorCursor.transform;
						
						// Clears the portal selection and its two point references, so the portal
						// menus start without a selected portal.
						m_currentlySelectedPortal = null;
						m_currentlySelectedPortalParent = null;
						m_currentlySelectedPortalPointA = null;
						m_currentlySelectedPortalPointB = null;
					}
					
					// The preview operation uses the first block as a plain cursor. Setting
					// m_firstTimePreviewScreen tells the preview case below to save the editor
					// camera state on its next draw.
					if (selectedOperation == 7)
					{
						GameObject.DestroyObject(m_editorCursor);
						// just use the base block
						m_editorCursor = (GameObject)GameObject.Instantiate(EditorManager.blocks[m_blockList[0]]);
						m_editorCursor.name = EditorManager.blocks[m_blockList[0]].name;
						m_editorCursor.transform.position = position;
						m_editorCursor.layer = LayerMask.NameToLayer("EditorObjects");
						m_selector.transform.position = position;
						m_editorCursor.isStatic = false;
						
						LazyFollowBall follower = m_editorCamera.GetComponent<LazyFollowBall>();
						follower.followTarget = m_editorCursor.transform;
						
						if (m_firstTimePreviewScreen == false)
						{
							m_firstTimePreviewScreen = true;
						}
					}
					
					// The stamp operation also uses the first block as its cursor.
					if (selectedOperation == 8)
					{
						GameObject.DestroyObject (m_editorCursor);
						// just use the base block
						m_editorCursor = (GameObject)GameObject.Instantiate(EditorManager.blocks[m_blockList[0]]);
						m_editorCursor.name = EditorManager.blocks[m_blockList[0]].name;
						m_editorCursor.transform.position = position;
						m_editorCursor.layer = LayerMask.NameToLayer("EditorObjects");
						
						m_selector.transform.position = position;
						
						m_editorCursor.isStatic = false;
						
						LazyFollowBall follower = m_editorCamera.GetComponent<LazyFollowBall>();
						follower.followTarget = m_editorCursor.transform;
					}
					
				}
			}		
			
			// shwo suplmenary menus
			if (m_showWelcomeScreen == true)
			{
				GUI.skin = thisMetalGUISkin;
				m_welcomeWindowRect = GUI.Window (1, m_welcomeWindowRect, WelcomeScreenFunc, "Welcome to the Marble World Level Editor!", GUI.skin.GetStyle("window"));
			}
			else if (m_showNoStamp == true)
			{
				GUI.skin = thisMetalGUISkin;
				m_noStampWindowRect = GUI.Window (1, m_noStampWindowRect, NoStampFunc, "No stamp created!", GUI.skin.GetStyle("window"));
			}
			else
			{
				// select the right window
				switch (selectedOperation)
				{
				case 0: // show setup menus
					// main menu, load levels etc
					if (m_showMainMenu == true)
					{
						GUI.skin = thisMetalGUISkin;
						m_levelMenuWindowRect = GUI.Window (2, m_levelMenuWindowRect, LevelMenuWindowFunc, "Level Menu", GUI.skin.GetStyle("window"));
					}
					
					if(m_showLevelList == true)
					{
						GUI.skin = thisMetalGUISkin;
						m_levelListWindowRect = GUI.Window (3, m_levelListWindowRect, LevelListWindowFunc, "Level List", GUI.skin.GetStyle("window"));
					}
					
					if(m_showNewConfirmation == true)
					{
						GUI.skin = thisMetalGUISkin;
						m_newConfirmationWindowRect = GUI.Window (4, m_newConfirmationWindowRect, NewConfirmationFunc, "Confirm New Level", GUI.skin.GetStyle("window"));
					}
					
					if (m_showLoadConfirmation == true)
					{
						GUI.skin = thisMetalGUISkin;
						m_loadConfirmationWindowRect = GUI.Window (5, m_loadConfirmationWindowRect, LoadConfirmationConfirmationFunc, "Confirm Level Load", GUI.skin.GetStyle("window"));
					}
					
					if (m_showLevelDetails == true)
					{
						GUI.skin = thisMetalGUISkin;
						m_levelDetailsWindowRect = GUI.Window (6, m_levelDetailsWindowRect, LevelDetailsFunc, "Level Details", GUI.skin.GetStyle("window"));
					}
					
					if (m_showLicenceWindow == true)
					{
						GUI.skin = thisMetalGUISkin;
						m_levelLicenceWindowRect = GUI.Window (7, m_levelLicenceWindowRect, LevelLicenceFunc, "Agreement", GUI.skin.GetStyle("window"));
					}
					
					if (m_showShareWindow == true)
					{
						GUI.skin = thisMetalGUISkin;
						m_levelShareWindowRect = GUI.Window (8, m_levelShareWindowRect, LevelShareFunc, "Level Sharing", GUI.skin.GetStyle("window"));
					}
					
					if (m_showNeedOnlineWindow == true)
					{
						GUI.skin = thisMetalGUISkin;
						m_levelNeedOnlineRect = GUI.Window (9, m_levelNeedOnlineRect, NeedOnlineFunc, "Need On-Line Login", GUI.skin.GetStyle("window"));
					}
					break;
					
				case 1: // show base settings menus
					// general level settings, block, pickups ect.
					if (m_showLevelSetupMenu == true)
					{
						GUI.skin = thisMetalGUISkin;
						m_levelSetupWindowRect = GUI.Window (10, m_levelSetupWindowRect, LevelSetupFunc, "Level Setup", GUI.skin.GetStyle("window"));
					}
					
					// menu for marking the level start position
					if (m_showStartMarkerMenu == true)
					{
						GUI.skin = thisMetalGUISkin;
						m_markStartPositionWindowRect = GUI.Window (11, m_markStartPositionWindowRect, MarkStartPositionFunc, "Mark Start Position", GUI.skin.GetStyle("window"));
					}
					
					// menu for marking the level end point
					if (m_showEndMarkerMenu == true)
					{
						GUI.skin = thisMetalGUISkin;
						m_markEndPositionWindowRect = GUI.Window (12, m_markEndPositionWindowRect, MarkEndPositionFunc, "Mark End Position", GUI.skin.GetStyle("window"));
					}
					
					//menu for setting the size of the end area
					if (m_showEndMarkerSizeMenu == true)
					{
						GUI.skin = thisMetalGUISkin;
						m_markEndPositionSizeWindowRect = GUI.Window (13, m_markEndPositionSizeWindowRect, MarkEndPositionSizeFunc, "Size End Area", GUI.skin.GetStyle("window"));
					}
					
					//menu for marking level out height
					if (m_showBallOutHeightMenu == true)
					{
						GUI.skin = thisMetalGUISkin;
						m_markBallOutHeightWindowRect = GUI.Window (14, m_markBallOutHeightWindowRect, MarkBallOutHeightFunc, "Mark Ball Out Height", GUI.skin.GetStyle("window"));
					}
					break;
				
				case 2: // show block menus
					if (m_showBlockPlacementMenu == true)
					{
						GUI.skin = thisMetalGUISkin;
						m_blockPlacementWindowRect = GUI.Window (15, m_blockPlacementWindowRect, BlockPlacementFunc, "Block Placement", GUI.skin.GetStyle("window"));
					}
					break;
					
				case 3:
					if (m_showPickupsPlacementMenu == true)
					{
						GUI.skin = thisMetalGUISkin;
						m_pickupPlacementWindowRect = GUI.Window (16, m_pickupPlacementWindowRect, PickupPlacementFunc, "Pickup Placement", GUI.skin.GetStyle("window"));
					}
					break;
					
				case 4:
					if (m_showPlatformPlacementMenu == true)
					{
						GUI.skin = thisMetalGUISkin;
						m_platformPlacementWindowRect = GUI.Window (17, m_platformPlacementWindowRect, PlatformPlacementFunc, "Platform Placement", GUI.skin.GetStyle("window"));
					}
					
					if (m_showPlatformEditMenu == true)
					{
						GUI.skin = thisMetalGUISkin;
						m_platformEditWindowRect = GUI.Window (18, m_platformEditWindowRect, PlatformEditFunc, "Platform Details", GUI.skin.GetStyle("window"));
					}
					
					if (m_showSetPlatformLocationMenu == true)
					{
						GUI.skin = thisMetalGUISkin;
						m_platformSetLocationWindowRect = GUI.Window (19, m_platformSetLocationWindowRect, SetPlatformLocationFunc, "Set Platform Position", GUI.skin.GetStyle("window"));
					}
					
					if (m_showPlatformBlocksEditMenu == true)
					{
						GUI.skin = thisMetalGUISkin;
						m_platformBlockEditWindowRect = GUI.Window (20, m_platformBlockEditWindowRect, EditPlatformBlocksFunc, "Edit Platform Blocks", GUI.skin.GetStyle("window"));
					}
					
					if (m_showPlatformPointsEditMenu == true)
					{
						GUI.skin = thisMetalGUISkin;
						m_platformPointEditWindowRect = GUI.Window (21, m_platformPointEditWindowRect, EditPlatformPointsFunc, "Edit Platform Points", GUI.skin.GetStyle("window"));
					}					
					break;

                case 5:
					if (m_showMachinePlacementMenu == true)
					{
						GUI.skin = thisMetalGUISkin;
						m_machinePlacementWindowRect = GUI.Window (22, m_machinePlacementWindowRect, MachinePlacementFunc, "Machine Placement", GUI.skin.GetStyle("window"));
					}
					break;
						
				case 6:
					if (m_showPortalPlacementMenu == true)
					{
						GUI.skin = thisMetalGUISkin;
						m_portalPlacementWindowRect = GUI.Window (23, m_portalPlacementWindowRect, PortalPlacementFunc, "Portal Placement", GUI.skin.GetStyle("window"));
					}
					
					if (m_showPortalEditMenu == true)
					{
						GUI.skin = thisMetalGUISkin;
						m_portalEditWindowRect = GUI.Window (24, m_portalEditWindowRect, PortalEditFunc, "Portal Edit", GUI.skin.GetStyle("window"));
					}
					
					if (m_showPortalSetPointALocationAndRotationMenu == true)
					{
						GUI.skin = thisMetalGUISkin;
						m_portalPointALocationAndRotationWindowRect = GUI.Window (25, m_portalPointALocationAndRotationWindowRect, PortalEditPointALocationAndRotationFunc, "Set Point A Location and Rotation", GUI.skin.GetStyle("window"));
					}
					
					if (m_showPortalSetPointBLocationAndRotationMenu == true)
					{
						GUI.skin = thisMetalGUISkin;
						m_portalPointBLocationAndRotationWindowRect = GUI.Window (26, m_portalPointBLocationAndRotationWindowRect, PortalEditPointBLocationAndRotationFunc, "Set Point B Location and Rotation", GUI.skin.GetStyle("window"));
					}
					break;

				case 7:
					if (m_showPreviewScreenMenu == true)
					{
						// The flag makes the save happen once per entry. If it were not cleared,
						// the next GUI event would save the preview camera values over the editor
						// view that is restored on exit.
						if (m_firstTimePreviewScreen == true)
						{
							m_lastEditorCameraPosition = m_editorCamera.transform.position;
							m_lastEditorCameraZoom = m_editorCamera.camera.orthographicSize;
							m_editorCamera.transform.position = m_currentLevel.previewScreenPosition;
							m_editorCamera.camera.orthographicSize = m_currentLevel.previewScreenZoom;
							// Keeps the selector camera's zoom equal to the editor camera's zoom,
							// so both views line up at the preview zoom.
							m_selectorCamera.orthographicSize = m_editorCamera.orthographicSize;
							m_lastDisplayMachineIcons = displayMachineIcons;
							m_lastDisplayPlatformIcons = displayPlatformIcons;
							m_lastDisplayRigidBodies = displayRigidBodyIcons;
							// Machine, platform and rigid-body icons are hidden during preview;
							// their earlier values were saved just above and are restored when
							// index 7 is left.
							displayMachineIcons = false;
							displayPlatformIcons = false;
							displayRigidBodyIcons = false;
							m_firstTimePreviewScreen = false;
						}
						
						GUI.skin = thisMetalGUISkin;
						m_previewScreenWindowRect = GUI.Window (27, m_previewScreenWindowRect, PreviewScreenFunc, "Preview Screen Placement", GUI.skin.GetStyle("window"));
					}
					break;
					
				case 8:
					if (m_showStampPlacementMenu == true)
					{
						GUI.skin = thisMetalGUISkin;
						m_stampPlacementWindowRect = GUI.Window (28, m_stampPlacementWindowRect, StampPlacementFunc, "User Stamp Placement", GUI.skin.GetStyle("window"));
					}
					if (m_showStampEditMenu == true)
					{
						GUI.skin = thisMetalGUISkin;
						m_stampEditWindowRect = GUI.Window (29, m_stampEditWindowRect, StampEditFunc, "User Stamp Details", GUI.skin.GetStyle("window"));
					}
					break;
				}
				
				// The bottom-left label shows the cursor's world position for every operation,
				// using Vector3's default string format.
				GUI.Label(new Rect(0, Screen.height - 20, 200, 20), "Cursor( " +  m_editorCursor.transform.position + " )");
			
			}
		}
	}
	
	/// <summary>
	/// Called inside the ball-out-height window on each GUI event. Each call activates the size
	/// cube and flattens it to a 1000 by 1000 sheet, so the height it marks is easy to see. Confirm
	/// copies the cube's y position into the level's ballOutHeight, marks the level dirty and plays
	/// a sound. Both buttons hide the cube and return to the Level Setup menu.
	/// </summary>
	void MarkBallOutHeightFunc(int windowID)
	{
		m_sizeCube.active = true;
		m_sizeCube.transform.localScale = new Vector3(1000, 1, 1000);
		
		GUILayout.BeginVertical();
		
		// instruction
		GUILayout.Label("Use A and Z to change height position.");			
		
		//cancel button
		// apply button
		GUILayout.BeginHorizontal();
		if (GUILayout.Button("Cancel"))
		{
			m_showBallOutHeightMenu = false;
			m_showLevelSetupMenu = true;
			m_sizeCube.active = false;
		}
		if (GUILayout.Button("Confirm"))
		{
			m_currentLevel.ballOutHeight = m_sizeCube.transform.position.y;
			m_showBallOutHeightMenu = false;
			m_showLevelSetupMenu = true;
			m_levelIsDirty = true;
			m_sizeCube.active = false;
			AudioManager.PlaySample("BigPop", 1.0f);
		}
		GUILayout.EndHorizontal();
		
		GUILayout.EndVertical();
		
		// With no arguments, DragWindow makes the whole window a drag handle. It is called after
		// the buttons so that they still receive their clicks.
		GUI.DragWindow();
	}
	
	/// <summary>
	/// Leaves play mode. The game logic object is destroyed at once, rather than at the end of the
	/// frame, before LoadLevel rebuilds the current level. The main menu is shown again, and
	/// timeScale is reset to 1 so the editor runs at normal speed. RecursiveActive is then called
	/// with true on the camera, the start and end markers, the cursor, the floor indicator and the
	/// selector.
	/// </summary>
	public void CancelPlayMode()
	{
		
		GameObject.DestroyImmediate(m_gameLogicObject);
		LoadLevel(m_currentLevel);
		m_showMainMenu = true;
		m_playingLevel = false;
		Time.timeScale = 1;
		
		RecursiveActive(m_editorCamera.transform, true); 
		RecursiveActive(m_startPositionMarker.transform, true);
		RecursiveActive(m_endPositionMarker.transform, true); 
		RecursiveActive(m_editorCursor.transform, true); 
		RecursiveActive(m_floorIndicator.transform, true);
		RecursiveActive(m_selector.transform, true); 
	}
	
	/// <summary>
	/// Rebuilds m_currentLevel without changing the mode flags or the time scale.
	/// </summary>
	public void ReloadLevel()
	{
		LoadLevel(m_currentLevel);
	}
	
	/// <summary>
	/// The Run Level window's only control is Cancel, which calls CancelPlayMode.
	/// </summary>
	void PlayingWindowFunc(int windowID)
	{
		GUILayout.BeginVertical();
		if (GUILayout.Button("Cancel"))
		{
			CancelPlayMode();
		}
		
		GUILayout.EndVertical();
		
		GUI.DragWindow();
	}
	
	/// <summary>
	/// Runs on each GUI event, so the point labels follow points as they are added or removed. For
	/// each child of the point parent, the inner loop looks up its place in the platform's points
	/// list, and the label shows that place counted from 1. For example, a match at the third entry
	/// leaves i = 2 and shows "3". A child with no match leaves i equal to the list length and
	/// shows length + 1.
	/// </summary>
	void EditPlatformPointsFunc(int windowID)
	{
		// display text markers for each point
		
		foreach (Transform point in m_currentlySelectedPlatformPointParent.transform)
		{
			int i = 0;
			foreach (Transform o in m_currentlySelectedMovingPlatform.points)
			{
				if (point == o)
					break;
				
				i++;
			}
			
			TextMesh textMesh = point.gameObject.GetComponent<TextMesh>();
			textMesh.text = (i + 1).ToString();
		}
		
		GUILayout.BeginVertical();

		GUILayout.BeginHorizontal();
		GUILayout.Box("Arrow Keys",  GUILayout.MinWidth(100), GUILayout.MaxWidth(100));			
		GUILayout.Label("Select Cursor Position");			
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.Box("A / Z",  GUILayout.MinWidth(100), GUILayout.MaxWidth(100));			
		GUILayout.Label("Change Cursor Height");			
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.Box("SPACE",  GUILayout.MinWidth(100), GUILayout.MaxWidth(100));			
		GUILayout.Label("Add Point At Cursor");			
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.Box("X",  GUILayout.MinWidth(100), GUILayout.MaxWidth(100));			
		GUILayout.Label("Remove Point At Cursor");			
		GUILayout.EndHorizontal();
		
		GUILayout.Space(10);
		
		// Done returns to the Platform Details window. It switches the platform's child blocks
		// back on and disables every MeshRenderer under each point, which hides the number labels,
		// since a TextMesh is drawn by its MeshRenderer.
		if (GUILayout.Button ("Done"))
		{
			//exit
			m_showPlatformPointsEditMenu = false;
			m_showPlatformEditMenu = true;
			
			// resdisplay the platform blocks
			foreach (Transform child in m_currentlySelectedMovingPlatform.transform)
			{
				child.gameObject.active = true;
			}
			
			// hide editng text meshes
			foreach (Transform point in m_currentlySelectedPlatformPointParent.transform)
			{
				MeshRenderer[] children = point.gameObject.GetComponentsInChildren<MeshRenderer>();
				foreach (MeshRenderer renderer in children)
				{
					renderer.enabled = false;
				}
			}
		}
		
		GUILayout.EndVertical();
		
		GUI.DragWindow();
	}
}
