/*
 * Drives a four-point line renderer for fishing through an ice hole: start, upper middle
 * (lineMiddle_high), lower middle (lineMiddle) and the visible end (lineEndVisual). Initialize
 * records a lowered position and a raised one 20 units above it. Whichever per-frame method is
 * called then shapes the line. UpdateLineDown bends it around the ice rim and the water level,
 * while UpdateLineUp and UpdateInTransition hold it up as a coroutine drifts the visible end.
 * PutDown, PullUp, ZoomToJig and MoveOffScreen animate the end with iTween, several calling named
 * methods on the scene when done. LateUpdate copies the four transforms into the renderer and
 * rescales its width.
 */
using UnityEngine;

public class FishingLineController : LineControllerBase {

	public Vector3 jigZoomPos;

	/// <summary>
	/// Width per unit of distance between line end and camera; at 0.001 and 50 units away the line
	/// is 0.05 wide.
	/// </summary>
	public float widthMultiplier = 0.001f;

	public override void Initialize(FishingScene scene) {
		base.Initialize(scene);

		// The end's starting position becomes the lowered position. The middle and end both start
		// at the raised position, 20 units above it.
		lineDown = lineEnd.transform.position;
		lineUp = lineDown;
		lineUp.y += 20;

		lineMiddle.transform.position = lineUp;
		lineEnd.transform.position = lineUp;

		Transform cam = scene.sceneCamera.transform;
		// ZoomToJig's destination: 2.3 units in front of the camera and 1 unit above that.
		jigZoomPos = cam.position + cam.forward * 2.3f + Vector3.up;
	}

	private void UpdateLineWidth() {
		// Start and end widths are equal and grow linearly with the end's distance from the
		// camera.
		float widthStart = widthMultiplier * Vector3.Distance(lineEnd.transform.position, scene.sceneCamera.transform.position);
		lineRenderer.SetWidth(widthStart, widthStart);
	}

	public override void UpdateLineDown() {
		// Nothing runs until a line start exists; LateUpdate has the same guard.
		if (!hasLineStart) return;

		// lineDown follows the start horizontally and keeps its own height.
		lineDown.x = lineStart.transform.position.x;
		lineDown.z = lineStart.transform.position.z;
		float stepSize = iceRimHeight;
		// Fraction along end→start where the height equals iceRimHeight. With end y = -10, start y
		// = 2 and rim 0, this gives 10/12 ≈ 0.83.
		stepSize = (stepSize - lineEnd.transform.position.y) / (lineStart.transform.position.y - lineEnd.transform.position.y);
		
		Vector3 middle = Vector3.Lerp(lineEnd.transform.position, lineStart.transform.position, stepSize);
		// That rim-height crossing is flattened onto the water's height.
		middle.y = scene.water.transform.position.y;

		// The lower middle eases toward it at 10·deltaTime, scaled by (1 - SlushPercent), so a
		// SlushPercent of 1 stops it moving.
		Vector3 bending = Vector3.Lerp(lineMiddle.transform.position, middle,
			Time.deltaTime * 10 * (1 - slush.SlushPercent));

		// Past iceRimRadius from the water object, the point is put on that radius. It uses the
		// direction of the middle's current position, not the eased target.
		if (Vector3.Distance(bending, scene.water.transform.position) > iceRimRadius) {
			bending = scene.water.transform.position
				+ (lineMiddle.transform.position - scene.water.transform.position).normalized * iceRimRadius;
		}

		bending.y = scene.water.transform.position.y;
		lineMiddle.transform.position = bending;

		// calculate lineMiddle_high
		stepSize = (holeCenter.y - lineMiddle.transform.position.y) / (lineStart.transform.position.y - lineMiddle.transform.position.y);
		// With the ratio above (height of holeCenter between lower middle and start), this places
		// the upper middle where that segment crosses the hole's height.
		bending = Vector3.Lerp(lineMiddle.transform.position, lineStart.transform.position, stepSize);

		// Out-of-range points are pulled onto the rim radius along the upper middle's previous
		// direction from holeCenter.
		if (Vector3.Distance(bending, holeCenter) > iceRimRadius) {
			bending = holeCenter + (lineMiddle_high.transform.position - holeCenter).normalized * iceRimRadius;
		}

		lineMiddle_high.transform.position = bending;

		// Scene-view markers: red for the lower middle, green for the upper.
		Debug.DrawRay(lineMiddle.transform.position, Vector3.up * 3, Color.red);
		Debug.DrawRay(lineMiddle_high.transform.position, Vector3.up * 3, Color.green);

		// The end drifts horizontally under the lower middle at 2·deltaTime and keeps its depth.
		// The visual offset is zeroed so it is drawn exactly at lineEnd.
		lineEnd.transform.position = Vector3.Lerp(lineEnd.transform.position,
			new Vector3(lineMiddle.transform.position.x, lineEnd.transform.position.y, lineMiddle.transform.position.z),
			Time.deltaTime * 2);
		lineEndVisual.transform.localPosition = Vector3.zero;
	}

