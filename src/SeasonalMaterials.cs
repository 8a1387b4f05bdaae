/*
 * Swaps this MeshRenderer's materials for seasonal variants once at Start, then removes the
 * component. Each entry matches renderer slots by material name and supplies a replacement for
 * winter, spring and autumn.
 */
using UnityEngine;

using NorvaDex;

public class SeasonalMaterials : MonoBehaviour {
    [System.Serializable]
    public struct ReplacableMaterial {
        public Material material;
        public Material winterMaterial;
        public Material springMaterial;
        public Material autumnMaterial;
    };

    public ReplacableMaterial[] materialsToReplace;

    // Use this for initialization
    void Start() {
        if(materialsToReplace == null) {
            Destroy(this);
            return;
        }

        MeshRenderer renderer = GetComponent<MeshRenderer>();
        // Renderer.sharedMaterials returns a copy of the array, so the edits take effect only when
        // it is assigned back below.
        Material[] mats = renderer.sharedMaterials;
        for(int i = 0;i < materialsToReplace.Length;i++) {
            for(int j = 0;j < mats.Length;j++) {
                // Matching is by name, so every slot whose material has that name is replaced. For
                // example, in winter an entry with "Grass" and a winter "GrassSnow" turns every
                // "Grass" slot into "GrassSnow".
                if(mats[j].name == materialsToReplace[i].material.name) {
                    switch(Game.CurrentCompetition.season) {
                        case Season.Autumn:
                            if(materialsToReplace[i].autumnMaterial != null) {
                                mats[j] = materialsToReplace[i].autumnMaterial;
                            }
                            break;
                        case Season.Spring:
                            if(materialsToReplace[i].springMaterial != null) {
                                mats[j] = materialsToReplace[i].springMaterial;
                            }
                            break;
                        case Season.Winter:
                            if(materialsToReplace[i].winterMaterial != null) {
                                mats[j] = materialsToReplace[i].winterMaterial;
                            }
                            break;

                        // Any other season value leaves the slot unchanged.
                        default:
                            break;
                    }
                }
            }
        }

        renderer.sharedMaterials = mats;
        // The component removes itself after a single pass, so a later season change is not picked
        // up.
        Destroy(this);
    }
}
