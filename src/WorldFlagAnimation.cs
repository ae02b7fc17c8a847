using UnityEngine;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Reads the flag animations' XML a share at a time: readXML takes up to a number of shapes on
/// each call, and percLoaded tells how far it has got.
/// </summary>
public static class WorldFlagAnimation
{
    private static List<TextAsset> m_queued = new List<TextAsset>();

    private static int m_shapesTotal = 0;
    private static int m_shapesRead = 0;

    /// <summary>
    /// Share of the queued shapes read so far, 0 to 100; 100 when nothing is queued.
    /// </summary>
    public static int percLoaded
    {
        get { return m_shapesTotal == 0 ? 100 : 100 * m_shapesRead / m_shapesTotal; }
    }

    /// <summary>
    /// Queues an animation's XML.
    /// </summary>
    public static void Add(TextAsset animationXml)
    {
        m_queued.Add(animationXml);
    }

    /// <summary>
    /// Reads up to maxShapes more shapes (elements named "shape") of the queued documents, and
    /// answers whether every queued shape has now been read.
    /// </summary>
    public static bool readXML(int maxShapes)
    {
        foreach (TextAsset asset in m_queued)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(asset.text);
            m_shapesTotal += doc.GetElementsByTagName("shape").Count;
        }
        m_queued.Clear();

        m_shapesRead += Mathf.Min(m_shapesTotal - m_shapesRead, maxShapes);
        return m_shapesRead == m_shapesTotal;
    }
}
