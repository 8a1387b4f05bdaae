/*
 * Retextures the active terrain's splat layers for the competition season in Awake, then removes
 * itself. Texture set i supplies the seasonal diffuse and normal maps for layer i. Missing
 * textures leave that layer as it was.
 */
using UnityEngine;
using NorvaDex;

public class SeasonalTerrain : MonoBehaviour {
    /// <summary>
    /// Internal codes that only choose a field in a TextureSet; Awake maps the Season enum onto
    /// them.
    /// </summary>
    private const int WINTER = 0;
    private const int SPRING = 1;
    private const int AUTUMN = 2;

    [SerializeField]
    protected TextureSet[] mapTextures;

    [System.Serializable]
    public class TextureSet {
        public Texture2D winterTexture;
        public Texture2D winterNormalMap;
        public Texture2D springTexture;
        public Texture2D springNormalMap;
        public Texture2D autumnTexture;
        public Texture2D autumnNormalMap;

        /// <summary>
        /// An unknown code returns null, which SetTextures treats as keep the layer.
        /// </summary>
        public Texture2D GetTexture(int season) {
            switch(season) {
                case WINTER:
                    return winterTexture;
                case SPRING:
                    return springTexture;
                case AUTUMN:
                    return autumnTexture;

                default:
                    return null;
            }
        }

        public Texture2D GetNormalMap(int season) {
            switch(season) {
                case WINTER:
                    return winterNormalMap;
                case SPRING:
                    return springNormalMap;
                case AUTUMN:
                    return autumnNormalMap;

                default:
                    return null;
            }
        }
    }

    void Awake() {
        TerrainData tData = Terrain.activeTerrain.terrainData;
        // The modified array is assigned back to the terrain data below, which is what applies the
        // change.
        SplatPrototype[] splatProtos = tData.splatPrototypes;

        // Any other season writes the array back unchanged.
        switch(Game.CurrentCompetition.season) {
            case Season.Winter:
                splatProtos = SetTextures(splatProtos, WINTER);
                break;
            case Season.Spring:
                splatProtos = SetTextures(splatProtos, SPRING);
                break;
            case Season.Autumn:
                splatProtos = SetTextures(splatProtos, AUTUMN);
                break;
        }

        tData.splatPrototypes = splatProtos;
        Destroy(this);
    }

    /// <summary>
    /// Stops at the shorter array. For example, four layers and two sets change only layers 0 and
    /// 1. A normal map is only replaced when its texture is too, so a missing normal keeps the old
    /// one. The array is edited in place and returned.
    /// </summary>
    private SplatPrototype[] SetTextures(SplatPrototype[] original, int season) {
        Texture2D tex = null;
        Texture2D normal = null;
        for(int i = 0; i < original.Length && i < mapTextures.Length;i++) {
            tex = mapTextures[i].GetTexture(season);
            normal = mapTextures[i].GetNormalMap(season);
            if(tex != null) {
                original[i].texture = tex;
                if(normal != null) {
                    original[i].normalMap = normal;
                }
            }
            tex = normal = null;
        }
        return original;
    }
}
