/*
 * Empty component with no fields or methods and no behaviour.
 */
using UnityEngine;

public class PlatformParent : MonoBehaviour {
}
