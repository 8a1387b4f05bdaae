/*
 * Builds a flat disc mesh marking the start area and fades it in and out around competition
 * events. In free competitions it deactivates itself in Start. Otherwise it fades out when the
 * competition starts. In both cases it is reactivated and faded in when sixty seconds are left.
 * Both fades only act after Generate has created the renderer; before that they end at once.
 */
using UnityEngine;
using System.Collections;

public class StartAreaGenerator : MonoBehaviour {

    
    public Material material;
    public Color color;
    private Mesh newMesh;
    private MeshRenderer newRenderer;

    public int resolution = 36;

    void Awake() {
        // Subscribing in Awake keeps this handler registered even after Start deactivates the
        // object, so the sixty-second event can still reactivate it.
        LevelScene.On60SecondsLeft += EnableParticles;
    }

	void Start () {
		if(Game.CurrentCompetition.competitionType != CompetitionType.Free) {
			LevelScene.OnCompetitionStart += DisableParticles;
		}
		else {
			gameObject.SetActive(false);
		}
		
	}

	void OnDestroy() {
        LevelScene.On60SecondsLeft -= EnableParticles;
        LevelScene.OnCompetitionStart -= DisableParticles;
    }
    private void EnableParticles() {
        gameObject.SetActive(true);
        StartCoroutine(FadeIn());
    }
    private void DisableParticles() {
        if(gameObject.activeInHierarchy) {
            StartCoroutine(FadeOut());
        }
    }
    private IEnumerator FadeIn() {
        if(!newRenderer)
            yield break;
        Material mat = newRenderer.material;
        Color col = mat.color;
        float a = col.a;
        a = 0;
        // Always starts from alpha 0 and rises by 2 per second; for example, a target alpha of 0.5
        // takes about 0.25 seconds. The final set snaps exactly to the target.
        while(a < color.a) {
            a += 2 * Time.deltaTime;
            col.a = a;
            mat.SetColor("_Color", col);
            yield return null;
        }
        col.a = color.a;
        mat.SetColor("_Color", col);
    }
    private IEnumerator FadeOut() {
        if(!newRenderer)
            yield break;
        Material mat = newRenderer.material;
        Color col = mat.color;
        float a = col.a;
        // Falls from the current alpha at 1 per second, may end slightly below zero, and then
        // deactivates the object.
        while(a > 0) {
            a -= Time.deltaTime;
            col.a = a;
            mat.SetColor("_Color", col);
            yield return null;
        }
        col.a = a;
        mat.SetColor("_Color", col);
        gameObject.SetActive(false);
    }

	public void Generate(float size) {
		GameObject gob = new GameObject("CHILD");
		gob.transform.parent = transform;
		gob.transform.localPosition = Vector3.up * 0.1f;
		newRenderer = gob.AddComponent<MeshRenderer>();
		newMesh = new Mesh();

		// Each wedge gets its own three vertices, the centre and two rim points, with no sharing.
		// For example, resolution 36 gives 108 vertices and 10-degree wedges.
		Vector3[] verts = new Vector3[resolution * 3];
		float angle = 360f / resolution;
		for(int i = 0; i < resolution; i++) {

			verts[i * 3] = Vector3.zero;
			verts[i * 3 + 1] = (Quaternion.AngleAxis((angle * i), Vector3.up)) * Vector3.forward * size;
			verts[i * 3 + 2] =  Quaternion.AngleAxis((angle * (i + 1)), Vector3.up) * Vector3.forward * size;
			
		}

		newMesh.vertices = verts;

		int[] t = new int[3 * resolution];
		for(int i = 0; i < t.Length; i++) {
			// Sequential indices make each vertex triple one triangle in its stored order.
			t[i] = i;
		}
		newMesh.triangles = t;

		Vector2[] uv = new Vector2[newMesh.vertices.Length];
		for(int i = 0; i < verts.Length; i += 3) {
            
            // The centre maps to u 0 and the rim to u 1, so the texture's u coordinate runs
            // outward from the centre.
            uv[i] = new Vector2(0, 0.5f);
			uv[i + 1] = new Vector2(1, 1);
			uv[i + 2] = new Vector2(1, 0);
		}
		newMesh.uv = uv;

		newMesh.RecalculateNormals();
		newMesh.RecalculateBounds();

        // The shader receives the parent's world position and the disc radius. The colour is then
        // set through the renderer's material, which Unity instantiates per renderer, so the
        // shared material asset keeps its own colour.
        material.SetVector("_StartArea", transform.position);
        material.SetFloat("_Radius", size);
		newRenderer.material = material;
		newRenderer.material.color = color;
		MeshFilter mf = gob.AddComponent<MeshFilter>();
		mf.mesh = newMesh;
	}

}
