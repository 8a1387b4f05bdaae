/*
 * Rescales a texture on the GPU. The source is drawn to fill a render texture of the new size, and
 * the pixels are read back from it. `scaled` reads them into a new texture, while `scale` resizes
 * the given texture and overwrites it. Both depend on the helper leaving its render texture as the
 * active target, so the readback must follow right after it.
 */
using UnityEngine;

public class TextureScaler {

	public static Texture2D scaled(Texture2D src, int width, int height, FilterMode mode = FilterMode.Trilinear) {
		Rect texR = new Rect(0, 0, width, height);
		_gpu_scale(src, width, height, mode);

		//Get rendered data back to a new texture
		Texture2D result = new Texture2D(width, height, TextureFormat.ARGB32, true);
		result.Resize(width, height);
		// Reads from the render target that _gpu_scale left active, not from src.
		result.ReadPixels(texR, 0, 0, true);
		RenderTexture rtt = RenderTexture.active;
		RenderTexture.active = null;
		rtt.Release();
		result.Apply(true);
		return result;
	}

	public static void scale(Texture2D tex, int width, int height, FilterMode mode = FilterMode.Trilinear) {
		Rect texR = new Rect(0, 0, width, height);
		_gpu_scale(tex, width, height, mode);

		// Update new texture
		tex.Resize(width, height);
		tex.ReadPixels(texR, 0, 0, true);
		RenderTexture rtt = RenderTexture.active;
		RenderTexture.active = null;
		rtt.Release();
		// Uploads the read pixels and rebuilds the mipmaps, so the resized texture can be drawn.
		tex.Apply(true);
	}

	// Internal unility that renders the source texture into the RTT - the scaling method itself.
	static void _gpu_scale(Texture2D src, int width, int height, FilterMode fmode) {
		//We need the source texture in VRAM because we render with it
		src.filterMode = fmode;
		// Uploads any pending pixel changes so the draw below uses the current contents.
		src.Apply(true);

		//Using RTT for best quality and performance. Thanks, Unity 5
		RenderTexture rtt = new RenderTexture(width, height, 32);

		//Set the RTT in order to render to it
		Graphics.SetRenderTarget(rtt);

		//Setup 2D matrix in range 0..1, so nobody needs to care about sized
		GL.LoadPixelMatrix(0, 1, 1, 0);

		//Then clear & draw the texture to fill the entire RTT.
		GL.Clear(true, true, new Color(0, 0, 0, 0));
		Graphics.DrawTexture(new Rect(0, 0, 1, 1), src);
	}
}