	public override void ZoomToJig(float delay = 2.2f) {
		Vector3 target = jigZoomPos;
		// Jig type 2 stops 0.3 units higher.
		if (scene.playerLogic.equippedJigType == 2) {
			target += Vector3.up * 0.3f;
		}
		// 2-second tween after the delay; on arrival the scene object receives "ZoomedToJig".
		iTween.MoveTo(lineEnd, iTween.Hash("time", 2f,
			"position", target,
			"delay", delay,
			"oncompletetarget", scene.gameObject,
			"oncomplete", "ZoomedToJig"));
	}

	// hide the line by collapsing it onto its start
	public override void Hide() {
		// lineMiddle_high is not moved here.
		lineEnd.transform.position = lineStart.transform.position;
		lineMiddle.transform.position = lineStart.transform.position;
	}

	// Player is watching the line at a fixed position
	// slowly change the visual offset around its position for an animated effect
	public override void UpdateLineUp() {
		// lineIsUp makes sure only one ChangeVisualOffset coroutine starts per raise; PutDown
		// clears it, which ends that coroutine's loop.
		if (!lineIsUp) {
			lineIsUp = true;
			StartCoroutine(ChangeVisualOffset());
		}

		// The lower middle eases toward 3 units above the end, and the upper middle is pinned to
		// the start.
		lineMiddle.transform.position = Vector3.Lerp(lineMiddle.transform.position, lineEnd.transform.position + Vector3.up * 3, Time.deltaTime * 3);
		lineMiddle_high.transform.position = lineStart.transform.position;
		lineEndVisual.transform.localPosition = lineEndVisualOffset;
	}

	// No bending offsets, straight line
	public override void UpdateInTransition() {
		if (!lineIsUp) {
			lineIsUp = true;
			StartCoroutine(ChangeVisualOffset());
		}

		if (lineEnd.transform.position.y < 0) { // if not in hole
			// Horizontal follow of the lower middle at 5·deltaTime; slush slows it by up to half
			// (SlushPercent 1 gives 2.5·deltaTime).
			lineDown.x = Mathf.Lerp(lineDown.x, lineMiddle.transform.position.x, Time.deltaTime * 5 * (1 - slush.SlushPercent / 2));
			lineDown.z = Mathf.Lerp(lineDown.z, lineMiddle.transform.position.z, Time.deltaTime * 5 * (1 - slush.SlushPercent / 2));
			// Height is saved and set to the hole's so the rim check is purely horizontal, then
			// restored.
			float y = lineDown.y;
			lineDown.y = holeCenter.y;
			if (Vector3.Distance(holeCenter, lineDown) > iceRimRadius) {
				lineDown = holeCenter + Vector3.ClampMagnitude(lineDown - holeCenter, iceRimRadius);
			}
			lineDown.y = y;
			lineMiddle.transform.position = lineDown;
		} else { // if jig is in the hole
			// Only lineDown is recentred here; lineMiddle stays where it was.
			lineDown.x = holeCenter.x;
			lineDown.z = holeCenter.z;
		}
		
		lineMiddle_high.transform.position = lineStart.transform.position;
		lineEndVisual.transform.localPosition = lineEndVisualOffset;
	}

