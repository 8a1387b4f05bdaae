using UnityEngine;
using UnityEngine.SceneManagement;

public class WaterDepth : MonoBehaviour
{
    #region Private

    private static Texture2D depthMap = null;

    #endregion

    // Loads the level's depth map texture from Resources/Levels/Maps.
    static void LoadDepthMap()
    {
        depthMap = Resources.Load("Levels/Maps/" + Configure.Instance.ActiveLevel + "_depth") as Texture2D;

        // Fall back to the active scene's name as the level name.
        if (depthMap == null)
        {
            Configure.Instance.ActiveLevel = SceneManager.GetActiveScene().name;
            depthMap = Resources.Load("Levels/Maps/" + Configure.Instance.ActiveLevel + "_depth") as Texture2D;
        }

    }

    // Get the depth at this location. Assumes depth map texture is at a 1:1 resolution for size.
    public static float GetWaterDepth(Vector3 worldPos)
    {
        if (!depthMap)
        {
            LoadDepthMap();
        }

        if (!depthMap)
        {
            Debug.Log("No depthmap");
            return 0;
        }

        // Convert world pos bounds to pixel space.
        int x = (int)worldPos.x;
        if(x > depthMap.width - 1)
        {
            x = depthMap.width - 1;
        }
        if(x < 0)
        {
            x = 0;
        }

        int z = (int)worldPos.z;
        if(z > depthMap.height - 1)
        {
            z = depthMap.height - 1;
        }
        if(z < 0)
        {
            z = 0;
        }

        // Read the pixel at the pixel position, and get a world space Y value for it.
        return depthMap.GetPixel(x, z).r * 20;
    }
}
