/*
 * Turns a screen canvas into a world-space canvas for VR and places it in the scene. Initialize
 * runs once, from Start or ShowScreen. It toggles the listed objects, makes sure BackgroundVR
 * exists when useMenuBG is set, and switches the canvas to world space. PostInitShow then adds a
 * collider and a VRTK raycaster so pointers can hit the canvas, and picks one placement: a fixed
 * menu pose, the manual pose, in front of a parent dialog canvas, or in front of the player's
 * head. Outside VR none of this runs.
 */
using NorvaDex;
using UnityEngine;
using VRTK;

/*
 * Class that handles a screen display in VR
 */
public class ScreenToVR : MonoBehaviour
{
	public GameObject[] disableObjects, enableObjects;
	public Canvas       screenCanvas;
	public bool         useMenuBG;
	public bool         isDialog;

	[Header("Set position manually")]
	public Vector3 manualPosition;
	public Vector3 manualRotation;
	[HideInInspector]
	public Quaternion manualRotationQuat;
	public float   manualScale;

	/// <summary>
	/// Guards Initialize so the canvas is converted and placed only once, even when Start and
	/// ShowScreen both run.
	/// </summary>
	private bool   initialized;

	protected virtual void Start()
	{
		Initialize();
	}

	/// <summary>
	/// Lets a caller pass the canvas a dialog should sit in front of; after the first
	/// initialization this call does nothing.
	/// </summary>
	public void ShowScreen(Canvas parentCanvas = null)
	{
		// prepare screen (was not called from Start since possible screens object is still false)
		Initialize(parentCanvas);
	}

	private void Initialize(Canvas parentCanvas = null)
	{
		if ( !Configure.Instance.VR )
		{
			return;
		}
		
		if ( initialized )
		{
			return;
		}
		
		// This is set before any setup, so every later call from Start or ShowScreen returns at
		// once.
		initialized = true;

		// setup the background
		BackgroundVR bg =
			ScreenManager.Instance.gameObject.GetComponent<BackgroundVR>();

		// add background logic if needed
		if ( !bg && useMenuBG )
		{
			// BackgroundVR is added to ScreenManager's object only when the menu background is
			// wanted and none exists yet; an existing one is kept either way.
			bg = ScreenManager.Instance
			.gameObject.AddComponent<BackgroundVR>();
		}

		// disable non-necessary objects
		if ( disableObjects != null )
		{
			foreach ( var o in disableObjects )
			{
				o.SetActive(false);
			}
		}

		if ( enableObjects != null )
		{
			foreach ( var o in enableObjects )
			{
				o.SetActive(true);
			}
		}

		// if TIP canvas is used -> convert screen/canvas to world space canvas
		if ( !screenCanvas )
		{
			// With no canvas assigned, the first Canvas on this object or its children is used,
			// and it must exist for the lines below.
			screenCanvas = GetComponentInChildren<Canvas>();
		}

		screenCanvas.renderMode = RenderMode.WorldSpace;
		// Camera.main is read once at this point and becomes the world-space canvas's event
		// camera.
		screenCanvas.worldCamera = Camera.main;

		// move screen/canvas ingame & set to world space mode

		PostInitShow(parentCanvas);

	}

