/*
 * Builds a minimap sprite by rendering the terrain from above with a throwaway orthographic
 * camera. The static TakeSnapshot creates a temporary object holding both the camera and a
 * MapGenerator, aims the camera, and runs the coroutine on that object. The coroutine renders once
 * at end of frame, crops a centred square, downsamples it to the requested resolution and
 * optionally smooths it. It then assigns the sprite and destroys the render texture, camera and
 * temporary object.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Collections;

public class MapGenerator : MonoBehaviour {

	public IEnumerator TakeSnapshot(Camera cam, Image targetImage, int mapResolution, bool smooth, GameObject generator) {
		float screenW = Screen.width;
		float screenH = Screen.height;
		Rect camRect = new Rect();
		// Crops a centred square as tall as the screen; for example, a 1920x1080 screen gives x
		// 420 and width 1080.
		camRect.x = (screenW - screenH) / 2;
		camRect.y = 0;
		camRect.width = screenH;
		camRect.height = screenH;

		Texture2D mapTexture = new Texture2D(mapResolution, mapResolution, TextureFormat.RGB24, false);
		yield return new WaitForEndOfFrame();

		RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 24);
		cam.targetTexture = rt;
		cam.Render();
		RenderTexture.active = rt;
		Texture2D tmp = new Texture2D(Screen.height, Screen.height);

		// Copies the square from the active render texture into the bottom-left of tmp.
		tmp.ReadPixels(camRect, 0, 0, false);
		tmp.Apply();

		Color[] newColors = new Color[mapResolution * mapResolution];

		// Source pixels per output pixel, sampled nearest-neighbour; for example, 1080 source
		// pixels over 512 outputs gives a step of about 2.11.
		float step = (float)tmp.width / (float)mapResolution;

		for(int x = 0; x < mapResolution; x++) {
			for(int y = 0; y < mapResolution; y++) {
				if(!smooth) {
					newColors[y * mapResolution + x] = tmp.GetPixel((int)(x * step), (int)(y * step));
				} else {
					Color col = tmp.GetPixel((int)(x * step), (int)(y * step));
					// The centre sample weighs 4 and each existing neighbour weighs 1, divided by
					// the total. Interior pixels divide by 8, edge pixels by 7 and corner pixels
					// by 6.
					col *= 4;
					float divideBy = 4;
					if(y > 0) {
						col += tmp.GetPixel((int)(x * step), (int)((y - 1) * step));
						divideBy++;
					}
					if(y < (mapResolution - 1)) {
						col += tmp.GetPixel((int)(x * step), (int)((y + 1) * step));
						divideBy++;
					}
					if(x > 0) {
						col += tmp.GetPixel((int)((x - 1) * step), (int)(y * step));
						divideBy++;
					}
					if(x < (mapResolution - 1)) {
						col += tmp.GetPixel((int)((x + 1) * step), (int)(y * step));
						divideBy++;
					}
					col /= divideBy;
					newColors[y * mapResolution + x] = col;
				}
			}
		}

		mapTexture.SetPixels(newColors);
		mapTexture.Apply();
		Destroy(tmp);

		// A pivot of Vector2.zero places the sprite origin at its bottom-left corner.
		targetImage.sprite = Sprite.Create(mapTexture, new Rect(0, 0, mapResolution, mapResolution), Vector2.zero);

		cam.targetTexture = null;
		RenderTexture.active = null;
		// In the static path, generator and cam.gameObject are the same temporary object, so this
		// removes the whole helper.
		Destroy(rt);
		cam.enabled = false;
		Destroy(generator);
		Destroy(cam.gameObject);
	}

	public static void TakeSnapshot(Terrain terrain, Image targetImage, int mapResolution = 512, bool smoothing = true) {
		GameObject gob = new GameObject("REMOVE ME");
		MapGenerator gen = gob.AddComponent<MapGenerator>();
		Camera cam = gob.AddComponent<Camera>();
		gob.transform.position = new Vector3(terrain.transform.position.x + terrain.terrainData.size.x / 2, 100f, terrain.transform.position.z + terrain.terrainData.size.z / 2);
		gob.transform.rotation = Quaternion.LookRotation(Vector3.down, Vector3.forward);
		cam.orthographic = true;
		// Orthographic size is half the vertical view, so the square crop spans the terrain's full
		// z extent and the same distance in x.
		cam.orthographicSize = (terrain.terrainData.size.z / 2);
		// The lowest depth makes this camera draw before the scene cameras while it is still
		// enabled.
		cam.depth = -999;

		gen.StartCoroutine(gen.TakeSnapshot(cam, targetImage, mapResolution, smoothing, gen.gameObject));
	}
}
