/*
 * Checks the in-play world: ball control, pickups, saws, treadmills, revolving doors, moving
 * platforms and portals, mostly through the transforms and physics of the loaded objects. Play
 * adds a 9 × 9 floor to a given Level, saves it as level "1" with the game's save code, loads it
 * and, unless asked not to, starts it with Return. Hold, Until and Flat drive frames and read the
 * ball's horizontal speed. Two tests build machines and pickups straight from EditorManager's
 * prefab tables after EditorManager.Startup, without loading a level.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldTests : EngineTest
{
    /// <summary>
    /// Saves the level as the editor would, under the name "1", on a 9×9 floor with the ball's
    /// start at (0,1,0), loads scene "1" and, unless told not to, plays it (Return).
    /// </summary>
    private static GameLogic Play(Level level, bool start = true)
    {
        // Name and start are overwritten, so whatever the caller sets for them is lost.
        level.levelName = "1";
        level.startPosition = new Vector3(0, 1, 0);
        for (int x = -4; x <= 4; x++)
        {
            for (int z = -4; z <= 4; z++)
            {
                // 81 cubes at y 0 for x and z from -4 to 4, so every placement in these tests sits
                // on or above the floor.
                level.blocks.Add(new Block { blockName = "Cube", position = new Vector3(x, 0, z) });
            }
        }
        GameManager.CheckForLevelFolder("WorldTests");
        GameManager.SaveLevel(level, new Texture2D(4, 4));
        Engine.LoadScene("1");
        Frames(30);
        if (start)
        {
            Key(KeyCode.Return);
        }
        return Find<GameLogic>("Player");
    }

    private static void Hold(KeyCode key, int frames)
    {
        Engine.KeyDown(key);
        Frames(frames);
        Engine.KeyUp(key);
        // One frame after the release, so the state read next includes the key-up.
        Frames(1);
    }

    /// <summary>Runs frames until done holds (at most 300); says whether it came.</summary>
    private static bool Until(System.Func<bool> done)
    {
        // At most 300 frames; unlike an assert it only returns whether the condition came, and the
        // caller decides.
        for (int i = 0; i < 300 && !done(); i++)
        {
            Frames(1);
        }
        return done();
    }

    private static float Flat(Vector3 v)
    {
        // The y part is dropped, so jumps and falls do not count as speed.
        return new Vector3(v.x, 0, v.z).magnitude;
    }

    [Fact]
    public void ArrowsRollTheWayTheCameraLooksSpaceJumpsFromTheGroundOnlyAndShiftBrakes()
    {
        GameLogic ball = Play(new Level());
        Assert.Equal(GameLogic.LevelState.LevelState_Playing, GameLogic.currentState);
        // A yaw of 90 turns the camera's forward to +x and its right to -z, so Up rolls along +x
        // and Left along +z.
        GameObject.Find("MainCameraPerspective").transform.rotation = Quaternion.Euler(30, 90, 0);

        Hold(KeyCode.UpArrow, 30);
        Vector3 rolled = ball.transform.position;
        Assert.True(rolled.x > 0.5f, "Up rolls along the camera's forward (+x): " + rolled);
        Assert.Equal(0f, rolled.z, 2);
        Hold(KeyCode.LeftArrow, 20);
        Assert.True(ball.transform.position.z > 0.2f, "Left rolls against the camera's right (+z)");

        float speed = Flat(ball.rigidbody.velocity);
        Hold(KeyCode.LeftShift, 30);
        // Holding Shift for 30 frames brings the horizontal speed below a quarter of what it was.
        Assert.True(Flat(ball.rigidbody.velocity) < speed / 4, "Shift brakes");

        Key(KeyCode.Space);
        Frames(10);
        Assert.True(ball.transform.position.y > 1.5f, "Space jumps from the ground");
        float rising = ball.rigidbody.velocity.y;
        Key(KeyCode.Space);
        Frames(2);
        // A second Space in the air adds no lift, so the upward speed keeps falling.
        Assert.True(ball.rigidbody.velocity.y < rising, "no second jump in the air");
    }

    [Fact]
    public void APickupPaysItsScoreLessOnePerSecondAndASawHitTakesScoreAndSpillsPickups()
    {
        Level level = new Level();
        level.pickups.Add(new PickupPlacement { pickupName = "GoldDiamond", position = new Vector3(2, 1, 0) });
        level.machines.Add(new MachinePlacement { machineName = "Saw", machineType = "SawBlade", position = new Vector3(4, 1, 0), settings = "sawType=0" });
        GameLogic ball = Play(level);

        Frames(185);
        // 185 frames make 3 whole seconds, and the diamond's 50 has lost one a second: 47.
        Assert.Equal(3, GameLogic.currentSecondsGlobal);
        Assert.Equal(47, Find<Pickup>("GoldDiamond").scoreForPickup);

        Engine.KeyDown(KeyCode.RightArrow);
        Until(() => GameLogic.score != 0);
        Assert.Equal(47, GameLogic.score);
        Frames(1);
        Assert.True(Shows("text: Score / 47"));
        // The diamond pays what it was worth when picked up, then is removed from the scene.
        Assert.Null(GameObject.Find("GoldDiamond"));

        Until(() => GameLogic.score != 47);
        Assert.Equal(0, GameLogic.score);
        // The saw at x 4 takes all 47; the diamond is gone, so every pickup now in the scene is a
        // spilled one.
        Assert.InRange(Object.FindObjectsOfType(typeof(Pickup)).Length, 5, 9);
    }

    [Fact]
    public void MachinesKeepTheirSettingsAndRunInPlay()
    {
        string saw = "sawMovementSpeed=2,sawMovementOffset=30,sawMovementLength=1.5,sawType=1,sawRotation=2";
        string belt = "treadmillSpeed=2,treadmillLength=3,treadmillDirection=0";
        string door = "rotationSpeed=1.5";
        Level level = new Level();
        level.machines.Add(new MachinePlacement { machineName = "Saw", machineType = "SawBlade", position = new Vector3(-3, 1, 3), settings = saw });
        level.machines.Add(new MachinePlacement { machineName = "Belt", machineType = "TreadmillController", position = new Vector3(0, 0, 0), settings = belt });
        level.machines.Add(new MachinePlacement { machineName = "Door", machineType = "RevolvingDoor", position = new Vector3(3, 1, -3), settings = door });
        GameLogic ball = Play(level);

        // Each machine returns the same settings string it was placed with, keys and order
        // unchanged.
        Assert.Equal(saw, Find<Machine>("Saw").GetSettings());
        Assert.Equal(belt, Find<Machine>("Belt").GetSettings());
        Assert.Equal(door, Find<Machine>("Door").GetSettings());

        SawBlade blade = Find<SawBlade>("Saw");
        Vector3 rig = blade.sawRig.transform.position;
        Quaternion spin = blade.sawObject.transform.rotation;
        Quaternion turn = GameObject.Find("Door").transform.rotation;
        Frames(30);
        // In 30 frames the saw rig has moved in y, the saw and the door have both turned more than
        // 10 degrees, and the belt has moved the ball off the origin.
        Assert.NotEqual(rig.y, blade.sawRig.transform.position.y, 2);
        Assert.True(Quaternion.Angle(spin, blade.sawObject.transform.rotation) > 10);
        Assert.True(Quaternion.Angle(turn, GameObject.Find("Door").transform.rotation) > 10);
        Assert.True(ball.transform.position.x > 0.8f, "the belt carries the ball along +x: " + ball.transform.position);
    }

    [Fact]
    public void APlatformWaitsThenTravelsAndAPortalSendsTheBallOutOfTheOtherEnd()
    {
        Level level = new Level();
        Platform lift = new Platform { platformName = "Lift", position = new Vector3(-3, 3, 3), speed = 0.1f, timeToWaitAtEachPoint = 0.5f, closeDistance = 0.05f };
        lift.platformBlocks.Add(new Block { blockName = "Cube", position = new Vector3(-3, 3, 3) });
        lift.platformPoints.Add(new Vector3(-3, 3, 3));
        lift.platformPoints.Add(new Vector3(-3, 3, -3));
        level.platforms.Add(lift);
        level.portals.Add(new Portal { portalName = "Gate", positionA = new Vector3(0, 1, 2), positionB = new Vector3(3, 1, -3), rotationAY = 2, rotationBY = 2 });
        GameLogic ball = Play(level);
        Transform blocks = GameObject.Find("PlatformBlocks").transform;

        Frames(20);
        // After 20 frames the platform is still waiting at its first point; by 80 it has reached z
        // -3.
        Assert.Equal(3f, blocks.position.z, 2);
        Frames(60);
        Assert.Equal(-3f, blocks.position.z, 1);

        Engine.KeyDown(KeyCode.UpArrow);
        Assert.True(Until(() => ball.transform.position.x > 2));
        // Portal A lies ahead of the rolling ball; the ball comes out at B, x 3, with z between -3
        // and -2.
        Assert.Equal(3f, ball.transform.position.x, 1);
        Assert.InRange(ball.transform.position.z, -3f, -2f);
        Frames(20);
        Assert.Equal(3f, ball.transform.position.x, 1);
        // Twenty frames later it has moved on past z -2 and is still at x 3.
        Assert.True(ball.transform.position.z > -2f, "the ball goes on away from the exit: " + ball.transform.position);
    }

    [Fact]
    public void MachineSettingsAreReadFromKeyValuePairsAndTurnTheSawRigAndTheBelt()
    {
        // Startup fills the prefab tables that the tests then instantiate from.
        EditorManager.Startup();
        SawBlade saw = ((GameObject)Object.Instantiate(EditorManager.machines["SawBlade"])).GetComponent<SawBlade>();
        // Entries without a key or without '=' are skipped, a later duplicate overrides an earlier
        // one (length 1 then 3 gives 3), and sawType 2 is side to side.
        saw.ParseSettings("sawMovementSpeed=2.5,noise,=7,sawType=2,sawMovementLength=1,sawMovementLength=3,sawRotation=1");
        Assert.Equal(2.5f, saw.sawMovementSpeed);
        Assert.Equal(SawBlade.SawType.SawType_SideToSide, saw.sawType);
        Assert.Equal(3f, saw.sawMovementLength);
        // sawRotation turns the rig by 90 degrees a step about y: 1 gives 90, 3 gives 270.
        Assert.Equal(90f, saw.sawRig.transform.eulerAngles.y, 1);
        saw.ParseSettings("sawRotation=3");
        Assert.Equal(270f, saw.sawRig.transform.eulerAngles.y, 1);

        TreadmillController belt = ((GameObject)Object.Instantiate(EditorManager.machines["TreadmillController"])).GetComponent<TreadmillController>();
        belt.ParseSettings("treadmillLength=4,treadmillDirection=1");
        Assert.Equal(4, belt.treadmillLength);
        // treadmillDirection 1 turns the belt to 180 degrees and 2 to 90.
        Assert.Equal(180f, belt.transform.eulerAngles.y, 1);
        belt.ParseSettings("treadmillDirection=2");
        Assert.Equal(90f, belt.transform.eulerAngles.y, 1);

        RevolvingDoor door = ((GameObject)Object.Instantiate(EditorManager.machines["RevolvingDoor"])).GetComponent<RevolvingDoor>();
        door.ParseSettings("speed=9,rotationSpeed=-2");
        // The unknown key speed is ignored, and a negative rotationSpeed is kept as given.
        Assert.Equal(-2f, door.rotationSpeed);
    }

    [Fact]
    public void APlatformWaitsItsTimeAtEachPointWrapsToTheFirstAndRestartsWhenItsPointsShrink()
    {
        Level level = new Level();
        Platform lift = new Platform { platformName = "Lift", position = new Vector3(-3, 3, 0), speed = 0.1f, timeToWaitAtEachPoint = 0.5f, closeDistance = 0.05f };
        lift.platformBlocks.Add(new Block { blockName = "Cube", position = new Vector3(-3, 3, 0) });
        lift.platformPoints.Add(new Vector3(-3, 3, 0));
        lift.platformPoints.Add(new Vector3(0, 3, 0));
        lift.platformPoints.Add(new Vector3(3, 3, 0));
        level.platforms.Add(lift);
        Play(level);
        MovingPlatform platform = Find<MovingPlatform>("PlatformBlocks");
        Transform body = platform.transform;

        Assert.True(Until(() => body.position.x > -0.05f));
        Frames(25);
        // After reaching the middle point it is still there 25 frames later, and 12 more frames
        // take it on once its half second is up.
        Assert.Equal(0f, body.position.x, 1);
        Frames(12);
        Assert.True(body.position.x > 0.1f, "it leaves the point once its half second is up");

        Assert.True(Until(() => body.position.x > 2.95f));
        Assert.True(Until(() => body.position.x < -2.95f), "from the last point it goes back to the first");
        Assert.True(Until(() => body.position.x > 0.2f));
        // Dropping the third point while it travels toward it sends the platform back to the first
        // point at x -3.
        platform.points = new[] { platform.points[0], platform.points[1] };
        Frames(25);
        Assert.Equal(-3f, body.position.x, 1);
    }

    [Fact]
    public void APickupRollsBelowItsUpperBoundCountsDownToAPopAndPaysNothingOutsidePlay()
    {
        EditorManager.Startup();
        Pickup[] rolled = Enumerable.Range(0, 40).Select(i =>
        {
            // Forty diamonds, 2 apart and high above anything, so none is picked up while their
            // scores are read.
            Pickup pickup = ((GameObject)Object.Instantiate(EditorManager.pickups["GoldDiamond"], new Vector3(2 * i, 10, 0), Quaternion.identity)).GetComponent<Pickup>();
            pickup.scoreDeviation = 1;
            return pickup;
        }).ToArray();
        Frames(1);
        int[] start = rolled.Select(p => p.scoreForPickup).ToArray();
        Assert.All(start, score => Assert.InRange(score, 49, 50));
        // With deviation 1, each roll is 49 or 50 and never above the base 50; among 40, at least
        // one 49 is expected.
        Assert.Contains(49, start);

        GameLogic.currentSecondsGlobal = 10;
        Frames(1);
        // Every pickup loses one per elapsed second, so at second 10 each is its start less 10.
        Assert.Equal(start.Select(s => s - 10), rolled.Select(p => p.scoreForPickup));
        GameLogic.currentSecondsGlobal = 49;
        Frames(1);
        // At second 49 the ones that started at 49 reach 0 and are destroyed, which Unity's ==
        // reports as null; those at 50 remain.
        Assert.Equal(start.Select(s => s == 49), rolled.Select(p => p == null));
        GameLogic.currentSecondsGlobal = 0;

        Level level = new Level();
        level.pickups.Add(new PickupPlacement { pickupName = "GreenDiamond", position = new Vector3(0, 1, 0) });
        Play(level, false);
        Assert.Equal(GameLogic.LevelState.LevelState_Preview, GameLogic.currentState);
        // The green diamond lies at the ball's start, yet pays nothing during the preview.
        Assert.Equal(0, GameLogic.score);
        Assert.NotNull(GameObject.Find("GreenDiamond"));
        Key(KeyCode.Return);
        Frames(2);
        // Once play starts, the ball collects it for 100.
        Assert.Equal(100, GameLogic.score);
    }
}
