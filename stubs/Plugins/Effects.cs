// Stand-ins for the visual effect plug-ins (Detonator explosions, the Blur and Depth of Field
// image effects, the portal's mirror reflection, the stereo 3D camera): components with the fields
// and methods the game calls; they draw nothing.
using UnityEngine;

public class Detonator : MonoBehaviour
{
    public void Explode()
    {
    }
}

public class BlurEffect : MonoBehaviour
{
}

public class DepthOfField : MonoBehaviour
{
    public Transform objectFocus;
}

public class MirrorReflection : MonoBehaviour
{
    public Transform reflectionSource;
}

public class Stereo3D : MonoBehaviour
{
    public Material stereoMaterial;

    public void ResetMainCamera()
    {
    }
}
