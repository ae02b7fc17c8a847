/*
 * Keeps a GUITexture icon over its parent's on-screen position while the level editor exists, and
 * hides it when the editor's matching display flag is off.
 */
using UnityEngine;

public class Icon : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if (LevelEditor.instance != null)
        {
            // The icon kind is told apart only by its texture's name; a texture with any other
            // name is never hidden by these flags.
            if (!LevelEditor.instance.displayMachineIcons && guiTexture.texture.name == "MachineIcon")
            {
                guiTexture.enabled = false;
                return;
            }

            if (!LevelEditor.instance.displayPlatformIcons && guiTexture.texture.name == "PlatformIcon")
            {
                guiTexture.enabled = false;
                return;
            }

            if (!LevelEditor.instance.displayRigidBodyIcons && guiTexture.texture.name == "RigidBodyIcon")
            {
                guiTexture.enabled = false;
                return;
            }
            guiTexture.enabled = true;

            Rect inset = guiTexture.pixelInset;
            inset.width = guiTexture.texture.width;
            inset.height = guiTexture.texture.height;
            // Negative half sizes centre the image on the transform; a 64 by 32 texture gives an
            // inset of x -32, y -16.
            inset.x = -(guiTexture.texture.width * 0.5f);
            inset.y = -(guiTexture.texture.height * 0.5f);
            guiTexture.pixelInset = inset;

            //Get screen position of the parent
            Vector2 pos = Camera.mainCamera.WorldToScreenPoint(transform.parent.position);


            Vector3 screenPos = Vector3.zero;
            // GUITexture positions use 0 to 1 screen fractions, so pixels are divided by screen
            // size; a parent at x 960 on a 1920-wide screen gives 0.5.
            screenPos.x = pos.x / Screen.width;
            screenPos.y = pos.y / Screen.height;
            transform.position = screenPos;
        }
        else
        {
            guiTexture.enabled = false;
        }
	}
}
