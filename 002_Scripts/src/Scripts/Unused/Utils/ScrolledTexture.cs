/*
 * Scrolls the renderer's main texture each frame by speed times elapsed time, starting from the
 * offset the material already has, so speed is in texture units per second regardless of frame
 * rate.
 */
using UnityEngine;

public class ScrolledTexture : MonoBehaviour {
    // Public variables
    public Vector2 speed = Vector2.zero;

    private Material material;

    // Local variables
    private Vector2 offset = Vector2.zero;

    private void Start() {
        material = GetComponent<Renderer>().material;
        offset = material.GetTextureOffset("_MainTex");
    }

    private void Update() {
        offset += speed * Time.deltaTime;

        material.SetTextureOffset("_MainTex", offset);
    }
} // end ScrolledTexture