	/// <summary>
	/// Spring-like wander of lineEndVisualOffset. The direction works out to -offset times its
	/// length, so the pull back grows with the square of the offset. Random horizontal jitter of up
	/// to ±0.05 per axis is added. The accumulated movement is capped at 0.0025 before being
	/// integrated.
	/// </summary>
	private System.Collections.IEnumerator ChangeVisualOffset() {
		Vector3 direction = Vector3.zero;
		Vector3 movement = Vector3.zero;
		while (lineIsUp) {
			direction = lineEnd.transform.position - (lineEnd.transform.position + lineEndVisualOffset);
			direction *= direction.magnitude;
			direction += new Vector3(Random.value - 0.5f, 0, Random.value - 0.5f) * 0.1f;

			movement += direction * Time.deltaTime * 0.05f;
			movement = Vector3.ClampMagnitude(movement, 0.0025f);
			lineEndVisualOffset += movement * Time.deltaTime * 10;

			yield return null;
		}
	}

	public override void PutDown() {
		// Clearing lineIsUp ends the offset coroutine on its next step.
		lineIsUp = false;
		// The end heads to one unit below holeCenter over 1 second. After 0.5 s a 1.2 s tween
		// takes it to lineDown, then the scene receives "PutDownComplete".
		lineEnd.MoveTo(holeCenter - Vector3.up, 1, 0);
		lineMiddle.transform.position = lineUp + Vector3.up * 3;
		lineStart.transform.localPosition = lineStartPosition;

		iTween.MoveTo(lineEnd, iTween.Hash("time", 1.2f,
			"position", lineDown,
			"delay", 0.5f,
			"oncompletetarget", scene.gameObject,
			"oncomplete", "PutDownComplete"));
	}

	// Moves all line parts into position
	public override void PullUp(GameObject fish, bool quitScene, float delay, float fishWeight) {
		// Quitting tweens the middle and end to 4 units above lineUp over 1.5 s, and ExitScene is
		// sent on the end's completion. MoveLineMiddle is not started.
		if (quitScene) {
			lineMiddle.transform.position = lineUp + Vector3.up;
			iTween.MoveTo(lineMiddle, iTween.Hash("time", 1.5f,
				"delay", delay,
				"position", (lineUp + Vector3.up * 4)));
			iTween.MoveTo(lineEnd, iTween.Hash("time", 1.5f,
				"delay", delay,
				"position", (lineUp + Vector3.up * 4),
				"oncompletetarget", scene.gameObject,
				"oncomplete", "ExitScene"));
			return;
		}
		// Runs for `delay` seconds, reshaping the middle while the end moves.
		StartCoroutine(MoveLineMiddle(delay, fish != null));

		if (fish == null) { // no fish
			// The end rises 20 units over 1.5 s, starting 0.5 s before the delay ends. The zoom
			// begins one second after the delay.
			lineEnd.MoveAdd(Vector3.up * 20, 1.5f, delay - 0.5f); // move upwards
			ZoomToJig(delay + 1);
		} else { // has fish
			lineEndVisualOffset = Vector3.zero;
			// Resting height above lineUp is fishWeight × scale.y / 1000; weight 500 at scale 2
			// gives 1 unit.
			lineEnd.MoveTo(lineUp + Vector3.up * fishWeight * fish.transform.localScale.y / 1000, 2, delay - 0.5f);
		}
	}

