/*
 * Pairs the two PortalPoint ends. Each end reads this pair from its parent object to find the
 * other end.
 */
using UnityEngine;

public class PortalParent : MonoBehaviour {

	public PortalPoint pointA;
	public PortalPoint pointB;
}
