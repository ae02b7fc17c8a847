/*
 * Each method draws the contents of one level-editor window with Unity's immediate-mode GUILayout,
 * taking a window id and running on every GUI pass. Most end with GUI.DragWindow so the window can
 * be moved. The windows are linked only through shared m_show* boolean fields: a button clears its
 * own window's flag and sets the flag of the window that should follow, and other code decides
 * what is drawn from those flags. Confirm buttons copy the editor cursor's transform into the
 * current level, platform or marker and set m_levelIsDirty. Sharing runs licence window, then
 * share window, then back to the main menu, restoring the saved icon toggles and m_allowUpdates on
 * exit.
 */
using System;
using UnityEngine;


using LitJson;
using System.Xml.XPath;

public partial class LevelEditor : MonoBehaviour
{
    /// <summary>
    /// Help window shown while portal point A is being placed; it only lists key bindings and reads
    /// no input itself, then Done hands control back to the portal edit window.
    /// </summary>
    void PortalEditPointALocationAndRotationFunc(int windowID)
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
                GUILayout.Label("Set Portal Position");
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
                GUILayout.Box("M", GUILayout.MinWidth(100), GUILayout.MaxWidth(100));
                GUILayout.Label("Select Rotation");
            GUILayout.EndHorizontal();

            GUILayout.Space(10);

            // Both flags change in the same click, so on the next pass only the portal edit window
            // is flagged and the two windows never show together.
            if (GUILayout.Button("Done"))
            {
                m_showPortalSetPointALocationAndRotationMenu = false;
                m_showPortalEditMenu = true;
            }

        GUILayout.EndVertical();

