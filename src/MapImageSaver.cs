/*
 * Renders a map camera into an offscreen texture and writes the result to a PNG file, in the
 * editor only. The image can be smoothed, tinted around a start point and stamped with a centred
 * banner. It is then downscaled to 512×512 on the GPU before encoding. The finally block frees the
 * render texture and textures and destroys the camera and generator, whether the save succeeds or
 * returns early.
 */
using UnityEngine;

public class MapImageSaver : MonoBehaviour {

	public Texture2D startAreaBanner;

	private const int startColorStrength = 5;

	private static Color startAreaColor = Color.red;

	public void SaveSnapshot(Camera cam, Texture2D texture, int mapResolution, bool smooth, GameObject generator, string path, float startPosX = 0, float startPosY = 0, float startPosRadius = 0) {
		Texture2D screenShot = new Texture2D(mapResolution, mapResolution);
		RenderTexture rt = new RenderTexture(mapResolution, mapResolution, 24);
		Texture2D smoothedScreenShot = new Texture2D(mapResolution, mapResolution, TextureFormat.RGB24, true);

		try {
			// In play mode nothing is saved; the passed camera, generator and texture are
			// destroyed instead.
			if (Application.isPlaying) {
				Debug.LogError("Cannot take snapshot while playing");
				if (generator) {
					Destroy(generator);
				}
				if (cam) {
					Destroy(cam.gameObject);
				}
				Destroy(texture);
				return;
			}

			MapData.SnapshotLightActive(true);

			Rect rect = new Rect();
			rect.x = 0;
			rect.y = 0;
			rect.width = mapResolution;
			rect.height = mapResolution;

			cam.targetTexture = rt;
			cam.Render();

			RenderTexture.active = rt;
			screenShot.ReadPixels(rect, 0, 0, true);
			// explicitly apply color values to the GPU.
			screenShot.Apply();

			Color[] averagedPixels = new Color[mapResolution * mapResolution];

			// The screenshot is created at mapResolution, so this ratio is 1 and each output pixel
			// samples the same source pixel.
			float incrementValue = (float)screenShot.width / mapResolution;

			// An orthographic camera shows twice its orthographicSize in world units, so this
			// gives pixels per world unit; 1024 pixels over a size of 256 gives 2.
			float ppu = (float)mapResolution / cam.orthographicSize / 2f;

			Vector2 startPos = new Vector2(startPosX * ppu, startPosY * ppu);

			for (int x = 0; x < mapResolution; x++) {
				for (int y = 0; y < mapResolution; y++) {
					Color p = screenShot.GetPixel((int)(x * incrementValue), (int)(y * incrementValue));
					if (!smooth) {
						// Row-major index, matching the order SetPixels expects: rows from the
						// bottom, left to right.
						averagedPixels[y * mapResolution + x] = p;
						continue;
					}
					// The centre pixel weighs 4 and each neighbour that exists weighs 1. An
					// interior pixel divides by 8, and a corner pixel divides by 6 because it has
					// only two neighbours.
					p *= 4;
					float divider = 4;

					// Pixels within twice startPosRadius pixels of the start point get red mixed
					// in at weight 5. An interior one becomes (4c + 5·red + neighbours) / 13.
					if (startPosRadius > 0 && Vector2.Distance(new Vector2(x, y), startPos) <= startPosRadius * 2) {
						p += (startAreaColor * startColorStrength);
						divider += startColorStrength;
					}
					if (y > 0) {
						p += screenShot.GetPixel((int)(x * incrementValue), (int)((y - 1) * incrementValue));
						divider++;
					}
					if (y < mapResolution - 1) {
						p += screenShot.GetPixel((int)(x * incrementValue), (int)((y + 1) * incrementValue));
						divider++;
					}
					if (x > 0) {
						p += screenShot.GetPixel((int)((x - 1) * incrementValue), (int)(y * incrementValue));
						divider++;
					}
					if (x < mapResolution - 1) {
						p += screenShot.GetPixel((int)((x + 1) * incrementValue), (int)(y * incrementValue));
						divider++;
					}
					p = p / divider;
					averagedPixels[y * mapResolution + x] = p;
				}
			}

			smoothedScreenShot.SetPixels(averagedPixels);

			if (startAreaBanner != null) {
				Color[] banner = startAreaBanner.GetPixels();

				for (int tx = 0; tx < startAreaBanner.width; tx++) {
					for (int ty = 0; ty < startAreaBanner.height; ty++) {
						// Banner pixels with any alpha replace the map pixel outright, without
						// blending, and the banner is centred on the start position.
						if (banner[tx + startAreaBanner.width * ty].a > 0) {
							smoothedScreenShot.SetPixel((int)(startPos.x) + tx - startAreaBanner.width / 2, (int)(startPos.y) + ty - startAreaBanner.height / 2, banner[tx + startAreaBanner.width * ty]);
						}
					}
				}
			}

			MapData.SnapshotLightActive(false);

			smoothedScreenShot.Apply();
			texture = smoothedScreenShot;

			// Resizes in place to 512×512 with a trilinear GPU draw, whatever mapResolution was.
			TextureScaler.scale(texture, 512, 512, FilterMode.Trilinear);

			byte[] bytes = texture.EncodeToPNG();
			System.IO.File.WriteAllBytes(path, bytes);

			Debug.Log("Saved map image: " + path);
		}

		finally {
			// Runs on both the early return and the normal path, so the camera is detached and the
			// active render texture cleared before anything is destroyed.
			cam.targetTexture = null;
			RenderTexture.active = null;

			DestroyImmediate(rt);

			cam.enabled = false;

			DestroyImmediate(generator);
			DestroyImmediate(texture);
			DestroyImmediate(smoothedScreenShot);
			DestroyImmediate(cam);
			DestroyImmediate(screenShot);
		}
	}
}
