/*
 * Holds the state shared by fishing-line controllers: the rod-tip object, the rim and lure-end
 * objects, the hole centre, the rim height and a four-point LineRenderer built in Initialize.
 * Subclasses supply the behaviour for the line being down, up or in transition, plus the zoom,
 * put-down and pull-up actions.
 */
using UnityEngine;
using UnityEngine.Rendering;

public abstract class LineControllerBase : MonoBehaviour
{
	protected Color lineColor = new Color(0.2f, 0.2f, 0.2f, 1f);
	public float[] iceRimRadiuses = new float[3] { 2.23f, 2.48f, 2.98f };
	public float iceRimRadius = 2.25f;
	protected Vector3 lineUp;
	protected Vector3 lineDown;
	protected Vector3 holeCenter;
	protected Vector3 lineEndVisualOffset;
	protected Vector3 lineStartPosition;
	protected bool lineIsUp;
	protected bool hasLineStart;
	protected float iceRimHeight;
	protected LineRenderer lineRenderer;
	protected FishingScene scene;
	protected Slush slush;
	public GameObject lineStart;
	public GameObject lineMiddle;
	public GameObject lineEnd;
	public GameObject lineEndVisual;
	public GameObject lineMiddle_high;

	public Vector3 HoleCenter {
		get {
			return holeCenter;
		}
	}

	/// <summary>
	/// lineEnd must already be assigned when Awake runs, because the visual child is parented to
	/// it. The kinematic Rigidbody stops physics from moving that child.
	/// </summary>
	protected virtual void Awake()
	{
		lineEndVisual = new GameObject("LineEndVisual");
		lineEndVisual.transform.parent = lineEnd.transform;
		lineEndVisual.transform.localPosition = Vector3.zero;
		Rigidbody rigidbody = lineEndVisual.AddComponent<Rigidbody>();
		rigidbody.isKinematic = true;
	}

	public virtual void Initialize(FishingScene scene)
	{
		this.scene = scene;
		// Each call adds another LineRenderer, so Initialize should run once per controller. The
		// material is set to white so the vertex colours set next give the dark line tint.
		lineRenderer = gameObject.AddComponent<LineRenderer>();
		lineRenderer.material = Resources.Load("Materials/FishingLine") as Material;
		lineRenderer.shadowCastingMode = ShadowCastingMode.Off;
		lineRenderer.receiveShadows = false;
		lineRenderer.material.color = Color.white;
		lineRenderer.SetColors(lineColor, lineColor);
		lineRenderer.SetVertexCount(4);
		lineRenderer.receiveShadows = false;
		lineMiddle = GameObject.Find("FishingLineMiddle");
		lineEnd = GameObject.FindGameObjectWithTag("LineEnd");
		// The rim height and hole centre are sampled from FishingLineMiddle at this moment, so
		// that object must exist and sit at the rim when Initialize runs.
		iceRimHeight = lineMiddle.transform.position.y;
		holeCenter = lineMiddle.transform.position;
		// lineMiddle_high starts at the water's position and shares lineMiddle's parent, so both
		// move with the same hierarchy.
		lineMiddle_high = new GameObject("LineMiddle_high");
		lineMiddle_high.transform.position = scene.water.transform.position;
		lineMiddle_high.transform.parent = lineMiddle.transform.parent;
		slush = scene.SceneSlush;
	}

	public virtual void SetLineStart(GameObject lineStart)
	{
		this.lineStart = lineStart;
		// Unity's bool conversion also treats a destroyed object as absent. The cached position is
		// local, not world, and hasLineStart gates the subclass update methods.
		if ((bool)lineStart)
		{
			lineStartPosition = lineStart.transform.localPosition;
		}
		if ((bool)this.lineStart)
		{
			hasLineStart = true;
		}
		else
		{
			hasLineStart = false;
		}
	}

	public abstract void UpdateLineDown();

	public abstract void UpdateLineUp();

	public abstract void UpdateInTransition();

	public abstract void Hide();

	public abstract void ZoomToJig(float delay = 2.2f);

	public abstract void PutDown();

	public abstract void PullUp(GameObject fish, bool quitScene, float delay, float fishWeight);

	public abstract void MoveOffScreen();
}
