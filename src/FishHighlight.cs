/*
 * Highlights a fish model under the mouse, shows its species and weight in the highlight panel,
 * and makes the fish jump when clicked. The root component adds child copies of itself to the
 * skinned mesh and to every collider. The children forward mouse events to the root, and the root
 * toggles the outline on the mesh copy. Clicks, drag and velocity act on the rigidbodies the root
 * gathers.
 */
using UnityEngine;

public class FishHighlight : HighlightObject, Clickable {

	bool isChild = false;
	FishHighlight root;
	FishHighlight mesh;
	float weight;
	int fishType;


	bool highLighted = false;

	float _drag;
	Vector3 _velocity = new Vector3();
    Rigidbody body;

	[SerializeField]
	SkinnedMeshRenderer meshRenderer;

	Rigidbody[] rigidBodies;

	protected override void Start() {
        body = GetComponent<Rigidbody>();

        //Make sure we only execute this once
		if(isChild) {
			return;
		}
        base.Start();
		if(!meshRenderer) {
			meshRenderer = transform.GetComponentInChildren<SkinnedMeshRenderer>();
		}
		// Start on these copies runs later, after isChild is set below, so the check above stops
		// them from adding copies of their own.
		mesh = meshRenderer.gameObject.AddComponent<FishHighlight>();
		mesh.isChild = true;
		mesh.root = this;

        // The mesh copy owns this subscription and removes it in its own OnDestroy; opening the
        // equipment panel clears any active highlight.
        EquipmentPanel.PanelOpen += mesh.OnPanelOpen;

		Collider[] c = transform.GetComponentsInChildren<Collider>();
		for(int i = 0; i < c.Length; i++) {
			var highlighter = c[i].gameObject.AddComponent<FishHighlight>();
			highlighter.isChild = true;
			highlighter.root = this;
		}

		rigidBodies = transform.GetComponentsInChildren<Rigidbody>();
	}

    void OnPanelOpen(EquipmentPanel panel) {
        if(highLighted) {
            Highlight(false);
        }
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        EquipmentPanel.PanelOpen -= OnPanelOpen;
    }

    public override void OnMouseEnter () {
		if(isChild) {
			root.OnMouseEnter();
		} else {
			if(!mesh.highLighted) {
				mesh.Highlight(true);
			}
		}
	}

	public override void OnMouseExit () {
		if(isChild) {
			root.OnMouseExit();
		} else {
			if(mesh.highLighted) {
				mesh.Highlight(false);
			}
		}
	}

	protected override void Highlight(bool showOutline = true) {
        // While the equipment panel is showing, a new highlight is refused, but an existing one
        // can still be removed.
        if(EquipmentPanel.PanelDisplaying && !highLighted) {
            return;
        }

		base.Highlight(showOutline);
		highLighted = showOutline;

		if(showOutline) {
			FishHighlightPanel.SetData((Fishes)root.fishType, root.weight);
		}
		FishHighlightPanel.ToggleVisible(showOutline);
	}


	public void SetFish(Fishes type, float weight) {
		this.weight = weight;
		fishType = (int)type;
	}

	public void Clicked (RaycastHit hit) {
        // Each rigidbody gets a random upward acceleration of 500 to 1500, or 500 to 4000 in VR,
        // plus a random twist around the fish's up axis scaled the same way.
        float fishForce = 1;
        if (Configure.Instance.VR)
            fishForce = 3.5f;
        
		for(int i = 0; i < root.rigidBodies.Length; i++) {
            root.rigidBodies[i].AddForce(
                Vector3.up * (Random.value * fishForce * 1000 + 500), 
                ForceMode.Acceleration);
            root.rigidBodies[i].AddTorque(
                root.transform.up * ((Random.value - 0.5f) * 3000 * fishForce), 
                ForceMode.Acceleration);
        }
    }

    public float drag {
		get { return _drag; }
		set {
			_drag = value;
			for(int i = 0; i < root.rigidBodies.Length; i++) {
				root.rigidBodies[i].drag = value;
				root.rigidBodies[i].angularDrag = value;
			}
		}
	}

	public Vector3 velocity {
		get { return _velocity; }
		set {
			_velocity = value;
			body.velocity = value;
		}
	}

	public void MovePosition(Vector3 position) {
		body.MovePosition(position);
	}
}
