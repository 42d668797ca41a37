using com.mirifen.fw.ui;
using UnityEngine;

/// <summary>
/// Attach this script to a plane with the material's "Wrap Mode" set to "Repeat".
/// This will then repeat a texture a number of times across the plane.
/// </summary>
public class TiledTexture : MonoBehaviour {
    public int _textureSize = 32; // 32units pixels on 32x32 image

    // Use this for initialization
    private void Start() {
        // Use float to allow for fractional values for higher # of repeated textures
        float width = Mathf.Ceil(Screen.width / (_textureSize * PixelPerfectCamera.CameraScale));
        // CameraScale comes from PixelPerfectCamera.Refresh, which Awake runs before any Start in
        // the scene. Example: a screen 1536 pixels high, CameraScale 2 and size 32 give ceil(1536
        // / 64) = 24 tiles, and a height of 768 units.
        float height = Mathf.Ceil(Screen.height / (_textureSize * PixelPerfectCamera.CameraScale));

        // Resize texture to fit the screen
        transform.localScale = new Vector3(width * _textureSize, height * _textureSize, 1f);
        // Repeats the texture width by height times. This needs the material's wrap mode set to
        // Repeat.
        GetComponent<Renderer>().material.mainTextureScale = new Vector3(width, height, 1f);
    }
} // end TiledTexture
