using com.mirifen.fw.ui;
using UnityEngine;

/// <summary>
/// This stretches the background texture based on the screen size
/// </summary>
public class StretchedTexture : MonoBehaviour {
    public int _textureSize = 32; // 32units pixels on 32x32 image

    // Use this for initialization
    private void Start() {
        // The scale is set once, to the screen size in pixels. Later resolution changes are not
        // applied.
        float width = Screen.width;
        float height = Screen.height;

        // Resize texture to fit the screen
        transform.localScale = new Vector3(width, height, 1f);
    }
} // end StretchedTexture
