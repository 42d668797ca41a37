/*
 * Scales the object and its material's texture repeat so whole tiles cover the screen; for
 * example, 1920 px at size 32 and camera scale 2 gives 30 tiles and an x scale of 960.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JalraNix.UI {

	public class TiledTexture : MonoBehaviour {

		public int _textureSize = 32;

		// Use this for initialization
		void Start() {
			float x = Mathf.Ceil(Screen.width / (_textureSize * PixelPerfectCamera.CameraScale));
			float y = Mathf.Ceil(Screen.height / (_textureSize * PixelPerfectCamera.CameraScale));

			transform.localScale = new Vector3(x * _textureSize, y * _textureSize, 1f);
			GetComponent<Renderer>().material.mainTextureScale = new Vector3(x, y, 1f);
		}
	}
}