	private void PostInitShow(Canvas parentCanvas = null)
	{
        // colllider has to be for the screen canvas
        if (!screenCanvas.GetComponent<BoxCollider>()) {
            // The collider is added only when none exists; it matches the rect in canvas-local
            // units, is 1 unit deep and sits 1 unit forward.
            BoxCollider col = screenCanvas.gameObject.AddComponent<BoxCollider> ();
            RectTransform rect = screenCanvas.GetComponent<RectTransform> ();
            col.size = new Vector3 (rect.rect.width, rect.rect.height, 1);
            col.center = new Vector3 (0, 0, 1);
        }

        // The raycaster together with the collider is what VRTK pointers use to interact with this
        // canvas.
        screenCanvas.gameObject.AddComponent<VRTK_UIGraphicRaycaster>();

		if ( parentCanvas != null )
		{
			// A parent canvas forces dialog placement, but useMenuBG or a manual position still
			// take precedence in the chain below.
			isDialog = true;
		}
		
		if ( useMenuBG )
		{
			// move screen/canvas ingame & set to world space mode
			screenCanvas.transform.localPosition = new Vector3(35.67584f, 3.75f, 23.28515f);
			screenCanvas.transform.localRotation = Quaternion.Euler(0, 33.07545f, 0);
			screenCanvas.transform.localScale = new Vector3(.0075f, .0075f, .0075f);
		}
		else if ( manualPosition != Vector3.zero )
		{
			// A zero manualPosition counts as unset, so a screen placed exactly at local origin
			// falls through to dialog or player placement.
			screenCanvas.transform.localPosition = manualPosition;
			// A quaternion left at identity is built from the manualRotation Euler angles, and any
			// non-identity value already set is kept.
			if (manualRotationQuat == Quaternion.identity) {
				manualRotationQuat = Quaternion.Euler (manualRotation);
			}
			screenCanvas.transform.localRotation	= manualRotationQuat;
			screenCanvas.transform.localScale = Vector3.one * manualScale;
		}
		else if ( isDialog )
		{
			if ( parentCanvas == null )
			{
				// With no parent given, the top scene from ScreenManager is searched for a canvas;
				// a missing scene or canvas logs a warning and falls back to MoveToPlayer.
				GameObject screenObject = ScreenManager.Instance.PeekScene();

				// get canvas
				if ( !screenObject )
				{
					Debug.LogWarning("No parent found from ScreenManager PeekScene! " );
					MoveToPlayer();
					return;
				}
				
				parentCanvas = screenObject.transform
					.GetComponentFromChildrenRecursive<Canvas>();
				
				if ( parentCanvas == null )
				{
					Debug.LogWarning("No canvas in parent! " + parentCanvas, screenObject.transform);
					MoveToPlayer();
					return;
				}
			}
			
			// move screen/canvas ingame & set to world space mode
			Transform parentTr = parentCanvas.transform;
			screenCanvas.transform.position = parentTr.position;
			screenCanvas.transform.rotation = parentTr.rotation;
			// The canvas copies the parent's world pose, and the parent's lossyScale is used as
			// its own local scale.
			screenCanvas.transform.localScale = parentTr.lossyScale;
			// The canvas is moved along its negative forward axis by its own vertical world scale,
			// so it sits just off the parent's plane instead of overlapping it.
			screenCanvas.transform.Translate( -screenCanvas.transform.forward * screenCanvas.transform.lossyScale.y, Space.World);
		}
		else
		{
			MoveToPlayer();
		}
	}

	/// <summary>
	/// Places the canvas about one rig-scale unit in front of the SteamVR head at the head's
	/// horizontal facing, keeps it above the active terrain, and turns it to face along the line
	/// from head to canvas.
	/// </summary>
	protected virtual void MoveToPlayer()
	{
		if ( !Configure.Instance.VR )
		{
			return;
		}
		
		SteamVR_Camera steamVrRig = SteamVR_Render.Top();
		if ( !steamVrRig )
		{
			Debug.LogWarning("No top found from SteamVR_Render");
			return;
		}
		
		RectTransform rect      = screenCanvas.GetComponent<RectTransform>();
		float         pivot     = rect.pivot.y;
		
		// The top SteamVR camera's offset transform supplies the head position, the facing and the
		// rig scale used below.
		Transform steamVrTrans  = steamVrRig.offset;
		Transform canvasTrans   = screenCanvas.transform;
		
		float scale             = steamVrTrans.lossyScale.y;
		// Canvas size follows the rig scale; a rig lossyScale.y of 2 gives a local scale of
		// 0.0015.
		canvasTrans.localScale  = new Vector3(0.00075f, 0.00075f, 0.00075f) * scale;

		Vector3 head2D = steamVrTrans.forward;
		head2D.y       = 0;
		// Dropping the vertical part keeps the screen level when the user looks up or down;
		// looking straight up gives a zero vector, which places the screen at head position.
		head2D         = head2D.normalized;
		
		// Lowering by pivot times half the world height: with pivot 0.5, sizeDelta.y 800 and scale
		// 0.00075, the canvas drops 0.15 units below head level.
		Vector3 screenPos = steamVrTrans.position
			+ ( head2D * scale )
			- ( Vector3.up * pivot * rect.sizeDelta.y * rect.localScale.y * 0.5f );
		
		canvasTrans.position = screenPos;

		if ( Terrain.activeTerrain )
		{
			float terrainHeight  = Terrain.activeTerrain.SampleHeight(canvasTrans.position);
			terrainHeight       += pivot * rect.sizeDelta.y * rect.localScale.y;
			// The canvas y is clamped to at least terrain height plus pivot times the world
			// height; with the numbers above, that is 0.3 units above the ground.
			canvasTrans.position = new Vector3(canvasTrans.position.x,
			                                   Mathf.Clamp(canvasTrans.position.y, terrainHeight, float.MaxValue),
			                                   canvasTrans.position.z);
		}

		// look at the direction that user is looking
		Vector3 headLook2D = canvasTrans.position + (canvasTrans.position - steamVrTrans.position);
		// The look target mirrors the head through the canvas at the canvas's own height, so
		// LookAt turns the canvas away from the user without tilting it.
		headLook2D.y = canvasTrans.position.y;
		canvasTrans.LookAt(headLook2D);
	}
}
