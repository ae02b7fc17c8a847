/*
 * Defines the serializable records that describe one level: placed blocks, pickups, machines,
 * moving platforms and paired portals, each identified by a name string. A Level holder gathers
 * one list per record kind along with metadata, preview, display, audio and position settings.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A singular block data
/// </summary>
[System.Serializable]
public class Block
{
    public string blockName = string.Empty;
    public Vector3 position = Vector3.zero;
    public int orientation;
    public bool isRigidBody;
}

/// <summary>
/// Pickup placement
/// </summary>
[System.Serializable]
public class PickupPlacement
{
    public string pickupName = string.Empty;
    public Vector3 position = Vector3.zero;
}

/// <summary>
/// Machine placement
/// </summary>
[System.Serializable]
public class MachinePlacement
{
    public string machineName = string.Empty;
    public Vector3 position = Vector3.zero;
    public string machineType = string.Empty;
    public string settings = string.Empty;
}
/// <summary>
/// Platform Placement
/// </summary>
[System.Serializable]
public class Platform
{
    /// <summary>
    /// Nested subclasses of List give each collection its own concrete type; this BlockList is a
    /// separate type from Level.BlockList although both hold Block.
    /// </summary>
    public class BlockList : List<Block> { }
    public class PointList : List<Vector3> { }
    public BlockList platformBlocks = new BlockList();
    /// <summary>
    /// platformBlocks and platformPoints start as empty lists, not null, so a new Platform can be
    /// filled without further setup.
    /// </summary>
    public PointList platformPoints = new PointList();
    public string platformName = string.Empty;
    public Vector3 position = Vector3.zero;
    public float speed = 1f;
    public float timeToWaitAtEachPoint = 4f;
    public float closeDistance = 1f;
}

/// <summary>
/// Portal Placement
/// </summary>
[System.Serializable]
public class Portal
{
    public string portalName = string.Empty;
    /// <summary>
    /// A portal stores both ends, each with its own position and integer X and Y rotations, plus a
    /// single orientation shared by the record.
    /// </summary>
    public Vector3 positionA = Vector3.zero;
    public Vector3 positionB = Vector3.zero;
    public int rotationAX;
    public int rotationAY;
    public int rotationBX;
    public int rotationBY;
    public int orientation;
}


/// <summary>
/// A holder object for our level data.
/// </summary>
[System.Serializable]
public class Level
{
    public class BlockList : List<Block>{}
    public class PickupList : List<PickupPlacement> { }
    public class PlatformList : List<Platform> { }
    public class MachineList : List<MachinePlacement> { }
    public class PortalList : List<Portal> { }

    


    /// <summary>
    /// Starts at 1 for each new Level; nothing here changes it.
    /// </summary>
    public int levelVersion = 1;

    // MetaData holders
    public string levelName = "Enter Level Name";
    public string levelDescription = "Enter Description";
    /// <summary>
    /// These defaults are placeholder text that a new Level carries until they are set.
    /// </summary>
    public string creator = "<notset>";

    // Preview Data
    public Vector3 previewScreenPosition = Vector3.zero;
    public float previewScreenZoom = 18.165f;
    public int awesomeScore = 0;
    public int parTime = 0;

    // Game Logic Settings
    public float ballOutHeight = 0f;
  

    // Display Setting
    public Color backgroundColor = Color.black;
    public bool oceanEnabled = true;
    public bool lightsOn = true;

    // Position Data
    public Vector3 startPosition = Vector3.zero;
    public Vector3 endPosition = Vector3.zero;
    public Vector3 endSize = Vector3.zero;

    // Audio Data
    public string musicTrackToPlay = string.Empty;
    public string ballType = "SparklyMarble";

    // Block List

    public BlockList blocks = new BlockList();
    
    public PickupList pickups = new PickupList();
   
    public PlatformList platforms= new PlatformList();

    public MachineList machines = new MachineList();
    
    public PortalList portals = new PortalList();


}
