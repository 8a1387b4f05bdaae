/*
 * Replaces this object's mesh with the one from a winter or spring template object, chosen by the
 * competition season at Start. Autumn reuses the spring template. SetMesh is public and can also
 * be called directly.
 */
using UnityEngine;

using NorvaDex;

public class SeasonalMesh : MonoBehaviour {
    public GameObject winterMesh;
    public GameObject springMesh;

    void Start() {
        SetMesh(Game.CurrentCompetition.season);
    }

    public void SetMesh(Season season) {
        switch(season) {
            case Season.Winter:
                if(winterMesh != null) {
                    // A template with a SkinnedMeshRenderer copies only its mesh into this
                    // object's SkinnedMeshRenderer. Otherwise both the MeshFilter mesh and the
                    // renderer materials are copied, which needs matching components on both
                    // objects.
                    SkinnedMeshRenderer sMeshRender = winterMesh.GetComponent<SkinnedMeshRenderer>();
                    if(!sMeshRender) {
                        GetComponent<MeshFilter>().mesh = winterMesh.GetComponent<MeshFilter>().sharedMesh;
                        GetComponent<MeshRenderer>().materials = winterMesh.GetComponent<MeshRenderer>().sharedMaterials;
                    } else {
                        GetComponent<SkinnedMeshRenderer>().sharedMesh = sMeshRender.sharedMesh;
                    }
                }
                break;
            case Season.Spring:
            case Season.Autumn:
                if(springMesh != null) {
                    SkinnedMeshRenderer sMeshRender = springMesh.GetComponent<SkinnedMeshRenderer>();
                    if(!sMeshRender) {
                        // Unlike the winter case, the spring template is also searched in its
                        // children for a skinned renderer.
                        sMeshRender = springMesh.GetComponentInChildren<SkinnedMeshRenderer>();
                    }
                    if(!sMeshRender) {
                        GetComponent<MeshFilter>().mesh = springMesh.GetComponent<MeshFilter>().sharedMesh;
                        GetComponent<MeshRenderer>().materials = springMesh.GetComponent<MeshRenderer>().sharedMaterials;
                    } else {
                        GetComponent<SkinnedMeshRenderer>().sharedMesh = sMeshRender.sharedMesh;
                    }
                }
                // Any other season leaves the mesh as it is.
                break;
        }
    }
}
