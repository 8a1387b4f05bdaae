/*
 * Gives a background character a random look and a fixed pose. Start plays the Drill or Sit
 * animation, attaches a drill or a low-poly rod, and can bring the first randomization forward.
 * Update then periodically swaps the mesh between the male and female variants, sets a matching
 * material and a random tint, and replaces the hat on the head bone.
 */
using UnityEngine;

public class CharacterMeshRandomizer : MonoBehaviour
{
	[SerializeField]
	private SkinnedMeshRenderer myRenderer;

	public bool randomizeConstantly = false;
	public bool randomizeAtStart = false;
	public bool equipLowpolyRod = false;
	public float randomizeTime = 5;
	public float counter = 0;

	[SerializeField]
	private Color startColor;
	[SerializeField]
	private Mesh maleMesh;
	[SerializeField]
	private Mesh femaleMesh;
	[SerializeField]
	private AnimationToPlay animationToPlay;
	private enum AnimationToPlay
	{
		None, Sit, Drill
	}

	private GameObject rodObject;
	private Material instancedMaterial;
	private Transform headBone;
	private GameObject hat;

	void Start()
	{
		myRenderer = transform.GetComponentInChildren<SkinnedMeshRenderer> ();
		if(randomizeAtStart)
		{
			// Primes the timer so the first randomization happens about 0.3 seconds after start.
			counter = randomizeTime - 0.3f;
		}


		Animator a = GetComponent<Animator> ();
		switch (animationToPlay) 
		{
		case AnimationToPlay.Drill:
            a.Play ("Drill");
                
            // Prefers a light drill and falls back to a medium one. The drill found is moved under
            // the scene root at zero local position and rotation and set to its drilling
            // animation.
            Transform drill = transform.FindChildRecursive("lightDrill");

            if (!drill)
            {
                drill = transform.FindChildRecursive("mediumDrill");
            }

            if(drill)
            {
                drill.GetComponent<Animator> ().Play ("Drilling");
                drill.GetComponent<Animator> ().SetBool ("Drilling", true);
                drill.transform.parent = transform.root;
                drill.localPosition = Vector3.zero;
                drill.localRotation = Quaternion.identity;
            }
            else 
            {
                Debug.Log ("No drill on " + gameObject.name, gameObject);
            }

			break;
		case AnimationToPlay.Sit: 
            a.SetBool ("Fishing", true);
            a.Play ("IdleSitting");
            
			break;
		}

		if (equipLowpolyRod)
			SetRodObject ("#ROD_1");
	}

	private void SetRodObject(string rodPrefab)
	{
		if (rodObject == null) 
		{
			// Builds the low-poly rod only once, from the item's prefab path with "_lowPoly"
			// appended. A missing prefab logs a warning and leaves no rod. The rod keeps its local
			// placement when parented to the right lower arm.
			GameObject lowPolyRod = Resources.Load(ItemManager.Instance.GetItem(rodPrefab).prefabPath + "_lowPoly") as GameObject;
			rodObject = lowPolyRod != null ? Instantiate(lowPolyRod) : null;
			if (rodObject == null)
			{
				Debug.LogWarning ("Can't find low poly rod for:" + rodPrefab);
				return;
			}
			rodObject.transform.SetParent (transform.FindChildRecursive ("right_lower_arm"), false);
		}
	}
	
	void Update ()
	{
		if(randomizeConstantly || randomizeAtStart)
		{
			counter += Time.deltaTime;
			if(counter > randomizeTime)
            {
				// Clearing this makes randomizeAtStart a one-off; only randomizeConstantly keeps
				// repeating.
				randomizeAtStart = false;
			
                // Subtracting instead of zeroing keeps the overshoot: with randomizeTime 5, a
                // counter of 5.02 restarts at 0.02.
                counter -= randomizeTime;
                bool isMale = Random.value < 0.5f;
                myRenderer.sharedMesh = isMale? maleMesh: femaleMesh;
                Material previousMaterial = instancedMaterial;
                myRenderer.material = CharacterSetup.Instance.GetMaterial(isMale, -1);
                instancedMaterial = myRenderer.material;
                instancedMaterial.SetColor ("_Color", Game.characterSetup.GetColor (Random.Range (0, Game.characterSetup.ColorCount)));
                if (previousMaterial != null)
                    Destroy(previousMaterial);
                SetHat ();
            }
		}
	}

    private void OnDestroy()
    {
        if (instancedMaterial != null)
            Destroy(instancedMaterial);
    }

    public virtual void SetHat()
    {
		// The integer form of Random.Range excludes the upper bound, so the index runs from 0 to
		// HatCount - 1.
		int newHat = Random.Range(0, CharacterSetup.Instance.HatCount);

        if (headBone == null)
        {
            headBone = transform.FindChildRecursive("head");
            if (headBone == null)
                return;
        }

        // A missing head bone returns before the hat is touched. Otherwise the old hat is
        // destroyed first, and a null new hat leaves the character without one.
        if (hat != null)
        {
            Destroy(hat);
        }

        hat = CharacterSetup.Instance.GetHat(newHat);
        if (hat == null)
            return;
        
		hat.transform.parent = headBone;
		hat.transform.localPosition = CharacterSetup.HatPosition;
		hat.transform.localRotation = CharacterSetup.HatRotation;
        hat.transform.localScale = Vector3.one;
    }
}
