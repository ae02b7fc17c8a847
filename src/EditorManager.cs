/*
 * Loads prefabs and materials from Unity Resources folders into six name-keyed dictionaries and
 * exposes them through static read-only properties. Startup creates each dictionary, fills it
 * through LoadObjects from its own folder, and then sets a flag so later calls return at once.
 * Every property returns null until Startup has run. A folder that yields nothing leaves its
 * dictionary empty without stopping the remaining loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// This class does nothing but manipulate/update data for the LevelEditor
/// </summary>
public static class EditorManager
{
    /// <summary>
    /// Each field stays null until Startup replaces it with a new dictionary; the properties below
    /// hand out that same instance, so callers can change its contents.
    /// </summary>
    private static ObjectDictionary m_blocks = null;
    private static MaterialDictionary m_materials = null;
    private static PickupDictionary m_pickups = null;
    private static PointerDictionary m_pointers = null;
    private static MachineDictionary m_machines = null;
    private static PortalDictionary m_portals = null;

    public static ObjectDictionary blocks
    {
        get { return m_blocks; }
    }

    public static MaterialDictionary materials
    {
        get { return m_materials; }
    }

    public static PickupDictionary pickups
    {
        get { return m_pickups; }
    }

    public static PointerDictionary pointers
    {
        get { return m_pointers; }
    }

    public static MachineDictionary machines
    {
        get { return m_machines; }
    }
    public static PortalDictionary portals
    {
        get { return m_portals; }
    }

    /// <summary>
    /// Set only after every load in Startup has finished, so an exception part way through leaves
    /// it false and a later call rebuilds all six dictionaries.
    /// </summary>
    private static bool m_hasStarted = false;

    /// <summary>
    /// Load a list of objects onto the targetDictionary
    /// </summary>
    private static bool LoadObjects<T, K>(K targetDictionary, string path)
        where K : IDictionary
        where T : Object
    {
        // Resources.LoadAll is asked only for assets of type T under the given Resources folder,
        // so the cast below succeeds for each element.
        Object[] os = Resources.LoadAll(path, typeof(T));
        if (os != null && os.Length > 0)
        {
            Debug.Log("EditorManager: Found " + os.Length);
            foreach(Object o in os)
            {
                T item = (T)o;
                // Keys are the asset names; two assets with the same name make Add throw, which
                // ends this load and propagates out of Startup.
                targetDictionary.Add(item.name, item);
            }
        }
        else
        {
            Debug.Log("EditorManager: No objects found.");
            // False only when nothing was found; the dictionary is left empty and the caller just
            // logs it.
            return false;
        }
        return true;
    }

    /// <summary>
    /// Runs once and loads all required objects/materials
    /// </summary>
    public static void Startup()
    {
        if (m_hasStarted)
        {
            return;
        }

        // The dictionaries are created before any load, so every property is non-null after
        // Startup even if a folder is empty.
        m_blocks = new ObjectDictionary();
        m_materials = new MaterialDictionary();
        m_pickups = new PickupDictionary();
        m_pointers = new PointerDictionary();
        m_machines = new MachineDictionary();
        m_portals = new PortalDictionary();


        Debug.Log("Load blocks: ");
        // Each folder loads independently and a false result is only logged, so one missing folder
        // does not block the rest; blocks, pickups, pointers, machines and portals load as
        // GameObject prefabs while materials load as Material assets.
        if (!LoadObjects<GameObject, ObjectDictionary>(m_blocks, "Blocks"))
        {
            Debug.Log("EditorManager: Failed to load objects!");
        }
        
        Debug.Log("Load materials: ");
        if (!LoadObjects<Material, MaterialDictionary>(m_materials, "Materials"))
        {
            Debug.Log("EditorManager: Failed to load materials!");
        }

        Debug.Log("Load pickups: ");
        if (!LoadObjects<GameObject, PickupDictionary>(m_pickups, "Pickups"))
        {
            Debug.Log("EditorManager: Failed to load pickups!");
        }

        Debug.Log("Load pointers: ");
        if (!LoadObjects<GameObject, PointerDictionary>(m_pointers, "Pointers"))
        {
            Debug.Log("EditorManager: Failed to load pointers!");
        }

        Debug.Log("Load machines: ");
        if (!LoadObjects<GameObject, MachineDictionary>(m_machines, "Machines"))
        {
            Debug.Log("EditorManager: Failed to load machines!");
        }

        Debug.Log("Load Portals: ");
        if (!LoadObjects<GameObject, PortalDictionary>(m_portals, "Portals"))
        {
            Debug.Log("EditorManager: Failed to load portals!");
        }

        m_hasStarted = true;
    }

    /// <summary>
    /// Simple Class for a prefab dictionary.
    /// </summary>
    public class ObjectDictionary : Dictionary<string, GameObject>{}
    /// <summary>
    /// Simple Class for a material dictionary.
    /// </summary>
    public class MaterialDictionary : Dictionary<string, Material> { }

    /// <summary>
    /// Simple class for a pickup dictionary.
    /// </summary>
    public class PickupDictionary : Dictionary<string, GameObject> { }

    public class PointerDictionary : Dictionary<string, GameObject> { }

    /// <summary>
    /// Simple class for a machine dictionary.
    /// </summary>
    public class MachineDictionary : Dictionary<string, GameObject> { }

    public class PortalDictionary : Dictionary<string, GameObject> { }
}
