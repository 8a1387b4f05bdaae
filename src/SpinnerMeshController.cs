/*
 * Holds inspector references to a spinner's flap and body meshes and renderers and to its hook
 * object.
 */
using UnityEngine;

public class SpinnerMeshController : MonoBehaviour
{
	public MeshFilter spinnerFlapMesh;

	public MeshRenderer spinnerFlapRenderer;

	public MeshFilter spinnerMesh;

	public MeshRenderer spinnerRenderer;

	public GameObject hook;
}