        // DragWindow with no rectangle makes the whole window a drag handle; calling it after the
        // controls lets the buttons above take their clicks first.
        GUI.DragWindow();
    }

    /// <summary>
    /// Same layout as the point A window; the only difference is that Done clears the point B flag.
    /// </summary>
    void PortalEditPointBLocationAndRotationFunc(int windowID)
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
                GUILayout.Label("Set Portal Position");
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
                GUILayout.Box("M", GUILayout.MinWidth(100), GUILayout.MaxWidth(100));
                GUILayout.Label("Select Rotation");
            GUILayout.EndHorizontal();

            GUILayout.Space(10);

            if (GUILayout.Button("Done"))
            {
                m_showPortalSetPointBLocationAndRotationMenu = false;
                m_showPortalEditMenu = true;
            }

        GUILayout.EndVertical();

        GUI.DragWindow();
    }

    /// <summary>
    /// Portal edit window, which edits the name and branches to the point A and point B placement
    /// windows or closes back to portal placement.
    /// </summary>
    void PortalEditFunc(int windowID)
    {
        GUILayout.BeginVertical();

            GUILayout.Label("Portal Name:");
            // TextField returns the current text on every pass, so the portal name follows each
            // keystroke; copying it to the parent GameObject keeps the scene hierarchy name
            // matching the portal name.
            m_currentlySelectedPortal.portalName = GUILayout.TextField(m_currentlySelectedPortal.portalName);
            m_currentlySelectedPortalParent.name = m_currentlySelectedPortal.portalName;

            if (GUILayout.Button("Set point A location and rotation..."))
            {
                m_showPortalSetPointALocationAndRotationMenu = true;
                m_showPortalEditMenu = false;
            }
            if (GUILayout.Button("Set point B location and rotation..."))
            {
                m_showPortalSetPointBLocationAndRotationMenu = true;
                m_showPortalEditMenu = false;
            }
            if (GUILayout.Button("Close"))
            {
                m_showPortalEditMenu = false;
                m_showPortalPlacementMenu = true;
            }

            // This runs on every draw pass of the window, not only when something is edited, so
            // simply having the window open marks the level as modified.
            m_levelIsDirty = true;

        GUILayout.EndVertical();
        GUI.DragWindow();
    }

    /// <summary>
    /// Machine placement help window, whose height grows with the extra key rows the selected
    /// machine describes.
    /// </summary>
    void MachinePlacementFunc(int windowID)
    {
        // The cursor is expected to carry a Machine component while this window is shown; its
        // editor string supplies the machine-specific rows below.
        Machine machineAtCursor = m_editorCursor.GetComponent<Machine>();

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
            GUILayout.Label("Add Machine");
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
            GUILayout.Box("X", GUILayout.MinWidth(100), GUILayout.MaxWidth(100));
            GUILayout.Label("Delete Machine");
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
            GUILayout.Box("< / >", GUILayout.MinWidth(100), GUILayout.MaxWidth(100));
            GUILayout.Label("Select Machine Type");
        GUILayout.EndHorizontal();

        GUILayout.Space(10);

        // The editor string is read as newline-separated lines, each expected in the form
        // key-description.
        string[] editorStringInfo = machineAtCursor.GetEditorString().Split(new char[]{'\n'});

        // Height is a 260 pixel base plus 23 pixels per line; for example, 3 lines give 3 * 23 +
        // 260 = 329.
        float neededSize = ((editorStringInfo.Length * 23) + 260);

        // The rectangle is rebuilt only when the height differs, placed at x 0 with width 320 and
        // its bottom 20 pixels above the screen edge; with 329 the top is at Screen.height - 349.
        if(m_machinePlacementWindowRect.height != neededSize)
            m_machinePlacementWindowRect = new Rect(0, Screen.height - (neededSize + 20), 320, neededSize);

        foreach(string line in editorStringInfo)
        {
            // Only lines that split into exactly two parts become rows; a line with no dash, an
            // empty line, or one like "Q-Turn-Left" with two dashes is skipped silently.
            string[] joinedString = line.Split(new char[]{'-'});
            if(joinedString.Length == 2)
            {
                string key = joinedString[0];
                string obj = joinedString[1];
                GUILayout.BeginHorizontal();
                    GUILayout.Box(key, GUILayout.MinWidth(100), GUILayout.MaxWidth(100));
                    GUILayout.Label(obj);
                GUILayout.EndHorizontal();
            }
        }

        GUILayout.Box("Selected machine: " + m_editorCursor.name);
        // Both toggles write straight back into shared fields on every pass, so other code sees a
        // change on the next frame.
        displayMachineIcons = GUILayout.Toggle(displayMachineIcons, "Display Machine Indicators");
        updateMachinesInEditMode = GUILayout.Toggle(updateMachinesInEditMode, "Update Machines in Editor");

        GUILayout.EndVertical();

        GUI.DragWindow();

    }

    /// <summary>
    /// Block placement help window; besides the key list, it only shows the selected block and the
    /// rigid body indicator toggle.
    /// </summary>
    void BlockPlacementFunc(int windowID)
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
            GUILayout.Box("N / M", GUILayout.MinWidth(100), GUILayout.MaxWidth(100));
            GUILayout.Label("Rotate Cursor");
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
            GUILayout.Box("< / >", GUILayout.MinWidth(100), GUILayout.MaxWidth(100));
            GUILayout.Label("Change Cursor Type");
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
            GUILayout.Box("SPACE", GUILayout.MinWidth(100), GUILayout.MaxWidth(100));
            GUILayout.Label("Add Block At Cursor");
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
            GUILayout.Box("R", GUILayout.MinWidth(100), GUILayout.MaxWidth(100));
            GUILayout.Label("Mark/Unmark Block As RigidBody");
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
            GUILayout.Box("X", GUILayout.MinWidth(100), GUILayout.MaxWidth(100));
            GUILayout.Label("Delete Block At Cursor");
        GUILayout.EndHorizontal();

        GUILayout.Space(10);

        GUILayout.Box("Selected block: " + m_editorCursor.name);
        displayRigidBodyIcons = GUILayout.Toggle(displayRigidBodyIcons, "Display Rigid Body Indicators");

        GUILayout.EndVertical();

        GUI.DragWindow();
    }

    /// <summary>
    /// Pickup placement help window; it lists keys and the selected pickup name and changes no
    /// state.
    /// </summary>
    void PickupPlacementFunc(int windowID)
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
            GUILayout.Box("< / >", GUILayout.MinWidth(100), GUILayout.MaxWidth(100));
            GUILayout.Label("Change Pickup Type");
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
            GUILayout.Box("SPACE", GUILayout.MinWidth(100), GUILayout.MaxWidth(100));
            GUILayout.Label("Add Pickup At Cursor");
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
            GUILayout.Box("X", GUILayout.MinWidth(100), GUILayout.MaxWidth(100));
            GUILayout.Label("Delete Pickup At Cursor");
        GUILayout.EndHorizontal();

        GUILayout.Space(10);

        GUILayout.Box("Selected Pickup: " + m_editorCursor.name);

        GUILayout.EndVertical();

        GUI.DragWindow();
    }

    /// <summary>
    /// Confirm or cancel window for moving the currently selected platform to the editor cursor;
    /// both buttons return to the platform edit window.
    /// </summary>
    void SetPlatformLocationFunc(int windowID)
    {
        GUILayout.BeginVertical();

        GUILayout.Label("Use arrow keys, to select platform position.  Use A and Z to change height position.");

        GUILayout.BeginHorizontal();
        if(GUILayout.Button("Cancel"))
        {
            m_showPlatformEditMenu = true;
            m_showSetPlatformLocationMenu = false;
        }
        
        if(GUILayout.Button("Confirm"))
        {
            // The cursor position goes into the platform data first, and the parent object is then
            // moved to that stored value, so the saved data and the scene agree; Cancel leaves
            // both unchanged.
            m_currentlySelectedPlatform.position = m_editorCursor.transform.position;
            m_currentlySelectedPlatformParent.transform.position = m_currentlySelectedPlatform.position;
            m_showPlatformEditMenu = true;
            m_showSetPlatformLocationMenu = false;
            m_levelIsDirty = true;

            AudioManager.PlaySample("BigPop", 1.0f);
        }
        GUILayout.EndHorizontal();

        GUILayout.EndVertical();

        GUI.DragWindow();
    }

    /// <summary>
    /// Confirm or cancel window for the level start marker; both buttons return to level setup.
    /// </summary>
    void MarkStartPositionFunc(int windowID)
    {
        GUILayout.BeginVertical();

        GUILayout.Label("Use arrow keys, to select position.  Use A and Z to change height position.");

        GUILayout.BeginHorizontal();
        if(GUILayout.Button("Cancel"))
        {
            m_showStartMarkerMenu = false;
            m_showLevelSetupMenu = true;
        }
        
        if(GUILayout.Button("Confirm"))
        {
            // The marker is moved first, and the level's startPosition is then read from the
            // marker, so the two hold the same point.
            m_startPositionMarker.transform.position = m_editorCursor.transform.position;
            m_currentLevel.startPosition = m_startPositionMarker.transform.position;
            m_showStartMarkerMenu = false;
            m_showLevelSetupMenu = true;
            m_levelIsDirty = true;

            AudioManager.PlaySample("BigPop", 1.0f);
        }
        GUILayout.EndHorizontal();

        GUILayout.EndVertical();

        GUI.DragWindow();
    }

    /// <summary>
    /// Second step of the end area setup, reached from MarkEndPositionFunc's Confirm, where the
    /// size cube's scale is adjusted.
    /// </summary>
    void MarkEndPositionSizeFunc(int windowID)
    {
        GUILayout.BeginVertical();

        GUILayout.Label("Use arrow keys, to adjust area size.  Use A and Z to change area height.");

        GUILayout.BeginHorizontal();
        if(GUILayout.Button("Cancel"))
        {
            m_showEndMarkerSizeMenu = false;
            // Cancel hides the cube but keeps its adjusted scale and does not touch endSize; the
            // next Confirm in MarkEndPositionFunc overwrites that scale from endSize anyway.
            m_sizeCube.active = false;
            m_showLevelSetupMenu = true;
        }
        
        if(GUILayout.Button("Confirm"))
        {
            m_showEndMarkerSizeMenu = false;
            m_showLevelSetupMenu = true;
            m_levelIsDirty = true;

            // endSize has to be read before the scale is reset at the line below; reversed, the
            // level would always store (1, 1, 1).
            m_currentLevel.endSize = m_sizeCube.transform.localScale;

            m_sizeCube.active = false;

            m_sizeCube.transform.localScale = Vector3.one;


            AudioManager.PlaySample("BigPop", 1.0f);
        }
        GUILayout.EndHorizontal();

        GUILayout.EndVertical();

        GUI.DragWindow();
    }

    /// <summary>
    /// First step of the end area setup: choose the position, then move on to the size window
    /// instead of returning to level setup.
    /// </summary>
    void MarkEndPositionFunc(int windowID)
    {
        GUILayout.BeginVertical();

        GUILayout.Label("Use arrow keys, to select position.  Use A and Z to change height position.");

        GUILayout.BeginHorizontal();
        if(GUILayout.Button("Cancel"))
        {
            m_showEndMarkerMenu = false;
            m_showLevelSetupMenu = true;
        }
        
        if(GUILayout.Button("Confirm"))
        {
            m_showEndMarkerMenu = false;
            m_showEndMarkerSizeMenu = true;
            
            // The size cube starts at the stored endSize and at the cursor, so the user adjusts
            // from the previous size; endPosition is saved here, before the size step, so
            // cancelling the size window keeps the new position.
            m_sizeCube.active = true;
            m_endPositionMarker.transform.position = m_editorCursor.transform.position;
            m_sizeCube.transform.localScale = m_currentLevel.endSize;
            m_sizeCube.transform.position =  m_editorCursor.transform.position;
            m_currentLevel.endPosition = m_endPositionMarker.transform.position;
            m_levelIsDirty = true;

            AudioManager.PlaySample("BigPop", 1.0f);
        }
        GUILayout.EndHorizontal();

        GUILayout.EndVertical();

        GUI.DragWindow();
    }

    /// <summary>
    /// Licence window shown before sharing; accepting opens the share window, and Close abandons
    /// sharing.
    /// </summary>
    void LevelLicenceFunc(int windowID)
    {
        GUILayout.BeginVertical();

        GUILayout.Label("Read and Agree to this first:");
        GUILayout.Label("When you share a level on Marble World, you are agreeing to make your level public domain.  Anyone from anywhere can download, use, dissect, rebuild and submit a variant of your level or the whole level itself.  Basically, you are giving anyone license to do anything they want with it.  Having said that, Marble World will NOT accept submissions of levels with are EXACTLY the same as your submitted level.  This means you are always attributed to the original version");
        GUILayout.Label("If your level is awesome, GalteNix Games (Alex and Sam) may include it in the official distribution of Marble World, alongside the other standard levels.");

        GUILayout.Space(60);
        GUILayout.Label("All submitted levels get highscore boards when accepted.");

        GUILayout.BeginHorizontal();
        if(GUILayout.Button("This is AWESOME. I accept!"))
        {
            m_showLicenceWindow = false;
            m_showShareWindow = true;
        }
        
        if(GUILayout.Button("Close"))
        {
            m_showLicenceWindow = false;
            m_showMainMenu = true;

            // These restore the icon toggles from the m_last* copies, hide the screenshot camera
            // and re-enable updates; the share window's Close runs the same sequence, and both
            // exits must undo the same state.
            displayMachineIcons = m_lastDisplayMachineIcons;
            displayPlatformIcons = m_lastDisplayPlatformIcons;
            displayRigidBodyIcons = m_lastDisplayRigidBodies;

            m_screenShotCamera.gameObject.active = false;

            m_allowUpdates = true;
        }
        GUILayout.EndHorizontal();

        GUILayout.EndVertical();

        GUI.DragWindow();
    }

    /// <summary>
    /// Start-up window; OK only hides it, the second button opens an external web page, and Quit
    /// loads the scene named "Frontend".
    /// </summary>
    void WelcomeScreenFunc(int windowID)
    {
        GUILayout.BeginVertical();

        GUILayout.Label("You have entered the level editor for Marble World.  This level editor is the same used to make the official levels for the game.  It is included here for you to use to create your own personal levels, that you can subsequently share with the world.");

        GUILayout.BeginHorizontal();
        if(GUILayout.Button("OK"))
        {
            m_showWelcomeScreen = false;
        }

        if(GUILayout.Button("View Tutorials on YouTube"))
        {
            Application.OpenURL("http://www.youtube.com/user/GaltenixGames");
        }
        
        if(GUILayout.Button("Quit"))
            Application.LoadLevel("Frontend");
        
        GUILayout.EndHorizontal();

        GUILayout.EndVertical();

        GUI.DragWindow();
    }

    /// <summary>
    /// Notice that a stamp was discarded because no blocks were chosen; OK only clears its flag.
    /// </summary>
    void NoStampFunc(int windowID)
    {
        GUILayout.BeginVertical();

        GUILayout.Label("No blocks were selected to join the new stamp.  The stamp is therefore deleted.");
        GUILayout.BeginHorizontal();

        if(GUILayout.Button("OK"))
        {
            m_showNoStamp = false;
        }

        GUILayout.EndHorizontal();

        GUILayout.EndVertical();

        GUI.DragWindow();
    }

    /// <summary>
    /// Share window showing level details, a captured screenshot and an upload button whose state
    /// comes from GameManager's server lookups.
    /// </summary>
    void LevelShareFunc(int windowID)
    {
        // The capture runs only on the first pass after the flag is set; later passes reuse
        // m_capturedTexture, and a new shot is taken only once the flag is true again.
        if(m_firstTimeShare)
        {
            // ReadPixels copies from whichever RenderTexture is active, so m_levelTexture must be
            // made active first or the screen buffer would be captured instead. The screen is made
            // active again afterwards, so the window below draws to it.
            RenderTexture.active = m_levelTexture;
            m_capturedTexture.ReadPixels(new Rect(0,0,m_levelTexture.width, m_levelTexture.height),0,0);
            // Apply sends the pixels read into the texture to the GPU, which the texture needs
            // before GUILayout.Box can draw them.
            m_capturedTexture.Apply();
            RenderTexture.active = null;

            m_firstTimeShare = false;
        }

        GUILayout.BeginVertical();

        GUILayout.BeginHorizontal();
            GUILayout.BeginVertical();
                GUILayout.Label("Level Name:\n" + m_currentLevel.levelName);
                GUILayout.Label("Level Description:\n" + currentLevel.levelDescription);
                GUILayout.Label("Created by:\n" + currentLevel.creator);
                // m_md5 is the key for the GameManager dictionaries below; ToUpper only changes
                // how it is displayed.
                GUILayout.Label("MD5:\n" + m_md5.ToUpper());
            GUILayout.EndVertical();
            GUILayout.Box(m_capturedTexture);
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        // Buttons are drawn disabled by default, so the status buttons act as read-only labels;
        // only the upload branches turn GUI back on, and the line after the chain turns it on
        // again so Close stays clickable.
        GUI.enabled = false;
        // This branch needs both lookups finished for this md5 and name and no send in progress,
        // which makes the levelExists and levelExistsByName indexers below valid; otherwise a send
        // in progress shows the sending message, and every other case shows the talking message.
        if(!GameManager.isCheckingLevelExists && GameManager.levelExists.ContainsKey(m_md5) && GameManager.levelExistsByName.ContainsKey(m_currentLevel.levelName) && !GameManager.isSendingLevel)
        {
            // A missing levelUploaded entry is handled like an entry set to false. For example,
            // with no entry and both exists flags false, the enabled Upload Now button is shown.
            if(GameManager.levelUploaded.ContainsKey(m_md5))
            {
                if(!GameManager.levelUploaded[m_md5])
                {
                    // Upload is offered only when neither the md5 nor the level name is already on
                    // the server; if either is true, a disabled message is shown instead.
                    if(!GameManager.levelExists[m_md5] && !GameManager.levelExistsByName[m_currentLevel.levelName])
                    {
                        GUI.enabled = true;
                        if(GUILayout.Button("Upload Now"))
                        {
                            // StartCoroutine runs the enumerator from SendLevel across frames on
                            // this MonoBehaviour, passing the level and the captured screenshot.
                            StartCoroutine(GameManager.SendLevel(m_currentLevel, m_capturedTexture));
                        }
                    }
                    else
                    {
                        if(GUILayout.Button("Level already on server or name exists"))
                        {
                        }
                    }
                }
                else
                {
                    if(GUILayout.Button("Level uploaded"))
                    {
                        
                    }
                }
            }
            else
            {
                if(!GameManager.levelExists[m_md5] && !GameManager.levelExistsByName[m_currentLevel.levelName])
                {
                    GUI.enabled = true;
                    if(GUILayout.Button("Upload Now"))
                    {
                        StartCoroutine(GameManager.SendLevel(m_currentLevel, m_capturedTexture));
                    }
                }
                else
                {
                    if(GUILayout.Button("Level already on server or name exists"))
                    {
                    }
                }
            }
        }
        else if(GameManager.isSendingLevel)
        {
            if(GUILayout.Button("Sending level to server..."))
            {
            }
        }
        else
        {
            if(GUILayout.Button("Talking to server..."))
            {
            }
        }
        GUI.enabled = true;
        if(GUILayout.Button("Close"))
        {
            m_showMainMenu = true;
            m_showShareWindow = false;

            displayMachineIcons = m_lastDisplayMachineIcons;
            displayPlatformIcons = m_lastDisplayPlatformIcons;
            displayRigidBodyIcons = m_lastDisplayRigidBodies;

            m_screenShotCamera.gameObject.active = false;

            m_allowUpdates = true;
        }
        GUILayout.EndHorizontal();

        GUILayout.EndVertical();

        GUI.DragWindow();
    }

    /// <summary>
    /// Shown when sharing needs an online account; Close returns to the main menu and re-enables
    /// updates, but does not restore the icon toggles as the share exits do.
    /// </summary>
    void NeedOnlineFunc(int windowID)
    {
        GUILayout.BeginVertical();

        GUILayout.Label("You seem to be offline at the moment.  To share your levels, you will need to log into your Marble World account.  You can do this from the main screen.");
    
        if(GUILayout.Button("Close"))
        {
            m_showNeedOnlineWindow = false;
            m_showMainMenu = true;
            
            m_allowUpdates = true;
        }
        GUILayout.EndVertical();

        GUI.DragWindow();
    }
}
