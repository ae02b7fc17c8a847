using System.Collections.Generic;

/// <summary>
/// A named group of blocks that the editor can place as one.
/// </summary>
[System.Serializable]
public class Stamp
{
    /// <summary>
    /// Also the stamp's file name in the Stamps folder.
    /// </summary>
    public string stampName = string.Empty;
    /// <summary>
    /// Blocks marked for the stamp, one per grid position.
    /// </summary>
    public List<StampBlock> blocks = new List<StampBlock>();
}