	/// <summary>
	/// The first phase lasts pullUpTime - 1 seconds and the last second is a rise; when pullUpTime
	/// ≤ 1 only the rise runs. The sound and ripples play once after both loops.
	/// </summary>
	private System.Collections.IEnumerator MoveLineMiddle(float pullUpTime, bool hasFish) {
		float timer = 0;
		Vector3 target = Vector3.forward;
		bool effectTrigger = true;
		float rotation = Random.Range(0f, 360f);
		while (timer < pullUpTime - 1) {
			timer += Time.deltaTime;
			lineStart.transform.position = Vector3.Lerp(lineStart.transform.position,
				lineUp + Vector3.up * 10,
				Time.deltaTime * 3);

			float stepSize = iceRimHeight;
			stepSize = (stepSize - lineEnd.transform.position.y) / (lineStart.transform.position.y - lineEnd.transform.position.y);

			if (hasFish) { // WITH FISH
				// Random walk of ±50° per frame. target eases toward a point at rim radius in that
				// rotated direction.
				rotation += Random.Range(-50f, 50f);
				target = Vector3.Lerp(target,
					Quaternion.Euler(0, rotation, 0) * new Vector3(Random.value, 0, Random.value).normalized * iceRimRadius,
					Time.deltaTime * 5);

				// Sway shrinks as 1 - p³: p = 0.5 gives 0.875 and p = 0.9 gives about 0.27.
				float percentage = timer / pullUpTime;
				float multiplier = 1 - percentage * percentage * percentage;

				// With FishFights on, the middle is left alone while the end is below y = 0.
				if (!Configure.Instance.FishFights || lineEnd.transform.position.y >= 0) {
					lineMiddle.transform.position = Vector3.Lerp(lineMiddle.transform.position,
						HoleCenter + target * multiplier,
						Time.deltaTime);
				}

				// The end is drawn toward a point 10 units beyond the middle along start→middle.
				// It is then clamped horizontally to the rim radius around holeCenter, keeping its
				// height.
				lineEnd.transform.position = Vector3.Lerp(lineEnd.transform.position,
					lineMiddle.transform.position + (lineMiddle.transform.position - lineStart.transform.position).normalized * 10,
					Time.deltaTime * 5);

				Vector2 clamp = Vector2.ClampMagnitude(new Vector2(
					lineEnd.transform.position.x - holeCenter.x,
					lineEnd.transform.position.z - holeCenter.z), iceRimRadius);
				lineEnd.transform.position = new Vector3(
					holeCenter.x + clamp.x,
					lineEnd.transform.position.y,
					holeCenter.z + clamp.y);
			} else { // NO FISH
				// With no fish, the end slides horizontally toward holeCenter by
				// 2·deltaTime/pullUpTime per frame.
				var endCenter = lineEnd.transform.position;
				endCenter = Vector3.Lerp(endCenter, holeCenter, (Time.deltaTime * 2) / pullUpTime);
				endCenter.y = lineEnd.transform.position.y;
				lineEnd.transform.position = endCenter;

				// The middle sits at the rim-height crossing, clamped in 3D to iceRimRadius around
				// holeCenter.
				lineMiddle.transform.position = Vector3.Lerp(lineEnd.transform.position,
					lineStart.transform.position, stepSize);
				lineMiddle.transform.position = holeCenter
					+ Vector3.ClampMagnitude(lineMiddle.transform.position - holeCenter, iceRimRadius);
				lineStart.transform.position = Vector3.Lerp(lineStart.transform.position,
					lineUp + Vector3.up * 10, Time.deltaTime * 3);
			}
			yield return null;
		}
		// move line up
		while (timer < pullUpTime) {
			timer += Time.deltaTime;
			// In the final second the middle eases toward 25 units above the end.
			lineMiddle.transform.position = Vector3.Lerp(lineMiddle.transform.position, lineEnd.transform.position + Vector3.up * 25,
				Time.deltaTime * 5);
			yield return null;
		}
		if (effectTrigger) {
			effectTrigger = false;
			scene.audioSource.Play();
			scene.ripples.Emit(scene.water.transform.position, 0.5f);
		}
		// The start returns to its stored resting local position.
		lineStart.transform.localPosition = lineStartPosition;
	}

	public override void MoveOffScreen() {
		// Raises the end 25 units over 4 seconds.
		lineEnd.MoveAdd(Vector3.up * 25, 4, 0);
	}

	/// <summary>
	/// Runs after this frame's Update calls and coroutine steps, so the renderer gets final
	/// positions. Order is start, upper middle, lower middle, visible end.
	/// </summary>
	protected void LateUpdate() {
		if (!hasLineStart) return;

		lineRenderer.SetPosition(0, lineStart.transform.position);
		lineRenderer.SetPosition(1, lineMiddle_high.transform.position);
		lineRenderer.SetPosition(2, lineMiddle.transform.position);
		lineRenderer.SetPosition(3, lineEndVisual.transform.position);

		UpdateLineWidth();
	}
}
