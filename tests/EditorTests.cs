/*
 * These xUnit tests drive the level editor the way a player would, by clicking labelled buttons,
 * pressing keys and stepping frames, and then check two things: the level data read through the
 * editor's current level, and the scene objects built from it under the "Level", "LevelRB",
 * "Pickups" and "Machines" parents. Most tests start with OpenEditor. The sharing test goes
 * through the front end with a test server and a login instead. Keys move a cursor and act at its
 * cell, so each expected position comes from counting arrow and A/Z presses from the origin. The
 * last test skips the UI and round-trips level and stamp files through GameManager's save and load
 * calls.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using Xunit;

public class EditorTests : EngineTest
{
    /// <summary>
    /// The editor singleton is read on every access, so after New or Open this returns the
    /// replacement level, not one captured earlier.
    /// </summary>
    private static Level Lvl { get { return LevelEditor.instance.currentLevel; } }

    private static void LogIn(string user)
    {
        // The frame waits give the front end time to settle before the first click, and give the
        // account step time before the caller checks the online flag.
        Engine.LoadScene("Frontend");
        Frames(30);
        Click("Online");
        Engine.Type("User Name:", user);
        Engine.Type("Password:", "secret");
        Click("Create Account");
        Frames(2);
    }

    private static void OpenEditor()
    {
        Engine.LoadScene("LevelEditor");
        // OK dismisses the dialog the editor scene opens with, so the caller's next click reaches
        // the editor menu.
        Click("OK");
    }

    private static void Keys(params KeyCode[] keys)
    {
        // Keys are pressed in the order given, and order matters because most of them move the
        // cursor or act at the cell it is on.
        foreach (KeyCode key in keys)
        {
            Key(key);
        }
    }

    /// <summary>A file that the editor saved, found by its own name.</summary>
    private static string SavedFile(string name)
    {
        // The search covers the whole data folder tree, so callers need not know which subfolder a
        // save goes to. SingleOrDefault gives null when no file matches and throws when more than
        // one folder holds a file of that name.
        return Directory.GetFiles(Engine.DataPath, name, SearchOption.AllDirectories).SingleOrDefault();
    }

    private static Transform Under(string parent)
    {
        // GameObject.Find returns null for a missing name, so this throws instead of yielding an
        // empty parent.
        return GameObject.Find(parent).transform;
    }

    [Fact]
    public void SharingAsksForTheLoginOfflineAndUploadsOnline()
    {
        // The entitlement is granted before the front end loads, so that scene starts with it in
        // place.
        OuyaSDK.GrantForTest("MW1_UnlockPremiumLevelsAndEditor");
        Engine.LoadScene("Frontend");
        Frames(30);
        Click("Level Editor");
        // Quit from the editor's opening dialog must lead back to the front end, which the
        // scene-name check confirms.
        Click("Quit");
        Frames(30);
        Assert.Equal("Frontend", Application.loadedLevelName);
        Click("Level Editor");
        Click("OK");
        // While offline, Share only shows a login notice, and Close returns to the menu with Share
        // still offered.
        Click("Share...");
        Assert.True(Shows("== Need On-Line Login =="));
        Click("Close");
        Assert.True(Shows("[Share...]"));

        // The second half repeats the share online: a test server is started, an account is logged
        // in, and the editor is entered again from the front end.
        StartServer();
        LogIn("maker");
        Assert.True(GameManager.mwOnline);
        Click("Level Editor");
        Assert.Equal("LevelEditor", Application.loadedLevelName);
        Click("OK");
        Click("Set Level Details...");
        Type("Level Name:", "Shared");
        Click("Close");
        Click("Share...");
        Frames(2);
        Assert.True(Shows("== Agreement =="));
        Click("This is AWESOME. I accept!");
        Assert.True(Shows("[Upload Now]"));
        Click("Upload Now");
        Frames(2);
        // After a finished upload the button stays on screen but is disabled.
        Assert.True(Shows("[Level uploaded] (disabled)"));
        Click("Close");
        Assert.True(Shows("[Share...]"));
    }

    [Fact]
    public void BlocksAreAddedTurnedRetypedMadeRigidAndRemoved()
    {
        OpenEditor();
        Click("Blocks");
        // Two Space presses at the origin still leave one block, because a second placement in an
        // occupied cell adds nothing.
        Keys(KeyCode.Space, KeyCode.Space);
        Assert.Single(Lvl.blocks);
        Assert.Equal(1, Under("Level").childCount);

        // Right moves the cursor to x=1. The other keys set the block type and turn it, ending at
        // CubeGrass with orientation 1, which the scene shows as 90 degrees about y.
        Keys(KeyCode.RightArrow, KeyCode.M, KeyCode.M, KeyCode.N, KeyCode.Period);
        Assert.True(Shows("Selected block: CubeGrass"));
        Assert.True(Shows("Cursor( (1.0, 0.0, 0.0) )"));
        Key(KeyCode.Space);
        Block block = Lvl.blocks[1];
        Assert.Equal(("CubeGrass", new Vector3(1, 0, 0), 1), (block.blockName, block.position, block.orientation));
        Assert.Equal(90f, Under("Level").GetChild(1).rotation.eulerAngles.y, 3);

        // R toggles rigid body on the block at the cursor. Its object moves out from under Level
        // into LevelRB with a Rigidbody, so Level keeps only the origin block. A second R reverses
        // both steps.
        Key(KeyCode.R);
        Assert.True(block.isRigidBody);
        Transform rigid = Under("LevelRB").GetChild(0);
        Assert.Equal(("CubeGrass", new Vector3(1, 0, 0)), (rigid.name, rigid.position));
        Assert.NotNull(rigid.GetComponent<Rigidbody>());
        Assert.Equal(1, Under("Level").childCount);
        Key(KeyCode.R);
        Assert.False(block.isRigidBody);
        Assert.Equal(0, Under("LevelRB").childCount);
        Assert.Null(Under("Level").GetChild(1).GetComponent<Rigidbody>());

        // X deletes the block at the cursor (x=1) from the data and the scene, leaving only the
        // origin block.
        Key(KeyCode.X);
        Assert.Equal(new[] { Vector3.zero }, Lvl.blocks.Select(b => b.position));
        Assert.Equal(1, Under("Level").childCount);
        // Back at the origin, the block is made rigid before X, which checks that deletion also
        // clears the LevelRB parent.
        Keys(KeyCode.LeftArrow, KeyCode.R, KeyCode.X);
        Assert.Empty(Lvl.blocks);
        Assert.Equal(0, Under("LevelRB").childCount);
    }

    [Fact]
    public void PickupsAreAddedOncePerCellAndRemoved()
    {
        OpenEditor();
        Click("Pick Ups");
        // A raises the cursor one cell, so the pickup lands at (0,1,0). The second Space in the
        // same cell adds no second pickup.
        Keys(KeyCode.Period, KeyCode.A, KeyCode.Space, KeyCode.Space);
        Assert.Equal("GreenDiamond", Lvl.pickups.Single().pickupName);
        Assert.Equal(new Vector3(0, 1, 0), Under("Pickups").GetChild(0).position);
        Key(KeyCode.X);
        Assert.Empty(Lvl.pickups);
        Assert.Equal(0, Under("Pickups").childCount);
    }

    [Fact]
    public void PlatformsAreMadeNamedPlacedFilledGivenPointsAndDeleted()
    {
        OpenEditor();
        Click("Blocks");
        // A level block is placed at the origin first, so later steps can show blocks passing
        // between the level and the platform.
        Key(KeyCode.Space);
        Click("Platforms");
        Click("New...");
        Click("Close");
        // The second platform gets "NewPlatform0" because the default name is already taken.
        Click("New...");
        Assert.True(Shows("== Platform Details =="));
        Assert.Equal(new[] { "NewPlatform", "NewPlatform0" }, Lvl.platforms.Select(p => p.platformName));
        Platform platform = Lvl.platforms[1];
        Engine.Type("Platform Name:", "Lift");
        Type("Speed:", "2.5");
        Assert.Equal(("Lift", 2.5f), (platform.platformName, platform.speed));
        // The object is found by its new name, which shows that renaming also renames the scene
        // object and that the speed reaches its MovingPlatform.
        MovingPlatform mover = GameObject.Find("Lift").GetComponentInChildren<MovingPlatform>();
        Assert.Equal(2.5f, mover.speed);

        Click("Set platform location...");
        // One Up step moves the location cursor to (0,0,1).
        Key(KeyCode.UpArrow);
        Click("Confirm");
        Assert.Equal(new Vector3(0, 0, 1), platform.position);
        Assert.Equal(platform.position, GameObject.Find("Lift").transform.position);

        Click("Edit platform blocks...");
        // Down brings the cursor back to the origin cell. Space there moves the level block into
        // the platform: it leaves Lvl.blocks and Level, and it becomes a platform block at the
        // origin.
        Keys(KeyCode.DownArrow, KeyCode.Space);
        Assert.Empty(Lvl.blocks);
        Assert.Equal(Vector3.zero, platform.platformBlocks.Single().position);
        Assert.Equal(0, Under("Level").childCount);
        Assert.Equal(Vector3.zero, mover.transform.GetChild(0).position);
        Click("Done");
        Click("Close");
        Click("Blocks");
        // In block mode, placing, deleting and toggling rigid at the cell the platform block uses
        // leave no level block and no object under either parent.
        Keys(KeyCode.Space, KeyCode.X, KeyCode.R);
        Assert.Empty(Lvl.blocks);
        Assert.Equal(0, Under("Level").childCount + Under("LevelRB").childCount);
        Click("Platforms");
        Click("Lift");
        Click("Edit...");
        Click("Edit platform blocks...");
        // X in platform-block mode hands the block back to the level, both in the data and as an
        // object under Level.
        Keys(KeyCode.DownArrow, KeyCode.X);
        Assert.Empty(platform.platformBlocks);
        Assert.Single(Lvl.blocks);
        Assert.Equal(1, Under("Level").childCount);
        Click("Done");

        Click("Set travel points...");
        // Points are added at the origin and at (1,0,0). The third Space lands on an existing
        // point and adds no duplicate, so the mover has two points.
        Keys(KeyCode.Space, KeyCode.RightArrow, KeyCode.Space, KeyCode.Space);
        Assert.Equal(new[] { Vector3.zero, Vector3.right }, platform.platformPoints);
        Assert.Equal(2, mover.points.Length);
        // X removes the point at the cursor (1,0,0), leaving the origin point in the data and in
        // the mover.
        Key(KeyCode.X);
        Assert.Equal(new[] { Vector3.zero }, platform.platformPoints);
        Assert.Equal(Vector3.zero, mover.points.Single().position);
        Click("Done");
        Click("Close");
        Assert.True(Shows("Selected Platform: Lift"));
        // Delete removes the selected platform, Lift, and its object, and leaves NewPlatform
        // untouched.
        Click("Delete...");
        Assert.Equal("NewPlatform", Lvl.platforms.Single().platformName);
        Assert.Null(GameObject.Find("Lift"));
    }

    [Fact]
    public void MachinesAreAddedRetypedSetUpWithTheirKeysAndDeleted()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        // German culture uses a comma as the decimal separator. The settings strings must still
        // read "1.1" and "0.9", and commas must still separate the settings.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        OpenEditor();
        Click("Machines");
        Assert.True(Shows("| Selected machine: RevolvingDoor |"));
        // B adjusts the door before it is placed, and the stored setting ends as
        // rotationSpeed=1.1.
        Keys(KeyCode.B, KeyCode.Space);
        Keys(KeyCode.Period, KeyCode.RightArrow, KeyCode.V, KeyCode.Space);
        Assert.True(Shows("| Selected machine: SawBlade |"));
        Assert.True(Shows("| H / J  |"));
        // The two J presses on the treadmill end with length 3, both in the settings string and in
        // the placed component.
        Keys(KeyCode.Period, KeyCode.RightArrow, KeyCode.J, KeyCode.J, KeyCode.Space);
        Assert.Equal(new[] { "RevolvingDoor", "SawBlade", "TreadmillController" }, Lvl.machines.Select(m => m.machineType));
        Assert.Equal("rotationSpeed=1.1", Lvl.machines[0].settings);
        Assert.StartsWith("sawMovementSpeed=0.9,", Lvl.machines[1].settings);
        Assert.Contains("treadmillLength=3", Lvl.machines[2].settings);
        Assert.Equal(3, Under("Machines").GetChild(2).GetComponent<TreadmillController>().treadmillLength);
        // The previous culture is put back before the remaining steps.
        CultureInfo.CurrentCulture = culture;

        // The cursor is still at x=2, so X removes the treadmill and leaves the door at the origin
        // and the saw at x=1.
        Key(KeyCode.X);
        Assert.Equal(new[] { Vector3.zero, Vector3.right }, Lvl.machines.Select(m => m.position));
        Assert.Equal(2, Under("Machines").childCount);
    }

    [Fact]
    public void PortalsAreMadeGivenBothEndsAndDeleted()
    {
        OpenEditor();
        Click("Portals");
        Click("New...");
        Assert.True(Shows("== Portal Edit =="));
        Portal portal = Lvl.portals.Single();
        Assert.Equal("NewPortal", portal.portalName);
        Click("Set point A location and rotation...");
        // Two Right steps put end A at (2,0,0). One M turns it to rotationAY 1, which shows as 90
        // degrees about y.
        Keys(KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.Space, KeyCode.M);
        Click("Done");
        Click("Set point B location and rotation...");
        // Up moves end B to (2,0,1). Three N presses give rotationBX 3, which shows as 270 degrees
        // about x.
        Keys(KeyCode.UpArrow, KeyCode.Space, KeyCode.N, KeyCode.N, KeyCode.N);
        Click("Done");
        Assert.Equal((new Vector3(2, 0, 0), 1, new Vector3(2, 0, 1), 3), (portal.positionA, portal.rotationAY, portal.positionB, portal.rotationBX));
        PortalParent ends = Find<PortalParent>("NewPortal");
        Assert.Equal(portal.positionB, ends.pointB.transform.position);
        // The angle between the two quaternions is compared instead of Euler values, because one
        // rotation can read back as different Euler triples.
        Assert.True(Quaternion.Angle(Quaternion.Euler(270, 0, 0), ends.pointB.transform.rotation) < 1);
        Assert.Equal(90f, ends.pointA.transform.rotation.eulerAngles.y, 3);

        Click("Close");
        Click("Delete...");
        Assert.Empty(Lvl.portals);
        Assert.Null(GameObject.Find("NewPortal"));
    }

    [Fact]
    public void LevelSetupAndDetailsAreStoredInTheLevel()
    {
        OpenEditor();
        Click("Level Setup");
        Click("Set Start Position...");
        // Right then A gives (1,1,0): A raises the cursor one unit in y.
        Keys(KeyCode.RightArrow, KeyCode.A);
        Click("Confirm");
        Assert.Equal(new Vector3(1, 1, 0), Lvl.startPosition);
        Click("Set Finish Position...");
        Keys(KeyCode.UpArrow, KeyCode.UpArrow);
        Click("Confirm");
        Assert.True(Shows("== Size End Area =="));
        // The arrows and A presses in the size step end at an end area of (2,1,1).
        Keys(KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.LeftArrow, KeyCode.A, KeyCode.UpArrow);
        Click("Confirm");
        Assert.Equal((new Vector3(0, 0, 2), new Vector3(2, 1, 1)), (Lvl.endPosition, Lvl.endSize));
        Click("Set Ball Out Height...");
        // Three raises and one lower leave the ball-out height at 2.
        Keys(KeyCode.A, KeyCode.A, KeyCode.A, KeyCode.Z);
        Click("Confirm");
        Assert.Equal(2f, Lvl.ballOutHeight);
        Assert.True(Shows("== Level Setup =="));

        Click("General");
        Click("Set Level Details...");
        Engine.Type("Level Name:", "Hill");
        Engine.Type("Level Description:", "Uphill");
        Engine.Type("Creator:", "Ann");
        Engine.Type("Par Time:", "30");
        Type("Min Score for Awesome:", "500");
        Click("Close");
        // Par time and score are typed as text and stored as the integers 30 and 500.
        Assert.Equal(("Hill", "Uphill", "Ann", 30, 500), (Lvl.levelName, Lvl.levelDescription, Lvl.creator, Lvl.parTime, Lvl.awesomeScore));
    }

    [Fact]
    public void SaveOpenAndNewAskBeforeUnsavedChangesAreLost()
    {
        OpenEditor();
        Click("Blocks");
        Key(KeyCode.Space);
        Click("General");
        Click("Set Level Details...");
        Type("Level Name:", "First");
        Click("Close");
        // Save writes an XML file and a PNG, both named after the level name.
        Click("Save");
        Assert.NotNull(SavedFile("First.xml"));
        Assert.NotNull(SavedFile("First.png"));
        // New directly after a save asks nothing, because there are no unsaved changes.
        Click("New");
        Assert.False(Shows("== Confirm New Level =="));

        OpenEditor();
        Click("Open...");
        // Reloading the editor scene still lists the saved level under Open.
        Assert.True(Shows("[First]"));
        Click("First");
        Assert.Equal(("First", 1), (Lvl.levelName, Lvl.blocks.Count));
        Assert.Equal(1, Under("Level").childCount);
        Click("Close");

        // A change thrown away with New does not come back when the level is opened again.
        Click("Blocks");
        Keys(KeyCode.RightArrow, KeyCode.Space);
        Click("General");
        Click("New");
        Click("Yes");
        Click("Open...");
        Click("First");
        Assert.Single(Lvl.blocks);
        Click("Close");

        // New straight after Open also asks nothing, and it empties the level.
        Click("New");
        Assert.Equal(0, Lvl.blocks.Count);
        Click("Blocks");
        Key(KeyCode.Space);
        Click("General");
        Click("Open...");
        Click("First");
        // With an unsaved block, Open asks first. Cancel keeps the untitled level under its
        // default name.
        Assert.True(Shows("== Confirm Level Load =="));
        Click("Cancel");
        Assert.Equal("Enter Level Name", Lvl.levelName);
        Click("First");
        // "Save First" stores the unsaved level under its default name and then loads First.
        Click("Save First");
        Assert.NotNull(SavedFile("Enter Level Name.xml"));
        Assert.Equal("First", Lvl.levelName);
        Click("Close");

        Click("Blocks");
        Keys(KeyCode.RightArrow, KeyCode.Space);
        Click("General");
        Click("New");
        // An unsaved change made after loading makes New ask for confirmation, and Yes resets the
        // name and blocks.
        Assert.True(Shows("== Confirm New Level =="));
        Click("Yes");
        Assert.Equal(("Enter Level Name", 0), (Lvl.levelName, Lvl.blocks.Count));
        Assert.Equal(0, Under("Level").childCount);
    }

    [Fact]
    public void PreviewScreenSetStoresTheCameraPositionAndZoom()
    {
        OpenEditor();
        Click("Preview Screen");
        Camera camera = Find<Camera>("EditorCamera");
        // The preview mode opens at an orthographic size of 18.165.
        Assert.Equal(18.165f, camera.orthographicSize, 3);
        // Holding minus for 30 frames zooms out past 22, and the left steps with 60 frames move
        // the camera x below -1.9.
        Engine.KeyDown(KeyCode.Minus);
        Frames(30);
        Engine.KeyUp(KeyCode.Minus);
        Keys(KeyCode.LeftArrow, KeyCode.LeftArrow);
        Frames(60);
        // Set copies the camera's size and position into the level.
        Click("Set");
        Assert.Equal(camera.orthographicSize, Lvl.previewScreenZoom);
        Assert.True(Lvl.previewScreenZoom > 22f);
        Assert.True(Vector3.Distance(camera.transform.position, Lvl.previewScreenPosition) < 0.01f);
        Assert.True(Lvl.previewScreenPosition.x < -1.9f);
        Click("General");
        // Leaving for General puts the camera back to size 10.
        Assert.Equal(10f, camera.orthographicSize);
    }

    [Fact]
    public void UserStampsAreMadeKeptAppliedDeletedWithAndUnmarkedOrReportNoStamp()
    {
        OpenEditor();
        Click("Blocks");
        // Two blocks are placed: one at the origin and one at (1,0,0) with orientation 1.
        Keys(KeyCode.Space, KeyCode.RightArrow, KeyCode.M, KeyCode.Space);
        Click("User Stamps");
        Click("New...");
        Assert.True(Shows("== User Stamp Details =="));
        // Space marks the block at the cursor (1,0,0), then the origin block. Marked blocks leave
        // the level data and move under the stamp object.
        Keys(KeyCode.Space, KeyCode.LeftArrow, KeyCode.Space);
        Assert.Empty(Lvl.blocks);
        Assert.Equal(new Vector3(1, 0, 0), GameObject.Find("NewStamp").transform.GetChild(0).position);

        // Unmark puts the block back into the level, its data and its object.
        Key(KeyCode.X);
        Assert.Equal((Vector3.zero, "Cube"), (Lvl.blocks.Single().position, Under("Level").GetChild(0).name));
        Assert.Null(Under("Level").GetChild(0).GetComponentInChildren<Icon>());
        Key(KeyCode.Space);
        Click("Done");
        Assert.True(Shows("Selected Stamp: NewStamp"));
        Assert.True(Shows("[NewStamp]"));
        string file = SavedFile("NewStamp.xml");
        Stamp saved = (Stamp)new XmlSerializer(typeof(Stamp)).Deserialize(new StringReader(File.ReadAllText(file)));
        // The file keeps the blocks in the order they were marked, with their original positions
        // and orientations.
        Assert.Equal(new[] { (new Vector3(1, 0, 0), 1), (Vector3.zero, 0) }, saved.blocks.Select(b => (b.position, b.orientation)));

        // Applied two cells forward: the first block at the cursor, the other at its offset.
        Keys(KeyCode.UpArrow, KeyCode.UpArrow, KeyCode.Space);
        // Worked example: the first saved block (1,0,0) goes to the cursor (0,0,2). The second,
        // (0,0,0), goes to (0,0,2) + ((0,0,0) - (1,0,0)) = (-1,0,2).
        Assert.Equal(new[] { (new Vector3(0, 0, 2), 1), (new Vector3(-1, 0, 2), 0) }, Lvl.blocks.Select(b => (b.position, b.orientation)));
        Assert.Equal(90f, Under("Level").GetChild(0).rotation.eulerAngles.y, 3);
        // One X removes every block of the applied stamp. A frame is stepped because Unity
        // destroys objects at the end of the frame, and only then do the child counts drop.
        Key(KeyCode.X);
        Frames(1);
        Assert.Empty(Lvl.blocks);
        Assert.Equal(0, Under("Level").childCount);

        // Done with nothing marked reports that no stamp was made, and no stamp stays selected.
        Click("New...");
        Click("Done");
        Assert.True(Shows("== No stamp created! =="));
        Click("OK");
        Assert.True(Shows("== User Stamp Placement =="));
        Assert.False(Shows("Selected Stamp:"));

        // A new start lists the stamp from its file.
        GameManager.localStamps.Clear();
        OpenEditor();
        Click("User Stamps");
        Assert.True(Shows("[NewStamp]"));
    }

    [Fact]
    public void IndicatorTogglesHideAndShowTheIcons()
    {
        OpenEditor();
        Click("Blocks");
        // One rigid block, one platform block and one machine are created, so each of the three
        // icon kinds is on screen.
        Keys(KeyCode.Space, KeyCode.R, KeyCode.RightArrow, KeyCode.Space);
        Click("Platforms");
        Click("New...");
        Click("Edit platform blocks...");
        Keys(KeyCode.RightArrow, KeyCode.Space);
        Click("Done");
        Click("Close");
        Click("Machines");
        Keys(KeyCode.RightArrow, KeyCode.Space);
        Assert.True(Shows("texture: MachineIcon") && Shows("texture: PlatformIcon") && Shows("texture: RigidBodyIcon"));

        Click("Display Machine Indicators");
        Assert.False(Shows("texture: MachineIcon"));
        Click("Platforms");
        Click("Display Platform Indicators");
        Assert.False(Shows("texture: PlatformIcon"));
        Click("Blocks");
        Click("Display Rigid Body Indicators");
        Assert.False(Shows("texture: RigidBodyIcon"));
        // Each toggle hides only its own kind of icon, and its setting persists across tabs.
        // Turning rigid icons back on leaves the other two hidden.
        Click("Display Rigid Body Indicators");
        Assert.True(Shows("texture: RigidBodyIcon"));
        Assert.False(Shows("texture: MachineIcon") || Shows("texture: PlatformIcon"));
    }

    [Fact]
    public void RunLevelPlaysToTheFinishAndCancelReturnsToTheLevel()
    {
        OpenEditor();
        Click("Blocks");
        // Six blocks are laid along x=0..5, leaving the cursor at x=6.
        for (int i = 0; i < 6; i++)
        {
            Keys(KeyCode.Space, KeyCode.RightArrow);
        }
        Click("Pick Ups");
        // Three Left steps from x=6 and one raise put the pickup at (3,1,0).
        Keys(KeyCode.LeftArrow, KeyCode.LeftArrow, KeyCode.LeftArrow, KeyCode.A, KeyCode.Space);
        Click("Level Setup");
        Click("Set Start Position...");
        Key(KeyCode.A);
        Click("Confirm");
        Click("Set Finish Position...");
        Keys(KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.A);
        Click("Confirm");
        Keys(KeyCode.RightArrow, KeyCode.A, KeyCode.UpArrow);
        Click("Confirm");
        Click("General");
        // Run Level first saves the level under its default name and then opens in the preview
        // state.
        Click("Run Level");
        Assert.NotNull(SavedFile("Enter Level Name.xml"));
        Assert.True(Shows("== Run Level =="));
        Assert.Equal(GameLogic.LevelState.LevelState_Preview, GameLogic.currentState);

        Key(KeyCode.Return);
        Assert.Equal(GameLogic.LevelState.LevelState_Playing, GameLogic.currentState);
        Engine.KeyDown(KeyCode.RightArrow);
        // Holding Right rolls the ball for at most 600 frames. The loop stops as soon as the state
        // leaves Playing.
        for (int i = 0; i < 600 && GameLogic.currentState == GameLogic.LevelState.LevelState_Playing; i++)
        {
            Frames(1);
        }
        Engine.KeyUp(KeyCode.RightArrow);
        Assert.Equal(GameLogic.LevelState.LevelState_Finished, GameLogic.currentState);
        Assert.Equal(0, Under("Pickups").childCount);
        TextWriter stdout = Console.Out;
        // Console output is captured during the 300 frames of the results screen, so any logged
        // exception fails the test. Standard output is restored afterwards.
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        Frames(300);
        Console.SetOut(stdout);
        Assert.True(Shows("| SCORE / Pickups - 0") && Shows("Total Score - 50 /  AWESOME!"));
        Assert.True(Shows("[Main Menu]") && Shows("[Try Again]") && Shows("[Next Level] (disabled)"));
        Assert.DoesNotContain("Exception", log.ToString());

        // Cancel removes the game logic object and rebuilds the level, so the six blocks and the
        // collected pickup are back.
        Click("Cancel");
        Assert.True(Shows("== Level Menu =="));
        Assert.Null(GameObject.Find("GameLogic(Clone)"));
        Assert.Equal(6, Lvl.blocks.Count);
        Assert.Equal(6, Under("Level").childCount);
        Assert.Equal(new Vector3(3, 1, 0), Under("Pickups").GetChild(0).position);

        // Cancel from the pause menu sets the time going again.
        Click("Run Level");
        // Escape pauses by setting the time scale to 0, and Cancel from the pause menu sets it
        // back to 1.
        Keys(KeyCode.Return, KeyCode.Escape);
        Assert.Equal(0f, Time.timeScale);
        Click("Cancel");
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void LevelAndStampFilesRoundTrip()
    {
        // Each list and several non-default values are filled, so the round trip covers every part
        // of the level.
        Level level = new Level { levelName = "Trip", parTime = 40, ballOutHeight = -3f, endSize = new Vector3(2, 1, 3), lightsOn = false };
        level.blocks.Add(new Block { blockName = "CubeIce", position = new Vector3(1, 2, 3), orientation = 3, isRigidBody = true });
        level.pickups.Add(new PickupPlacement { pickupName = "Ruby", position = Vector3.up });
        Platform platform = new Platform { platformName = "Lift", speed = 2f };
        platform.platformBlocks.Add(new Block { blockName = "Cube", position = Vector3.right });
        platform.platformPoints.Add(new Vector3(0, 5, 0));
        level.platforms.Add(platform);
        level.machines.Add(new MachinePlacement { machineName = "SawBlade", machineType = "SawBlade", settings = "sawType=2" });
        level.portals.Add(new Portal { portalName = "Gate", positionB = Vector3.forward, rotationBX = 1 });
        GameManager.CheckForLevelFolder("RoundTrip");
        GameManager.SaveLevel(level, new Texture2D(4, 4));
        // The in-memory list is cleared so that LoadLevels can only find the level through its
        // file.
        GameManager.levelList.Clear();
        GameManager.LoadLevels();
        Level back = GameManager.levelList.Single();
        // Comparing the serialised XML of both levels checks all fields at once. The explicit
        // asserts that follow pin values such as a negative height and a disabled light.
        Assert.Equal(Xml(level), Xml(back));
        Assert.Equal((3, true), (back.blocks[0].orientation, back.blocks[0].isRigidBody));
        Assert.Equal((-3f, new Vector3(2, 1, 3), false, Vector3.up), (back.ballOutHeight, back.endSize, back.lightsOn, back.pickups[0].position));
        Assert.Equal(new Vector3(0, 5, 0), back.platforms[0].platformPoints.Single());
        Assert.Equal(("sawType=2", 1), (back.machines[0].settings, back.portals[0].rotationBX));

        GameManager.CheckForStampFolder("RoundTrip");
        string file = Path.Combine(Engine.DataPath, "RoundTrip", "Stamps", "Wall.xml");
        Stamp stamp = new Stamp { stampName = "Wall" };
        stamp.blocks.Add(new StampBlock { blockName = "Cube", position = Vector3.up, orientation = 2 });
        // The stamp file is written straight with XmlSerializer into the stamp folder, so
        // LoadStamps is tested on a file the editor did not write.
        using (FileStream stream = File.Create(file))
        {
            new XmlSerializer(typeof(Stamp)).Serialize(stream, stamp);
        }
        GameManager.LoadStamps();
        Stamp loaded = GameManager.localStamps.Single();
        Assert.Equal(("Wall", Vector3.up, 2), (loaded.stampName, loaded.blocks.Single().position, loaded.blocks[0].orientation));
        // Deleting a stamp removes it from the in-memory list and removes its file from disk.
        GameManager.DeleteStamp(loaded);
        Assert.Empty(GameManager.localStamps);
        Assert.False(File.Exists(file));
    }

    private static string Xml(Level level)
    {
        // LevelXml returns bytes. Decoding them as UTF-8 turns them into strings that Assert.Equal
        // can compare and show as a readable difference.
        return System.Text.Encoding.UTF8.GetString(GameManager.LevelXml(level));
    }
}
