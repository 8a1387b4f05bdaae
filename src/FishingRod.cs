/*
 * Animates a rigged fishing rod. Awake walks a chain of "Rod…" bones from "Rod1", stores their
 * rest rotations and finds the "LineStart" and "Reel" parts. Callers push bend forces through
 * AddMovementForce and AddDownForce and set a reel target with SetDepth or PullUp. Each Update
 * clamps the forces and rotates bones away from rest (tip bones separately when separateTip is
 * set). It then turns the reel toward its target at a fixed speed and decays the forces. A looping
 * line sound is faded by PlayClip and briefly swapped for a snap clip by PlayLineSnap.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.Serialization;

public class FishingRod : MonoBehaviour {
	/// <summary>
	/// Set in Awake to the most recently awoken rod.
	/// </summary>
	public static FishingRod Instance { get; private set; }
	// rod start
	public GameObject LineStart { get; private set; }

	/// <summary>
	/// Ordered from Rod1 to the tip; originalRotations shares the same indices.
	/// </summary>
	private Transform[] bones;
	private Quaternion[] originalRotations;
	private Transform reel;

	public float bendLimit;
	/// <summary>
	/// Force is scaled by (1 - rodStifness), so 1 means no bend.
	/// </summary>
	[Range(0f, 1f)] public float rodStifness;

	// properties specifically for the tip
	public bool separateTip = false;
	/// <summary>
	/// Used only when separateTip is set; these apply to the last bonesInTip bones.
	/// </summary>
	public float tipBendLimit;
	public float tipStifness;
	public float tipSpringness;

	public float rodSpringness = 1.0f;

	// reel
	[FormerlySerializedAs("reelSpeed")]
	public float revolutionsPerSecond;
	/// <summary>
	/// Reel degrees per metre of depth; SetDepth converts metres with it.
	/// </summary>
	[FormerlySerializedAs("reelRotationMultiplier")]
	public float degreesPerMeter;
	/// <summary>
	/// Both are in degrees; Update moves reelRotation toward the target.
	/// </summary>
	private float reelRotationTarget;
	private float reelRotation;
	public Vector3 reelRotationAxel;
	public bool invertHorizontalForce;
	public bool invertVerticalForce;

	/// <summary>
	/// Degrees per second divided by degrees per metre: 2 rev/s at 720°/m gives 1 m/s. A zero
	/// degreesPerMeter gives float infinity.
	/// </summary>
	public float MetersPerSecond {
		//         rotation speed / distance per rotation
		get { return 360 * revolutionsPerSecond / degreesPerMeter; }
	}

	public int bonesInTip;

	public HighlightObject highlight;

	// sound
	[HideInInspector] public AudioSource audioSource;
	private AudioClip defaultClip;
	private Coroutine volumeFade;

	// values
	private Vector3 rotateforce;
	private float rotateVelocity = 0f;

	private Vector3 tipRotateForce;
	private float tipRotateVelocity = 0f;
	public float mouseMovementBendMultiplier = 0.15f;

	/// <summary>
	/// In VR with the reel at its target, the reel keeps spinning in the last direction.
	/// </summary>
	public bool mustRotate = false;
	private float mustRotateDirection = 0f;

	private void Awake() {
		Instance = this;

		// get all bones in the file
		Transform current = FindRodStart(transform, "Rod1");
		// Without Rod1, Awake returns before anything else is set up.
		if (current == null) {
			Debug.LogError("Cannot find bone \"Rod1\" from fishing rod");
			return;
		}
		
		List<Transform> boneList = new List<Transform>() {current};
		// Follows the first child each step. Rod bones are added, LineStart is recorded and the
		// walk continues below it, and any other name stops the walk.
		while (current.childCount > 0) { // should only ever be a single child
			current = current.GetChild(0);
			if (current.name.StartsWith("Rod")) {
				boneList.Add(current);
			} else if (current.name.StartsWith("LineStart")) {
				LineStart = current.gameObject;
			} else {
				break; // found something unexpected
			}
		}

		reel = FindRodStart(transform, "Reel");
		if (reel == null) {
			Debug.LogError("Cannot find part named \"Reel\" from fishing rod");
			return;
		}

		// Bending always starts from these rest rotations, so it never accumulates between frames.
		originalRotations = new Quaternion[boneList.Count];
		for (int i = 0; i < boneList.Count; i++) {
			originalRotations[i] = boneList[i].localRotation;
		}

		bones = boneList.ToArray();

		audioSource = GetComponent<AudioSource>();
		// The clip loops silently; OnEnable plays it and PlayClip fades it in and out.
		audioSource.volume = 0;
		audioSource.loop = true;
		defaultClip = audioSource.clip;

		if (Configure.Instance.VR) {
			audioSource.spatialBlend = 1; // make line sound from the direction line
		}

		// Left-handed or VR flips the horizontal inversion and the reel axis's y. VR then clears
		// both inversions, leaving only the axis flip.
		if(UserPlayerConfigure.Instance.LeftHanded || Configure.Instance.VR) {
			invertHorizontalForce = !invertHorizontalForce;
			reelRotationAxel.y *= -1;
		}

		if(Configure.Instance.VR) {
			invertVerticalForce = invertHorizontalForce = false;
		}
	}

	private void OnEnable()
	{
		audioSource.Play();
	}

	public void PullUp() {
		// A target of 0 winds the reel back to zero depth.
		SetDepth(0);
	}

	public void PlayClip() {
		if (!gameObject.activeInHierarchy) return;
		if (volumeFade != null) StopCoroutine(volumeFade);
		volumeFade = StartCoroutine(FadeVolume());
	}
	/// <summary>
	/// Volume rises to 1 in about 0.1 s, then falls over about 0.77 s.
	/// </summary>
	private IEnumerator FadeVolume() {
		while (audioSource.volume < 1) {
			audioSource.volume = Mathf.Clamp01(audioSource.volume + Time.deltaTime * 10.0f);
			yield return null;
		}
		while (audioSource.volume > 0) {
			audioSource.volume = Mathf.Clamp01(audioSource.volume - Time.deltaTime * 1.3f);
			yield return null;
		}
	}

	// when the player pulls the line up, process it here
	public void SetDepth(float depth) {
		// Depth in metres times degreesPerMeter: 3 m at 720°/m is 2160°, six turns.
		reelRotationTarget = depth * degreesPerMeter;
	}

	// rotate bones based on force
	private void Bend(Vector3 force) {
		// With separateTip, the last bonesInTip bones are skipped here and bent by BendTip
		// instead.
		var max = separateTip ? bones.Length - bonesInTip : bones.Length;
		force *= (1 - rodStifness);
		if (force.magnitude > bendLimit) force = force.normalized * bendLimit;

		for (int i = 0; i < max; i++) {
			if (!Configure.Instance.VR) {
				// Quaternion.Lerp clamps t to [0,1], so forces of magnitude 1 or more apply the
				// full Euler rotation.
				bones[i].localRotation = Quaternion.Lerp(originalRotations[i], originalRotations[i] * Quaternion.Euler(force), force.magnitude);
			} else {
				// Axes come from the bone's flattened right vector. Each bone is reset to rest,
				// then turned in world space by force.y and force.z. Each is clamped between 0 and
				// the angle between down and the bone's right, then scaled by 0.75; negative
				// forces bend nothing.
				Vector3 cached = bones[i].right;
				cached.y = 0;
				cached = cached.normalized;

				Vector3 y = Quaternion.Euler(0, 90, 0) * cached;
				Vector3 x = Quaternion.Euler(90, 0, 0) * cached;

				bones[i].localRotation = originalRotations[i];
				// y uses the normal angle if it's a positive force
				bones[i].Rotate(y, Mathf.Clamp(force.y, 0, Vector3.Angle(Vector3.down, bones[i].right)) * 0.75f, Space.World); // includes up/down
				// x uses -(normal angle) if it is a positive value
				bones[i].Rotate(x, Mathf.Clamp(force.z, 0, Vector3.Angle(Vector3.down, bones[i].right)) * 0.75f, Space.World); // side to side
			}
		}
	}

	// rotate tip bones based on tip force
	private void BendTip(Vector3 force) {
		force *= (1 - tipStifness);
		// Vertical tip force is boosted 25× after stiffness scaling and before the limit.
		force.y *= 25;
		if (force.magnitude > tipBendLimit) force = force.normalized * tipBendLimit;

		for (int j = 0; j < bonesInTip; j++) {
			int i = bones.Length - 1 - j;
			if (!Configure.Instance.VR) {
				bones[i].localRotation = Quaternion.Lerp(originalRotations[i], originalRotations[i] * Quaternion.Euler(force), force.magnitude);
			} else {
				Vector3 cached = bones[i].right;
				cached.y = 0;
				cached = cached.normalized;

				Vector3 y = Quaternion.Euler(0, 90, 0) * cached;
				Vector3 x = Quaternion.Euler(90, 0, 0) * cached;

				bones[i].localRotation = originalRotations[i];
				// y uses the normal angle if it's a positive force
				bones[i].Rotate(y, Mathf.Clamp(force.y, 0, Vector3.Angle(Vector3.down, bones[i].right)) * 0.75f, Space.World); // includes up/down
																															 // x uses -(normal angle) if it is a positive value
				bones[i].Rotate(x, Mathf.Clamp(force.z, 0, Vector3.Angle(Vector3.down, bones[i].right)) * 0.75f, Space.World); // side to side
			}
		}
	}

	// FORCE API
	public void AddMovementForce(Vector3 force) {
		// Input x drives z (side to side) and y drives y; both rod and tip forces receive it.
		force *= mouseMovementBendMultiplier;
		if (invertVerticalForce) force.y *= -1;
		if (invertHorizontalForce) force.x *= -1;
		rotateforce.y += force.y;
		rotateforce.z += force.x;
		tipRotateForce.y += force.y;
		tipRotateForce.z += force.x;
	}

	public void AddDownForce(float amount) // adds downwards force to the rod
	{
		// Inversion applies only outside VR.
		if (invertVerticalForce && !Configure.Instance.VR) amount *= -1;
		StartCoroutine(PullLine(amount));
	}

	// for upwards force
	private IEnumerator PullLine(float amount) {
		// Each frame adds amount/8 × timer, with timer ramping to 1 at 8 per second; the total
		// depends on frame rate.
		float timer = 0f;
		amount /= 8f;
		while (timer < 1f) {
			timer += Time.deltaTime * 8f;
			rotateforce.y += amount * timer;
			tipRotateForce.y += amount * timer;
			yield return null;
		}
	}

	// plays sound when the line breaks
	public void PlayLineSnap() {
		StartCoroutine(LineSnap());
	}

	private IEnumerator LineSnap() {
		// Switches to a non-looping snap clip. After its length it restores the default clip,
		// silent and looping.
		AudioClipInfo aci = SoundTable.GetClip("snap");
		audioSource.clip = aci.clip;
		audioSource.volume = aci.volume;
		audioSource.loop = false;
		audioSource.Play();
		yield return new WaitForSeconds(audioSource.clip.length);
		audioSource.clip = defaultClip;
		audioSource.volume = 0f;
		audioSource.loop = true;
		audioSource.Play();
	}

	public void Update() {
		rotateforce = Vector3.ClampMagnitude(rotateforce, bendLimit);
		
		Bend(rotateforce);

		// optional tip bend
		if (separateTip) {
			tipRotateForce = Vector3.ClampMagnitude(tipRotateForce, tipBendLimit);
			BendTip(tipRotateForce);
		}

		// downwards; pulling line down
		if (reelRotation != reelRotationTarget) {
			mustRotateDirection = Mathf.Sign(reelRotationTarget - reelRotation);
			var rotateThisFrame = 360 * revolutionsPerSecond * Time.deltaTime * mustRotateDirection;
			var rotateThisFrameAbs = Mathf.Abs(reelRotationTarget - reelRotation);
			rotateThisFrame = Mathf.Clamp(rotateThisFrame, -rotateThisFrameAbs, rotateThisFrameAbs);
			reelRotation += rotateThisFrame;
			reel.Rotate(reelRotationAxel, rotateThisFrame);
		} else if (Configure.Instance.VR && mustRotate) { // rotate reel if it's fixed rate
			var rotateThisFrame = 360 * revolutionsPerSecond * Time.deltaTime * mustRotateDirection;
			reel.Rotate(reelRotationAxel, rotateThisFrame);
		}

		// Decay is per frame and not time-scaled: springness 1 halves the force each frame, and
		// values of 2 or more zero it.
		rotateforce = Vector3.Lerp(rotateforce, Vector3.zero, 0.5f * rodSpringness);
		tipRotateForce = Vector3.Lerp(tipRotateForce, Vector3.zero, 0.5f * tipSpringness);
	}

	/// <summary>
	/// Depth-first search including the starting transform; returns the first name match, or null.
	/// </summary>
	private Transform FindRodStart(Transform current, string childName) {
		if (current.name.Equals(childName)) return current;

		for (int i = 0; i < current.childCount; i++)
		{
			Transform child = FindRodStart(current.GetChild(i), childName);
			if (child != null) return child;
		}
		return null;
	}
}
