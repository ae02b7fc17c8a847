using UnityEngine;

/// <summary>
/// A singular block of a stamp
/// </summary>
[System.Serializable]
public class StampBlock
{
    /// <summary>
    /// Block names are matched against prefab names loaded into EditorManager.blocks.
    /// </summary>
    public string blockName = string.Empty;
    public Vector3 position = Vector3.zero;
    public int orientation;
}
