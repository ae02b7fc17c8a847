/*
 * Runs the level editor once per frame from keyboard and mouse input. In play mode it only ticks
 * the machines under the machine parent. In edit mode an if/else-if chain picks one branch, and
 * the first menu flag that is set with a matching selectedOperation wins. Each branch moves the
 * shared editor cursor (and, in most branches, m_selector), swaps the cursor prefab, or calls the
 * add and remove helpers for blocks, machines, pickups, platforms, stamps and portals. After the
 * chain, every edit-mode frame handles zoom, escape, right-click snapping, the audio tick and the
 * floor marker under the cursor.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

public partial class LevelEditor : MonoBehaviour
{
    /// <summary>
    /// Unity calls this once per frame. While m_allowUpdates is false nothing below runs at all,
    /// including the zoom, escape and audio handling at the end.
    /// </summary>
    private void Update()
    {
        if (!m_allowUpdates)
        {
            return;
        }
        if (m_playingLevel)
        {//if in play mode, map the updating of the blocks to the play cycle.
            // Iterating a Transform visits only its direct children, so machines nested deeper are
            // not ticked. Each direct child of m_machineParent must carry a Machine component,
            // because the result of GetComponent is used without a null check.
            foreach(Transform child in m_machineParent.transform)
            {
                Machine m=child.GetComponent<Machine>();
                // In play mode this per-child tick is the only work done; none of the editor keys
                // below are read.
                m.UpdateFromGame();
                
            }
        }
        else
        {//otherwise, map the updating to the editor frame rate
            // This is the same per-child tick as in play mode, gated by updateMachinesInEditMode.
            // It runs before the menu chain, so machines advance whichever menu is open.
            if (updateMachinesInEditMode)
            {//only update the machines if this flag is true, because the machine update code makes
                //the machines move in unexpected ways while in edit mode. 
                foreach (Transform child in m_machineParent.transform)
                {
                    Machine m = child.GetComponent<Machine>();
                    m.UpdateFromGame();

                }
            }
            // End-marker size menu. The arrow keys change the x and z scale of m_sizeCube and A
            // and Z change y, one unit per press. Each axis is clamped only on the side its key
            // moves toward, so values stay within 1 to 100 if they start there. Example: with x at
            // 1, Left gives 0, which clamps back to 1.
            if (m_showEndMarkerSizeMenu)
            {
                // sizescale is read once and each key adds to it, so two keys pressed in the same
                // frame both take effect. Each block writes the accumulated value back.
                Vector3 sizescale=m_sizeCube.transform.localScale;
                if (Input.GetKeyDown(KeyCode.LeftArrow))
                {
                    sizescale+=Vector3.left;
                    if (sizescale.x < 1)
                    {
                        sizescale.x = 1;
                    }
                    m_sizeCube.transform.localScale = sizescale;
                }
                if (Input.GetKeyDown(KeyCode.RightArrow))
                {
                    sizescale+=Vector3.right;
                    if (sizescale.x > 100)
                    {
                        sizescale.x = 100;
                    }
                    m_sizeCube.transform.localScale = sizescale;
                }
                if (Input.GetKeyDown(KeyCode.UpArrow))
                {
                    sizescale+=Vector3.forward;
                    if (sizescale.z > 100)
                    {
                        sizescale.z = 100;
                    }
                    m_sizeCube.transform.localScale = sizescale;
                }
                if (Input.GetKeyDown(KeyCode.DownArrow))
                {
                    sizescale+=Vector3.back;
                    if (sizescale.z < 1)
                    {
                        sizescale.z = 1;
                    }
                    m_sizeCube.transform.localScale = sizescale;
                }
                if (Input.GetKeyDown(KeyCode.A))
                {
                    sizescale+=Vector3.up;
                    if (sizescale.y > 100)
                    {
                        sizescale.y = 100;
                    }
                    m_sizeCube.transform.localScale = sizescale;
                }
                if (Input.GetKeyDown(KeyCode.Z))
                {
                    sizescale+=Vector3.down;
                    if (sizescale.y < 1)
                    {
                        sizescale.y = 1;
                    }
                    m_sizeCube.transform.localScale = sizescale;
                }
            }
            else if (m_showBallOutHeightMenu)
            {
                // The ball-out height menu reuses m_sizeCube but moves its world position rather
                // than its scale. Only y changes, one unit per A or Z press, clamped to 0 through
                // 100. Example: y 100 plus A gives 101, which is clamped to 100.
                Vector3 pos=m_sizeCube.transform.position;
                if (Input.GetKeyDown(KeyCode.A))
                {
                    pos+=Vector3.up;
                    if (pos.y > 100)
                    {
                        pos.y = 100;
                    }
                    m_sizeCube.transform.position = pos;

                }
                if (Input.GetKeyDown(KeyCode.Z))
                {
                    pos+=Vector3.down;
                    if (pos.y < 0)
                    {
                        pos.y = 0;
                    }
                    m_sizeCube.transform.position = pos;

                }

            }
            else if (m_showBlockPlacementMenu && (selectedOperation == 2))
            {

                // Block placement moves the cursor one unit per arrow press on x and z, with no
                // horizontal limit. m_selector is moved to the same point so the two stay
                // together. pos accumulates across keys, so Left and Up pressed in one frame move
                // diagonally.
                Vector3 pos=m_editorCursor.transform.position;
                if (Input.GetKeyDown(KeyCode.LeftArrow))
                {
                    pos+=Vector3.left;
                    m_editorCursor.transform.position =pos;
                    m_selector.transform.position=pos;
                }
                if (Input.GetKeyDown(KeyCode.RightArrow))
                {
                    pos+=Vector3.right;
                    m_editorCursor.transform.position =pos;
                    m_selector.transform.position=pos;
                }
                if (Input.GetKeyDown(KeyCode.UpArrow))
                {
                    pos+=Vector3.forward;
                    m_editorCursor.transform.position =pos;
                    m_selector.transform.position=pos;
                }
                if (Input.GetKeyDown(KeyCode.DownArrow))
                {
                    pos+=Vector3.back;
                    m_editorCursor.transform.position =pos;
                    m_selector.transform.position=pos;
                }
                // N and M step the quarter-turn index m_editorCursorRotation through 0 to 3 with
                // wraparound, then rebuild the cursor rotation with yaw equal to index times 90.
                // Example: from index 0, N gives -1, which wraps to 3, so the yaw is 270 degrees.
                if (Input.GetKeyDown(KeyCode.N))
                {
                    m_editorCursorRotation--;
                    if (m_editorCursorRotation < 0)
                    {
                        m_editorCursorRotation = 3;
                    }
                    // The x and z Euler angles are read from the current rotation and kept; only
                    // the yaw is replaced by the one derived from the index.
                    Quaternion q=m_editorCursor.transform.rotation;
                    Vector3 rot=q.eulerAngles;
                    rot.y=m_editorCursorRotation*90f;
                    Quaternion newrot=new Quaternion();
                    newrot.eulerAngles=rot;
                    m_editorCursor.transform.rotation =newrot;
                }
                if (Input.GetKeyDown(KeyCode.M))
                {
                    // M is the opposite step. Index 3 plus one wraps to 0, giving yaw 0.
                    m_editorCursorRotation++;
                    if (m_editorCursorRotation > 3)
                    {
                        m_editorCursorRotation = 0;
                    }
                    Quaternion q=m_editorCursor.transform.rotation;
                    Vector3 rot=q.eulerAngles;
                    rot.y=m_editorCursorRotation*90f;
                    Quaternion newrot=new Quaternion();
                    newrot.eulerAngles=rot;
                    m_editorCursor.transform.rotation =newrot;
                }
				// A raises the cursor one unit, or half a unit with either Shift held. The cap of
				// 300 applies only upward. Example: y 299.5 plus 1 gives 300.5, which is clamped
				// to 300.
				if (Input.GetKeyDown(KeyCode.A))
				{
					if(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
						{	
				    	 pos+=Vector3.up*.5f;
						}
						else
							{
										pos+=Vector3.up;
						}
					if (pos.y > 300)
					{
						pos.y = 300;
					}
					m_editorCursor.transform.position =pos;
					m_selector.transform.position=pos;
					
				}
				// Z lowers the cursor by the same steps and clamps at 0. Example: y 0.5 minus 1
				// gives -0.5, which becomes 0.
				if (Input.GetKeyDown(KeyCode.Z))
				{
					
					if(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
						{	
				    	 pos+=Vector3.down*.5f;
						}
						else
							{
										pos+=Vector3.down;
						}
					if (pos.y < 0)
					{
						pos.y = 0;
					}
					m_editorCursor.transform.position =pos;
					m_selector.transform.position=pos;
					
				}

                // Comma steps backward through m_blockList, wrapping from 0 to the last entry. The
                // cursor object is destroyed and a new one is instantiated from the
                // EditorManager.blocks prefab that the list entry indexes. m_blockList must not be
                // empty, since the wrap would then give index -1.
                if (Input.GetKeyDown(KeyCode.Comma))
                {
                    m_selectedBlockIndex--;
                    if (m_selectedBlockIndex < 0)
                    {
                        m_selectedBlockIndex = m_blockList.Length - 1;
                    }
                    UnityEngine.Object.DestroyObject(m_editorCursor);
                    m_editorCursor=GameObject.Instantiate(EditorManager.blocks[m_blockList[m_selectedBlockIndex]]) as GameObject;
                    // Renaming the clone drops the "(Clone)" suffix Unity adds on instantiation,
                    // so the cursor carries the prefab's own name. The clone then goes on the
                    // EditorObjects layer at the old cursor position.
                    m_editorCursor.name=EditorManager.blocks [m_blockList [m_selectedBlockIndex]].name;
                    m_editorCursor.transform.position =pos;
                    m_editorCursor.layer=LayerMask.NameToLayer("EditorObjects");
                    m_selector.transform.position=pos;
                    // The current quarter-turn yaw is reapplied to the new clone, so swapping
                    // block types keeps the cursor's rotation as well as its position.
                    Quaternion q=m_editorCursor.transform.rotation;
                    Vector3 rot=q.eulerAngles;
                    rot.y=m_editorCursorRotation*90f;
                    Quaternion newrot=new Quaternion();
                    newrot.eulerAngles=rot;
                    m_editorCursor.transform.rotation =newrot;
                    //ensure that this block is not static so it can be part of batch operations
                    m_editorCursor.isStatic=false;
                    // The camera's LazyFollowBall still refers to the destroyed cursor's
                    // transform, so its follow target is pointed at the new cursor.
                    LazyFollowBall lfb=m_editorCamera.GetComponent<LazyFollowBall>();
                    lfb.followTarget=m_editorCursor.transform;
                }
                if (Input.GetKeyDown(KeyCode.Period))
                {
                    // Period is the forward step and wraps from the last entry back to 0. Example:
                    // with five blocks, index 4 becomes 5 and wraps to 0. The rest matches the
                    // Comma path.
                    m_selectedBlockIndex++;
                    if (m_selectedBlockIndex > m_blockList.Length - 1)
                    {
                        m_selectedBlockIndex = 0;
                    }
                    UnityEngine.Object.DestroyObject(m_editorCursor);
                    m_editorCursor=GameObject.Instantiate(EditorManager.blocks[m_blockList[m_selectedBlockIndex]]) as GameObject;
                    m_editorCursor.name=EditorManager.blocks [m_blockList [m_selectedBlockIndex]].name;
                    m_editorCursor.transform.position =pos;
                    m_editorCursor.layer=LayerMask.NameToLayer("EditorObjects");
                    m_selector.transform.position=pos;
                    Quaternion q=m_editorCursor.transform.rotation;
                    Vector3 rot=q.eulerAngles;
                    rot.y=m_editorCursorRotation*90f;
                    Quaternion newrot=new Quaternion();
                    newrot.eulerAngles=rot;
                    m_editorCursor.transform.rotation =newrot;
                    //ensure that this block is not static so it can be part of batch operations
                    m_editorCursor.isStatic=false;
                    LazyFollowBall lfb=m_editorCamera.GetComponent<LazyFollowBall>();
                    lfb.followTarget=m_editorCursor.transform;
                }

                if (Input.GetKeyDown(KeyCode.Space))
                {
                    // Space, R and X act at the cursor's current transform position. They run
                    // after the movement keys, so a move and an action in the same frame use the
                    // moved position.
                    AddBlock(m_blockList[m_selectedBlockIndex], m_editorCursor.transform.position);
                }
                if (Input.GetKeyDown(KeyCode.R))
                {
                    MarkOrUnMarkBlockAsRigidBody(m_editorCursor.transform.position);
                }
                if (Input.GetKeyDown(KeyCode.X))
                {
                    RemoveBlock(m_editorCursor.transform.position);
                }
            }
            else if (m_showMachinePlacementMenu && (selectedOperation == 5))
            {

                // In the machine placement menu, the cursor's own Machine gets UpdateFromEditor
                // and then UpdateFromGame every frame, independent of updateMachinesInEditMode.
                // The preview therefore runs its machine behaviour. The cursor must carry a
                // Machine component.
                Machine m=m_editorCursor.GetComponent<Machine>();
                m.UpdateFromEditor();
                m.UpdateFromGame();
                Vector3 pos=m_editorCursor.transform.position;
                // Movement matches the block placement menu, including Shift half steps and the 0
                // to 300 height range. This menu has no N or M rotation keys.
                if (Input.GetKeyDown(KeyCode.LeftArrow))
                {
                    pos+=Vector3.left;
                    m_editorCursor.transform.position =pos;
                    m_selector.transform.position=pos;
                }
                if (Input.GetKeyDown(KeyCode.RightArrow))
                {
                    pos+=Vector3.right;
                    m_editorCursor.transform.position =pos;
                    m_selector.transform.position=pos;
                }
                if (Input.GetKeyDown(KeyCode.UpArrow))
                {
                    pos+=Vector3.forward;
                    m_editorCursor.transform.position =pos;
                    m_selector.transform.position=pos;
                }
                if (Input.GetKeyDown(KeyCode.DownArrow))
                {
                    pos+=Vector3.back;
                    m_editorCursor.transform.position =pos;
                    m_selector.transform.position=pos;
                }
				if (Input.GetKeyDown(KeyCode.A))
				{
					if(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
						{	
				    	 pos+=Vector3.up*.5f;
						}
						else
							{
										pos+=Vector3.up;
						}
					if (pos.y > 300)
					{
						pos.y = 300;
					}
					m_editorCursor.transform.position =pos;
					m_selector.transform.position=pos;
					
				}
				if (Input.GetKeyDown(KeyCode.Z))
				{
					
					if(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
						{	
				    	 pos+=Vector3.down*.5f;
						}
						else
							{
										pos+=Vector3.down;
						}
					if (pos.y < 0)
					{
						pos.y = 0;
					}
					m_editorCursor.transform.position =pos;
					m_selector.transform.position=pos;
					
				}

                if (Input.GetKeyDown(KeyCode.Comma))
                {
                    // Cycling machines follows the block pattern over m_machineList and
                    // EditorManager.machines. The new clone gets OnStartup on its Machine before
                    // it is used. No cursor yaw is applied, so it keeps the prefab's rotation.
                    m_selectedMachineIndex--;
                    if (m_selectedMachineIndex < 0)
                    {
                        m_selectedMachineIndex = m_machineList.Length - 1;
                    }
                    UnityEngine.Object.DestroyObject(m_editorCursor);
                    m_editorCursor=GameObject.Instantiate(EditorManager.machines[m_machineList[m_selectedMachineIndex]]) as GameObject;
                    m_editorCursor.name=EditorManager.machines [m_machineList [m_selectedMachineIndex]].name;
                    m_editorCursor.transform.position =pos;
                    m_editorCursor.layer=LayerMask.NameToLayer("EditorObjects");
                    m_selector.transform.position=pos;
                    Machine m2=m_editorCursor.GetComponent<Machine>();
                    m2.OnStartup();
                    m_editorCursor.isStatic=false;
                    // The camera follow target is retargeted because the previous cursor transform
                    // has just been destroyed.
                    LazyFollowBall lfb=m_editorCamera.GetComponent<LazyFollowBall>();
                    lfb.followTarget=m_editorCursor.transform;
                }
                if (Input.GetKeyDown(KeyCode.Period))
                {
                    m_selectedMachineIndex++;
                    if (m_selectedMachineIndex > m_machineList.Length - 1)
                    {
                        m_selectedMachineIndex = 0;
                    }
                    UnityEngine.Object.DestroyObject(m_editorCursor);
                    m_editorCursor=GameObject.Instantiate(EditorManager.machines[m_machineList[m_selectedMachineIndex]]) as GameObject;
                    m_editorCursor.name=EditorManager.machines [m_machineList [m_selectedMachineIndex]].name;
                    m_editorCursor.transform.position =pos;
                    m_editorCursor.layer=LayerMask.NameToLayer("EditorObjects");
                    m_selector.transform.position=pos;
                    Machine m2=m_editorCursor.GetComponent<Machine>();
                    m2.OnStartup();
                    m_editorCursor.isStatic=false;
                    LazyFollowBall lfb=m_editorCamera.GetComponent<LazyFollowBall>();
                    lfb.followTarget=m_editorCursor.transform;
                }

                if (Input.GetKeyDown(KeyCode.Space))
                {

                    //add machine to level
                    MachinePlacement mp=new MachinePlacement();
                    // Space records a MachinePlacement in m_currentLevel.machines. It stores the
                    // cursor's current name, the selected machine type from m_machineList and the
                    // cursor position, then builds the placed object with the cursor as the source
                    // to copy from.
                    m_currentLevel.machines.Add(mp);
                    mp.machineName=m_editorCursor.name;
                    mp.machineType=m_machineList[m_selectedMachineIndex];
                    mp.position=m_editorCursor.transform.position ;
                    // The cursor is passed both as the original and for its name. The placed
                    // machine is therefore based on the preview instance as it stands after this
                    // frame's ticks, not on the prefab.
                    CreateMachineObjectFromOriginal(m_editorCursor,m_editorCursor.transform.position,mp,m_editorCursor.name);
                }
                // X removes the machine at the cursor position through RemoveMachine; the level's
                // machine list is left to that helper.
                if (Input.GetKeyDown(KeyCode.X))
                {
                    //delete machine from level
                    RemoveMachine(m_editorCursor.transform.position);
                }
            }
            else if (m_showPickupsPlacementMenu && (selectedOperation == 3))
            {

                // Pickup placement uses the same movement as block placement, including Shift half
                // steps and the 0 to 300 height range.
                Vector3 pos=m_editorCursor.transform.position;
                if (Input.GetKeyDown(KeyCode.LeftArrow))
                {
                    pos+=Vector3.left;
                    m_editorCursor.transform.position =pos;
                    m_selector.transform.position=pos;
                }
                if (Input.GetKeyDown(KeyCode.RightArrow))
                {
                    pos+=Vector3.right;
                    m_editorCursor.transform.position =pos;
                    m_selector.transform.position=pos;
                }
                if (Input.GetKeyDown(KeyCode.UpArrow))
                {
                    pos+=Vector3.forward;
                    m_editorCursor.transform.position =pos;
                    m_selector.transform.position=pos;
                }
                if (Input.GetKeyDown(KeyCode.DownArrow))
                {
                    pos+=Vector3.back;
                    m_editorCursor.transform.position =pos;
                    m_selector.transform.position=pos;
                }
                if (Input.GetKeyDown(KeyCode.A))
                {
                    if(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                    {	
                    	 pos+=Vector3.up*.5f;
                    }
                    else
                    {
                    	pos+=Vector3.up;
                    }
					if (pos.y > 300)
					{
						pos.y = 300;
					}
                    m_editorCursor.transform.position =pos;
                    m_selector.transform.position=pos;

                }
                if (Input.GetKeyDown(KeyCode.Z))
                {
                    if(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                    {	
                    	 pos+=Vector3.down*.5f;
                    }
                    else
                    {
                    	pos+=Vector3.down;
                    }
					if (pos.y < 0)
					{
						pos.y = 0;
					}
                    m_editorCursor.transform.position =pos;
                    m_selector.transform.position=pos;

                }

                if (Input.GetKeyDown(KeyCode.Comma))
                {
                    // Cycling pickups follows the block pattern over m_pickupList and
                    // EditorManager.pickups, wrapping at both ends. m_pickupList must not be
                    // empty.
                    m_selectedPickupIndex--;
                    if (m_selectedPickupIndex < 0)
                    {
                        m_selectedPickupIndex = m_pickupList.Length - 1;
                    }
                    UnityEngine.Object.DestroyObject(m_editorCursor);
                    m_editorCursor=GameObject.Instantiate(EditorManager.pickups[m_pickupList[m_selectedPickupIndex]]) as GameObject;
                    m_editorCursor.name=EditorManager.pickups [m_pickupList [m_selectedPickupIndex]].name;
                    m_editorCursor.transform.position =pos;
                    m_editorCursor.layer=LayerMask.NameToLayer("EditorObjects");
                    m_selector.transform.position=pos;
                    // The clone's Pickup component is disabled, so Unity sends that component no
                    // Update calls while it serves as the cursor. The clone must have a Pickup
                    // component for this line to succeed.
                    Pickup p=m_editorCursor.GetComponent<Pickup>();
                    p.enabled=false;
                    //ensure that this block is not static so it can be part of batch operations
                    m_editorCursor.isStatic=false;

                    LazyFollowBall lfb=m_editorCamera.GetComponent<LazyFollowBall>();
                    lfb.followTarget=m_editorCursor.transform;
                }
                if (Input.GetKeyDown(KeyCode.Period))
                {
                    m_selectedPickupIndex++;
                    if (m_selectedPickupIndex > m_pickupList.Length - 1)
                    {
                        m_selectedPickupIndex = 0;
                    }
                    UnityEngine.Object.DestroyObject(m_editorCursor);
                    m_editorCursor=GameObject.Instantiate(EditorManager.pickups[m_pickupList[m_selectedPickupIndex]]) as GameObject;
                    m_editorCursor.name=EditorManager.pickups [m_pickupList [m_selectedPickupIndex]].name;
                    m_editorCursor.transform.position =pos;
                    m_editorCursor.layer=LayerMask.NameToLayer("EditorObjects");
                    m_selector.transform.position=pos;
                    //ensure that this block is not static so it can be part of batch operations
                    m_editorCursor.isStatic=false;
                    Pickup p=m_editorCursor.GetComponent<Pickup>();
                    p.enabled=false;
                    LazyFollowBall lfb=m_editorCamera.GetComponent<LazyFollowBall>();
                    lfb.followTarget=m_editorCursor.transform;
                }

                if (Input.GetKeyDown(KeyCode.Space))
                {
                    // Space adds the selected pickup type at the cursor, and X asks RemovePickup
                    // to remove whatever is at that position.
                    AddPickup(m_pickupList[m_selectedPickupIndex], m_editorCursor.transform.position);
                }
                if (Input.GetKeyDown(KeyCode.X))
                {
                    RemovePickup(m_editorCursor.transform.position);
                }
            }
            else if (m_showPlatformBlocksEditMenu && (selectedOperation == 4))
            {
                                

                // m_platformBlocksShouldRender toggles once more than m_flickerInterval seconds
                // have passed since the last toggle. Example: with an interval of 0.25 and the
                // last toggle at 10.0, at time 10.3 the sum 10.25 is smaller, so it toggles and
                // the timer restarts at 10.3.
                if (m_lastTimeChangedPlatformBlocks + m_flickerInterval < Time.time)
                {
                    m_platformBlocksShouldRender = !m_platformBlocksShouldRender;
                    m_lastTimeChangedPlatformBlocks = Time.time;
                }
                // Every frame, every direct child of the selected moving platform is set active or
                // inactive to match the flag. This menu reads m_currentlySelectedMovingPlatform
                // without a null check, so it must be set while the menu is open.
                foreach (Transform t in m_currentlySelectedMovingPlatform.transform)
                {
                    t.gameObject.active = m_platformBlocksShouldRender;
                }
                
                // Cursor movement here matches block placement, including Shift half steps.
                Vector3 pos = m_editorCursor.transform.position;
                if (Input.GetKeyDown(KeyCode.LeftArrow))
                {
                    pos += Vector3.left;
                    m_editorCursor.transform.position = pos;
                    m_selector.transform.position=pos;
                }
                if (Input.GetKeyDown(KeyCode.RightArrow))
                {
                    pos += Vector3.right;
                    m_editorCursor.transform.position = pos;
                    m_selector.transform.position=pos;
                }
                if (Input.GetKeyDown(KeyCode.UpArrow))
                {
                    pos += Vector3.forward;
                    m_editorCursor.transform.position = pos;
                    m_selector.transform.position=pos;
                }
                if (Input.GetKeyDown(KeyCode.DownArrow))
                {
                    pos += Vector3.back;
                    m_editorCursor.transform.position = pos;
                    m_selector.transform.position=pos;
                }
                if (Input.GetKeyDown(KeyCode.A))
                {
                    if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                    {
                        pos += Vector3.up * .5f;
                    }
                    else
                    {
                        pos += Vector3.up;
                    }
                    if (pos.y > 300)
                    {
                        pos.y = 300;
                    }
                    m_editorCursor.transform.position = pos;
                    m_selector.transform.position=pos;

                }
                if (Input.GetKeyDown(KeyCode.Z))
                {
                    if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                    {
                        pos += Vector3.down * .5f;
                    }
                    else
                    {
                        pos += Vector3.down;
                    }
                    if (pos.y < 0)
                    {
                        pos.y = 0;
                    }
                    m_editorCursor.transform.position = pos;
                    m_selector.transform.position=pos;

                }

               

                if (Input.GetKeyDown(KeyCode.Space))
                {
                    // Space moves a block from the level into the selected platform under the
                    // moving platform's transform, and X moves one back out. The BigPop sample
                    // plays at volume 1 after every press; nothing here checks what the helper
                    // did.
                    MoveBlockFromLevelToPlatform(m_currentlySelectedPlatform,m_currentlySelectedMovingPlatform.transform);
					AudioManager.PlaySample ("BigPop", 1f);
                }
                if (Input.GetKeyDown(KeyCode.X))
                {
                    MoveBlockFromPlatformToLevel(m_currentlySelectedPlatform,m_currentlySelectedMovingPlatform.transform);
					AudioManager.PlaySample ("BigPop", 1f);
                }


				
				
            }

        else if (m_showStampEditMenu && (selectedOperation == 8))
        {



            // Stamp editing keeps its own flicker timer and flag, separate from the platform ones.
            // It applies them to the direct children of m_currentlySelectedStampParent, which must
            // be set while this menu is open.
            if (m_lastTimeChangedStampBlocks + m_flickerInterval < Time.time)
            {
                m_stampBlocksShouldRender = !m_stampBlocksShouldRender;
                m_lastTimeChangedStampBlocks = Time.time;
            }
            foreach (Transform t in m_currentlySelectedStampParent.transform)
            {
                t.gameObject.active = m_stampBlocksShouldRender;
            }

            // Cursor movement matches block placement, including Shift half steps and the 0 to 300
            // height range.
            Vector3 pos = m_editorCursor.transform.position;
            if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                pos += Vector3.left;
                m_editorCursor.transform.position = pos;
                m_selector.transform.position = pos;
            }
            if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                pos += Vector3.right;
                m_editorCursor.transform.position = pos;
                m_selector.transform.position = pos;
            }
            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                pos += Vector3.forward;
                m_editorCursor.transform.position = pos;
                m_selector.transform.position = pos;
            }
            if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                pos += Vector3.back;
                m_editorCursor.transform.position = pos;
                m_selector.transform.position = pos;
            }
            if (Input.GetKeyDown(KeyCode.A))
            {
                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    pos += Vector3.up * .5f;
                }
                else
                {
                    pos += Vector3.up;
                }
                if (pos.y > 300)
                {
                    pos.y = 300;
                }
                m_editorCursor.transform.position = pos;
                m_selector.transform.position = pos;

            }
            if (Input.GetKeyDown(KeyCode.Z))
            {
                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    pos += Vector3.down * .5f;
                }
                else
                {
                    pos += Vector3.down;
                }
                if (pos.y < 0)
                {
                    pos.y = 0;
                }
                m_editorCursor.transform.position = pos;
                m_selector.transform.position = pos;

            }



            if (Input.GetKeyDown(KeyCode.Space))
            {
                // Space calls AddBlockToStamp and X calls RemoveBlockFromStamp with the selected
                // stamp and its parent transform. Neither call is given the cursor position.
                // BigPop follows each press, called without the volume argument passed in the
                // platform menu.
                AddBlockToStamp(m_currentlySelectedStamp, m_currentlySelectedStampParent.transform);
                AudioManager.PlaySample("BigPop");
            }
            if (Input.GetKeyDown(KeyCode.X))
            {
                RemoveBlockFromStamp(m_currentlySelectedStamp, m_currentlySelectedStampParent.transform);
                AudioManager.PlaySample("BigPop");
            }



        }
        else if (m_showPlatformPointsEditMenu && (selectedOperation == 4))
            {
                
         
                // Platform point editing shares the platform flicker timer and flag with the block
                // edit menu. This branch is reached only when m_showPlatformBlocksEditMenu is
                // false, because that check with the same operation 4 comes earlier in the chain.
                if (m_lastTimeChangedPlatformBlocks + m_flickerInterval < Time.time)
                {
                    m_platformBlocksShouldRender = !m_platformBlocksShouldRender;
                    m_lastTimeChangedPlatformBlocks = Time.time;
                }
                foreach (Transform t in m_currentlySelectedMovingPlatform.transform)
                {
                    t.gameObject.active = m_platformBlocksShouldRender;
                }
                
                
                // Movement matches block placement, with Shift half steps on A and Z.
                Vector3 pos = m_editorCursor.transform.position;
                if (Input.GetKeyDown(KeyCode.LeftArrow))
                {
                    pos += Vector3.left;
                    m_editorCursor.transform.position = pos;
                    m_selector.transform.position=pos;
                }
                if (Input.GetKeyDown(KeyCode.RightArrow))
                {
                    pos += Vector3.right;
                    m_editorCursor.transform.position = pos;
                    m_selector.transform.position=pos;
                }
                if (Input.GetKeyDown(KeyCode.UpArrow))
                {
                    pos += Vector3.forward;
                    m_editorCursor.transform.position = pos;
                    m_selector.transform.position=pos;
                }
                if (Input.GetKeyDown(KeyCode.DownArrow))
                {
                    pos += Vector3.back;
                    m_editorCursor.transform.position = pos;
                    m_selector.transform.position=pos;
                }
                if (Input.GetKeyDown(KeyCode.A))
                {
                    if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                    {
                        pos += Vector3.up * .5f;
                    }
                    else
                    {
                        pos += Vector3.up;
                    }
                    if (pos.y > 300)
                    {
                        pos.y = 300;
                    }
                    m_editorCursor.transform.position = pos;
                    m_selector.transform.position=pos;

                }
                if (Input.GetKeyDown(KeyCode.Z))
                {
                    if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                    {
                        pos += Vector3.down * .5f;
                    }
                    else
                    {
                        pos += Vector3.down;
                    }
                    if (pos.y < 0)
                    {
                        pos.y = 0;
                    }
                    m_editorCursor.transform.position = pos;
                    m_selector.transform.position=pos;

                }

               

                if (Input.GetKeyDown(KeyCode.Space))
                {
                    // Space adds and X removes a platform point, given the selected platform, its
                    // point parent and the moving platform's transform; the cursor position is not
                    // passed.
                    AddPointToPlatform(m_currentlySelectedPlatform,m_currentlySelectedPlatformPointParent.transform,m_currentlySelectedMovingPlatform.transform);
                }
                if (Input.GetKeyDown(KeyCode.X))
                {
                    RemovePointFromPlatform(m_currentlySelectedPlatform,m_currentlySelectedPlatformPointParent.transform,m_currentlySelectedMovingPlatform.transform);
                }


				
				
            }
            else if (m_showPlatformPlacementMenu && (selectedOperation == 4))
            {//placing platforms

                //check to see if there is a platform being edited and if so, flicker it to show the editor which platform is being edited
                if (m_currentlySelectedPlatform != null)
                {
                    // When placing platforms, the flicker runs only when a platform is selected,
                    // unlike the edit menus above that assume one.
                    if (m_lastTimeChangedPlatformBlocks + m_flickerInterval < Time.time)
                    {
                        m_platformBlocksShouldRender = !m_platformBlocksShouldRender;
                        m_lastTimeChangedPlatformBlocks = Time.time;
                    }
                    foreach (Transform t in m_currentlySelectedMovingPlatform.transform)
                    {
                        t.gameObject.active = m_platformBlocksShouldRender;
                    }
                }
                // From here on, the chain's menus move the cursor in whole units only; A and Z
                // ignore Shift.
                Vector3 pos = m_editorCursor.transform.position;
                if (Input.GetKeyDown(KeyCode.LeftArrow))
                {
                    pos += Vector3.left;
                    m_editorCursor.transform.position = pos;
                    m_selector.transform.position=pos;
                }
                if (Input.GetKeyDown(KeyCode.RightArrow))
                {
                    pos += Vector3.right;
                    m_editorCursor.transform.position = pos;
                    m_selector.transform.position=pos;
                }
                if (Input.GetKeyDown(KeyCode.UpArrow))
                {
                    pos += Vector3.forward;
                    m_editorCursor.transform.position = pos;
                    m_selector.transform.position=pos;
                }
                if (Input.GetKeyDown(KeyCode.DownArrow))
                {
                    pos += Vector3.back;
                    m_editorCursor.transform.position = pos;
                    m_selector.transform.position=pos;
                }
                if (Input.GetKeyDown(KeyCode.A))
                {
                    // The upward cap of 300 and the floor of 0 on Z below match the other menus.
                    // This branch handles movement only; no key places anything here.
                    pos += Vector3.up;
                    if (pos.y > 300)
                    {
                        pos.y = 300;
                    }
                    m_editorCursor.transform.position = pos;
                    m_selector.transform.position=pos;

                }
                if (Input.GetKeyDown(KeyCode.Z))
                {

                    pos += Vector3.down;
                    if (pos.y < 0)
                    {
                        pos.y = 0;
                    }
                    m_editorCursor.transform.position = pos;
                    m_selector.transform.position=pos;

                }


            }
            else if (m_showSetPlatformLocationMenu && (selectedOperation == 4))
            {

                //check to see if there is a platform being edited and if so, flicker it to show the editor which platform is being edited
                if (m_currentlySelectedPlatform != null)
                {
                    // The set-platform-location menu flickers the selected platform just as
                    // platform placement does. It also has movement only and no action key in this
                    // method.
                    if (m_lastTimeChangedPlatformBlocks + m_flickerInterval < Time.time)
                    {
                        m_platformBlocksShouldRender = !m_platformBlocksShouldRender;
                        m_lastTimeChangedPlatformBlocks = Time.time;
                    }
                    foreach (Transform t in m_currentlySelectedMovingPlatform.transform)
                    {
                        t.gameObject.active = m_platformBlocksShouldRender;
                    }
                }
                Vector3 pos = m_editorCursor.transform.position;
                if (Input.GetKeyDown(KeyCode.LeftArrow))
                {
                    pos += Vector3.left;
                    m_editorCursor.transform.position = pos;
                    m_selector.transform.position=pos;
                }
                if (Input.GetKeyDown(KeyCode.RightArrow))
                {
                    pos += Vector3.right;
                    m_editorCursor.transform.position = pos;
                    m_selector.transform.position=pos;
                }
                if (Input.GetKeyDown(KeyCode.UpArrow))
                {
                    pos += Vector3.forward;
                    m_editorCursor.transform.position = pos;
                    m_selector.transform.position=pos;
                }
                if (Input.GetKeyDown(KeyCode.DownArrow))
                {
                    pos += Vector3.back;
                    m_editorCursor.transform.position = pos;
                    m_selector.transform.position=pos;
                }
                if (Input.GetKeyDown(KeyCode.A))
                {
                    pos += Vector3.up;
                    if (pos.y > 300)
                    {
                        pos.y = 300;
                    }
                    m_editorCursor.transform.position = pos;
                    m_selector.transform.position=pos;

                }
                if (Input.GetKeyDown(KeyCode.Z))
                {

                    pos += Vector3.down;
                    if (pos.y < 0)
                    {
                        pos.y = 0;
                    }
                    m_editorCursor.transform.position = pos;
                    m_selector.transform.position=pos;

                }


            }
            else if (m_showPortalSetPointALocationAndRotationMenu && (selectedOperation == 6))
            {//editing portal A point location and rotation

                // Editing portal point A moves the cursor in whole units, as in platform
                // placement.
                Vector3 pos = m_editorCursor.transform.position;
                if (Input.GetKeyDown(KeyCode.LeftArrow))
                {
                    pos += Vector3.left;
                    m_editorCursor.transform.position = pos;
                    m_selector.transform.position = pos;
                }
                if (Input.GetKeyDown(KeyCode.RightArrow))
                {
                    pos += Vector3.right;
                    m_editorCursor.transform.position = pos;
                    m_selector.transform.position = pos;
                }
                if (Input.GetKeyDown(KeyCode.UpArrow))
                {
                    pos += Vector3.forward;
                    m_editorCursor.transform.position = pos;
                    m_selector.transform.position = pos;
                }
                if (Input.GetKeyDown(KeyCode.DownArrow))
                {
                    pos += Vector3.back;
                    m_editorCursor.transform.position = pos;
                    m_selector.transform.position = pos;
                }
                if (Input.GetKeyDown(KeyCode.A))
                {
                    pos += Vector3.up;
                    if (pos.y > 300)
                    {
                        pos.y = 300;
                    }
                    m_editorCursor.transform.position = pos;
                    m_selector.transform.position = pos;

                }
                if (Input.GetKeyDown(KeyCode.Z))
                {

                    pos += Vector3.down;
                    if (pos.y < 0)
                    {
                        pos.y = 0;
                    }
                    m_editorCursor.transform.position = pos;
                    m_selector.transform.position = pos;

                }

                if (Input.GetKeyDown(KeyCode.Space))
                {
                    // Space copies the cursor position onto the point-A marker and stores the same
                    // value in the portal's positionA, so the marker and the saved data agree.
                    m_currentlySelectedPortalPointA.transform.position = m_editorCursor.transform.position;
                    m_currentlySelectedPortal.positionA = m_currentlySelectedPortalPointA.transform.position;
                }

                if (Input.GetKeyDown(KeyCode.M))
                {
                    // Each M press adds a quarter turn to the stored yaw count, which runs 1 to 4 (4
                    // is not wrapped to 0), and the end marker is turned from the stored counts as
                    // LoadLevel turns it.
                    Quaternion q = m_currentlySelectedPortalPointA.transform.rotation;
                    // Example: with rotationAX at 1 and rotationAY going from 2 to 3, the Euler
                    // angles become (90, 270, 0). The angles read into q are overwritten entirely
                    // by this assignment.
                    m_currentlySelectedPortal.rotationAY = m_currentlySelectedPortal.rotationAY % 4 + 1;
                    Vector3 v = new Vector3(90f * m_currentlySelectedPortal.rotationAX, 90f * m_currentlySelectedPortal.rotationAY, 0f);

                    q.eulerAngles = v;
                    m_currentlySelectedPortalPointA.transform.rotation = q;
                }

                if (Input.GetKeyDown(KeyCode.N))
                {
                    Quaternion q = m_currentlySelectedPortalPointA.transform.rotation;
                    // N does the same for pitch. Unity re-expresses eulerAngles once x passes 90,
                    // so no angle is read back.
                    m_currentlySelectedPortal.rotationAX = m_currentlySelectedPortal.rotationAX % 4 + 1;
                    // Example: rotationAX going from 3 to 4 gives a pitch of 360 degrees, which
                    // Unity applies as the same orientation as 0, with the yaw still taken from
                    // rotationAY.
                    Vector3 v = new Vector3(90f * m_currentlySelectedPortal.rotationAX, 90f * m_currentlySelectedPortal.rotationAY, 0f);
                    q.eulerAngles = v;
                    m_currentlySelectedPortalPointA.transform.rotation = q;
                }




            }
            else if (m_showPortalSetPointBLocationAndRotationMenu && (selectedOperation == 6))
            {//setting portal B location and rotation
                // Portal point B mirrors point A, using the B marker and the positionB, rotationBX
                // and rotationBY fields.
                Vector3 pos = m_editorCursor.transform.position;
                if (Input.GetKeyDown(KeyCode.LeftArrow))
                {
                    pos += Vector3.left;
                    m_editorCursor.transform.position = pos;
                    m_selector.transform.position = pos;
                }
                if (Input.GetKeyDown(KeyCode.RightArrow))
                {
                    pos += Vector3.right;
                    m_editorCursor.transform.position = pos;
                    m_selector.transform.position = pos;
                }
                if (Input.GetKeyDown(KeyCode.UpArrow))
                {
                    pos += Vector3.forward;
                    m_editorCursor.transform.position = pos;
                    m_selector.transform.position = pos;
                }
                if (Input.GetKeyDown(KeyCode.DownArrow))
                {
                    pos += Vector3.back;
                    m_editorCursor.transform.position = pos;
                    m_selector.transform.position = pos;
                }
                if (Input.GetKeyDown(KeyCode.A))
                {
                    pos += Vector3.up;
                    if (pos.y > 300)
                    {
                        pos.y = 300;
                    }
                    m_editorCursor.transform.position = pos;
                    m_selector.transform.position = pos;

                }
                if (Input.GetKeyDown(KeyCode.Z))
                {

                    pos += Vector3.down;
                    if (pos.y < 0)
                    {
                        pos.y = 0;
                    }
                    m_editorCursor.transform.position = pos;
                    m_selector.transform.position = pos;

                }

                if (Input.GetKeyDown(KeyCode.Space))
                {
                    // Space sets both the point-B marker and positionB from the cursor, keeping
                    // them in step as for A.
                    m_currentlySelectedPortalPointB.transform.position = m_editorCursor.transform.position;
                    m_currentlySelectedPortal.positionB = m_currentlySelectedPortalPointB.transform.position;
                }

                if (Input.GetKeyDown(KeyCode.M))
                {
                    Quaternion q = m_currentlySelectedPortalPointB.transform.rotation;
                    // The yaw count cycles as for A. Example: rotationBY 2 becomes 3, and with
                    // rotationBX at 1 the marker turns to (90, 270, 0).
                    m_currentlySelectedPortal.rotationBY = m_currentlySelectedPortal.rotationBY % 4 + 1;
                    Vector3 v = new Vector3(90f * m_currentlySelectedPortal.rotationBX, 90f * m_currentlySelectedPortal.rotationBY, 0f);
                    q.eulerAngles = v;
                    m_currentlySelectedPortalPointB.transform.rotation = q;
                }

                if (Input.GetKeyDown(KeyCode.N))
                {
                    Quaternion q = m_currentlySelectedPortalPointB.transform.rotation;
                    // The pitch count for B cycles the same way: 4 returns to 1, which gives 90
                    // degrees.
                    m_currentlySelectedPortal.rotationBX = m_currentlySelectedPortal.rotationBX % 4 + 1;
                    Vector3 v = new Vector3(90f * m_currentlySelectedPortal.rotationBX, 90f * m_currentlySelectedPortal.rotationBY, 0f);
                    q.eulerAngles = v;
                    m_currentlySelectedPortalPointB.transform.rotation = q;
                }



            }
            else
            {
                // The default branch runs when no menu branch matched. It flickers the platform
                // only if both a platform and its moving platform are selected, then allows
                // whole-unit cursor movement.
                if (m_currentlySelectedPlatform != null && m_currentlySelectedMovingPlatform != null)
                {
                    if (m_lastTimeChangedPlatformBlocks + m_flickerInterval < Time.time)
                    {
                        m_platformBlocksShouldRender = !m_platformBlocksShouldRender;
                        m_lastTimeChangedPlatformBlocks = Time.time;
                    }
                    foreach (Transform t in m_currentlySelectedMovingPlatform.transform)
                    {
                        t.gameObject.active = m_platformBlocksShouldRender;
                    }
                }
                Vector3 pos = m_editorCursor.transform.position;
                if (Input.GetKeyDown(KeyCode.LeftArrow))
                {
                    pos += Vector3.left;
                    m_editorCursor.transform.position = pos;
                    m_selector.transform.position=pos;
                }
                if (Input.GetKeyDown(KeyCode.RightArrow))
                {
                    pos += Vector3.right;
                    m_editorCursor.transform.position = pos;
                    m_selector.transform.position=pos;
                }
                if (Input.GetKeyDown(KeyCode.UpArrow))
                {
                    pos += Vector3.forward;
                    m_editorCursor.transform.position = pos;
                    m_selector.transform.position=pos;
                }
                if (Input.GetKeyDown(KeyCode.DownArrow))
                {
                    pos += Vector3.back;
                    m_editorCursor.transform.position = pos;
                    m_selector.transform.position=pos;
                }
                if (Input.GetKeyDown(KeyCode.A))
                {
                    // The same 0 to 300 height range as the menus above, with no half steps.
                    pos += Vector3.up;
                    if (pos.y > 300)
                    {
                        pos.y = 300;
                    }
                    m_editorCursor.transform.position = pos;
                    m_selector.transform.position=pos;

                }
                if (Input.GetKeyDown(KeyCode.Z))
                {

                    pos += Vector3.down;
                    if (pos.y < 0)
                    {
                        pos.y = 0;
                    }
                    m_editorCursor.transform.position = pos;
                    m_selector.transform.position=pos;

                }

                // In the user stamp placement window, Space applies the selected stamp at the
                // cursor and X deletes the level blocks it covers there.
                if (m_showStampPlacementMenu && (selectedOperation == 8) && m_currentlySelectedStamp != null)
                {
                    if (Input.GetKeyDown(KeyCode.Space))
                    {
                        // ApplyStamp's second argument selects delete mode: false for Space and
                        // true for X. Both use the selected stamp, which the enclosing check
                        // requires to be non-null.
                        ApplyStamp(m_currentlySelectedStamp, false);
                    }
                    if (Input.GetKeyDown(KeyCode.X))
                    {
                        ApplyStamp(m_currentlySelectedStamp, true);
                    }
                }
            }

            // Zoom is continuous while the key is held and scales with frame time, 10 orthographic
            // units per second. The selector camera copies the same size so the two views stay
            // lined up. Zooming in stops at a size of 1.
            if (Input.GetKey(KeyCode.Minus))
            {
                // Zooming out has no upper limit.
                m_editorCamera.orthographicSize += 10f * Time.deltaTime;
                m_selectorCamera.orthographicSize = m_editorCamera.orthographicSize;
            }
            if (Input.GetKey(KeyCode.Equals))
            {
                // Example: at size 1.05, holding Equals through a 0.02 second frame gives 0.85,
                // which is raised to 1.
                m_editorCamera.orthographicSize = Mathf.Max(m_editorCamera.orthographicSize - 10f * Time.deltaTime, 1f);
                m_selectorCamera.orthographicSize = m_editorCamera.orthographicSize;
            }

            if (Input.GetKeyDown("escape"))
            {
                // Escape loads the "Frontend" scene. This key is read only in edit mode, because
                // the play-mode path skips this whole block.
                Application.LoadLevel("Frontend");
            }

            // A right click snaps the cursor and selector to the object under the mouse. The
            // screen point is converted at depth 1 in front of Camera.main.
            if (Input.GetMouseButtonDown(1))
			{
				Vector2 mousePos = Input.mousePosition;
				Vector3 mousePoint = Camera.main.ScreenToWorldPoint(new Vector3(mousePos.x, mousePos.y, 1f));
				// The converted world point is written to the console on each right click.
				Debug.Log(mousePoint);
				RaycastHit info;
				
				// The ray starts 1000 units behind that point along the camera's forward direction
				// and has no length limit, so objects between the camera and the point are hit as
				// well. The return value is ignored; on a miss info keeps its default, its
				// transform is null and the check below skips the snap.
				Physics.Raycast(mousePoint-Camera.main.transform.forward*1000, Camera.main.transform.forward, out info);
				// Did we hit anything?
				if (info.transform != null)
				{
					// RaycastHit.transform is the hit collider's Rigidbody transform if it has
					// one, otherwise the collider's. The cursor moves to that object's position,
					// not to the exact hit point.
					GameObject go = info.transform.gameObject;
					{
                        m_editorCursor.transform.position = go.transform.position;
                        m_selector.transform.position=go.transform.position;

					}
				}
				
				
			}

            // The audio manager is ticked here, once per edit-mode frame; in play mode this method
            // does not call it.
            AudioManager.Update();

            //move a marker to the floor when showing editor cursor so it's easier to see where it is
            if (m_editorCursor != null)
            {
                // This object must have a LineRenderer; it is looked up every frame.
                LineRenderer lr = GetComponent<LineRenderer>();
                RaycastHit hit;

            	// The ray starts one unit below the cursor and reaches 20 units further, so a
            	// floor is found only within 21 units under the cursor's centre. Example: a cursor
            	// at y 10 over a floor at 0 casts from y 9 and hits at distance 9.
            	if (Physics.Raycast(m_editorCursor.transform.position + Vector3.down, Vector3.down, out hit, 20))
                {
                    // On a hit, the marker and its children are shown and a line is drawn from the
                    // cursor down to the hit point.
                    RecursiveActive(m_floorIndicator.transform, true);
                    lr.enabled = true;
                    lr.SetPosition(0, m_editorCursor.transform.position);
                    lr.SetPosition(1, hit.point);
                    //move floor marker under editorCursor
                    Vector3 xpos = hit.point;
                    xpos.y += .3f; //so floor marker is just above floor so it doesn't flicker with playing where can't tell which is on top
                    m_floorIndicator.transform.position = xpos;
                }
                else
                {
                    // With no floor in range, both the line and the marker are hidden.
                    lr.enabled = false;
                    RecursiveActive(m_floorIndicator.transform, false);
                }
            }

        }

    }

}
