/*
 * Simulates the VR fishing line, using distance as the shared line length. While the rod is up, or
 * in transition outside the hole, FixedUpdate swings the line end as a damped pendulum under the
 * rim point. UpdateInTransition handles lowering: the first time the end drops below the rim, it
 * checks whether the end is inside the hole radius, then pays out line until the hook depth is
 * reached. When not going down, it reels distance back to DEFAULT_DISTANCE and switches the rod to
 * Up. LateUpdate then writes the renderer points.
 */
using System.Collections;
using UnityEngine;

public class LineControllerVR : LineControllerBase
{
	public const float DEFAULT_DISTANCE = 5f;
	private bool goingDown;
	private bool inHole;
	private float distance = DEFAULT_DISTANCE;
	/// <summary>
	/// The hole check runs once per drop; PutDown re-arms it.
	/// </summary>
	private bool checkHoleCollision = true;
	private Vector3 velocity = Vector3.zero;

	public LineControllerVR()
	{
	}

	public override void Hide()
	{
	}

	public override void Initialize(FishingScene scene)
	{
		base.Initialize(scene);
		lineRenderer.SetWidth(0.04f, 0.04f);
	}

	public override void MoveOffScreen()
	{
	}

	/// <summary>
	/// Sets the rod depth to zero and waits for the line to come back, then either exits the scene
	/// or zooms to the jig. Both paths receive delay plus one.
	/// </summary>
	public override void PullUp(GameObject fish, bool quitScene, float delay, float fishWeight)
	{
		scene.SetRodState(PlayerFishingLogic.RodState.InTransition);
		if (quitScene)
		{
			StartCoroutine(QuitScene(delay + 1f));
		}
		else
		{
			ZoomToJig(delay + 1f);
		}

		scene.rodMovement.SetDepth(0f);
	}

	public bool isBusy { get; private set; }

	/// <summary>
	/// isBusy is raised for the whole wait. The routine waits until the rod leaves InTransition,
	/// then about two more seconds, before exiting the scene.
	/// </summary>
	private IEnumerator QuitScene(float delay)
	{
		isBusy = true;
		delay = 2f;
		while (scene.playerLogic.MyRodState == PlayerFishingLogic.RodState.InTransition)
		{
			yield return null;
		}

		while (delay > 0f)
		{
			delay -= Time.deltaTime;
			yield return null;
		}

		isBusy = false;
		scene.ExitScene();
	}

	public override void PutDown()
	{
	}

	/// <summary>
	/// Arms the hole check and starts the drop by sending the player's hook depth to the rod
	/// movement; the parameterless override does nothing.
	/// </summary>
	public void PutDown(UserPlayerFishingLogic fishingLogic)
	{
		checkHoleCollision = true;
		goingDown = true;
		scene.SetRodState(PlayerFishingLogic.RodState.InTransition);
		scene.rodMovement.SetDepth(scene.playerLogic.HookDepth);
	}

	public override void UpdateInTransition()
	{
		if (goingDown)
		{
			// The drop ends once the end is below -HookDepth*5: for a hook depth of 2, that is
			// below y = -10.
			if (lineEnd.transform.position.y < -scene.playerLogic.HookDepth * 5f)
			{
				scene.SetRodState(PlayerFishingLogic.RodState.Down);
			}
			else if (lineEnd.transform.position.y < iceRimHeight && checkHoleCollision)
			{
				checkHoleCollision = false;
				float distanceFromCenter = Vector2.Distance(new Vector2(holeCenter.x, holeCenter.z), new Vector2(lineEnd.transform.position.x, lineEnd.transform.position.z));
				if (distanceFromCenter > iceRimRadius)
				{
					lineEnd.transform.position = new Vector3(lineEnd.transform.position.x, iceRimHeight + 0.1f, lineEnd.transform.position.z);
					distance -= Time.deltaTime * scene.rodMovement.MetersPerSecond * 4f;
					goingDown = false;
					inHole = false;
					scene.rodMovement.SetDepth(0f);
					scene.depthMeter.PullUp();
				}
				else
				{
					scene.depthMeter.PutDown(scene.rodMovement.MetersPerSecond);
					inHole = true;
				}
			}
			else if (lineEnd.transform.position.y < iceRimHeight && inHole)
			{
				Vector3 position = lineEnd.transform.position;
				position.y = lineStart.transform.position.y - distance;
				lineEnd.transform.position = position;
				KeepLineInHole();
				lineEnd.transform.position = Vector3.Lerp(lineEnd.transform.position, new Vector3(lineMiddle.transform.position.x, -20f, lineMiddle.transform.position.z), Time.deltaTime * 2f);
			}

			if (goingDown)
			{
				scene.rodMovement.PlayClip();
				// Line pays out at four times the rod speed while going down; reeling in uses 2.5
				// times here and 3 times in UpdateLineUp.
				distance += Time.deltaTime * scene.rodMovement.MetersPerSecond * 4f;
			}
		}
		else
		{
			if (inHole)
			{
				inHole = lineEnd.transform.position.y < iceRimHeight;
			}

			// For example, with distance 6, a speed of 1 and a frame time of 0.02, distance
			// becomes 5.95. The clamp stops it at 5, and Up is set only then and only if the scene
			// is not busy.
			distance = Mathf.Clamp(distance - (Time.deltaTime * scene.rodMovement.MetersPerSecond * 2.5f), DEFAULT_DISTANCE, float.MaxValue);
			scene.rodMovement.PlayClip();
			if (distance <= DEFAULT_DISTANCE && !scene.IsBusy)
			{
				scene.SetRodState(PlayerFishingLogic.RodState.Up);
			}
		}

		if (inHole)
		{
			UpdateLineDown();
			if (!goingDown)
			{
				lineEnd.transform.position = new Vector3(lineEnd.transform.position.x, lineStart.transform.position.y - distance, lineEnd.transform.position.z);
			}
		}
		else
		{
			lineMiddle.transform.position = lineStart.transform.position;
		}
	}

	public void SetDistanceToWaterHeight(float plusExtra = 0f)
	{
		// Sets the length to the drop from the rod tip to the rim, plus 1, plus the extra: a tip
		// at y 3 over a rim at 0 gives 4.
		distance = lineStart.transform.position.y - iceRimHeight + 1f + plusExtra;
	}

	public override void UpdateLineDown()
	{
		if (!hasLineStart)
		{
			return;
		}

		KeepLineInHole();
		lineEnd.transform.position = Vector3.Lerp(lineEnd.transform.position, new Vector3(lineMiddle.transform.position.x, -20f, lineMiddle.transform.position.z), Time.deltaTime * 2f);
	}

	/// <summary>
	/// Finds where the straight tip-to-end line crosses rim height and eases lineMiddle toward that
	/// point at water level. The more slush there is, the slower it moves, and a SlushPercent of 1
	/// freezes it. lineMiddle is then kept within iceRimRadius of the water centre, and
	/// lineMiddle_high is placed where the tip-to-middle line crosses the hole-centre height.
	/// </summary>
	private void KeepLineInHole()
	{
		float fraction;
		lineDown.x = lineStart.transform.position.x;
		lineDown.z = lineStart.transform.position.z;
		fraction = iceRimHeight;
		fraction = (fraction - lineEnd.transform.position.y) / (lineStart.transform.position.y - lineEnd.transform.position.y);
		Vector3 rimPoint = Vector3.Lerp(lineEnd.transform.position, lineStart.transform.position, fraction);
		rimPoint.y = scene.water.transform.position.y;
		Vector3 position = Vector3.Lerp(lineMiddle.transform.position, rimPoint, Time.deltaTime * 10f * (1f - slush.SlushPercent));
		if (Vector3.Distance(position, scene.water.transform.position) > iceRimRadius)
		{
			// When the new point is too far out, it is placed on the radius along the current
			// middle's direction from the water centre.
			position = scene.water.transform.position + (lineMiddle.transform.position - scene.water.transform.position).normalized * iceRimRadius;
		}
		position.y = scene.water.transform.position.y;
		lineMiddle.transform.position = position;
		fraction = (holeCenter.y - lineMiddle.transform.position.y) / (lineStart.transform.position.y - lineMiddle.transform.position.y);
		position = Vector3.Lerp(lineMiddle.transform.position, lineStart.transform.position, fraction);
		if (Vector3.Distance(position, holeCenter) > iceRimRadius)
		{
			position = holeCenter + (lineMiddle_high.transform.position - holeCenter).normalized * iceRimRadius;
		}

		lineMiddle_high.transform.position = position;
		Vector3 endPosition = Vector3.Lerp(lineEnd.transform.position, lineMiddle.transform.position, Time.deltaTime * 2f);
		// The end drifts sideways toward the middle but keeps its own height, so depth is set only
		// by distance.
		endPosition.y = lineEnd.transform.position.y;
		lineEnd.transform.position = endPosition;
	}

	protected override void Awake()
	{
		base.Awake();
	}

	private void FixedUpdate()
	{
		if (!lineEnd || !hasLineStart || scene.InDrillAnimation)
		{
			return;
		}

		if (scene.playerLogic.MyRodState == PlayerFishingLogic.RodState.Up ||
			scene.playerLogic.MyRodState == PlayerFishingLogic.RodState.InTransition && !inHole)
		{
			Vector3 toMiddle = lineMiddle.transform.position - lineEnd.transform.position;
			Quaternion targetRotation = Quaternion.LookRotation(toMiddle, Vector3.forward);
			float turnStep = Time.fixedDeltaTime * 20f;
			lineEnd.transform.rotation = Quaternion.Lerp(lineEnd.transform.rotation, targetRotation, turnStep);
			lineEndVisual.transform.rotation = Quaternion.Lerp(lineEnd.transform.rotation, targetRotation, turnStep);
			// The acceleration is scaled gravity plus a pull toward the middle, which weakens as
			// the line lengthens and scales with the VR controller's size. A hooked fish adds
			// heavy damping.
			Vector3 acceleration = Physics.gravity * 0.3f;
			Vector3 pull = toMiddle / distance * scene.vrController.transform.lossyScale.y;
			acceleration += pull;
			velocity += acceleration;
			velocity *= 1f - Time.fixedDeltaTime * 0.0002f;
			if ((bool)scene.fish)
			{
				velocity *= 1f - Time.fixedDeltaTime * 10f;
			}

			// Dividing the step by distance makes longer lines swing more slowly.
			lineEnd.transform.position += velocity * Time.fixedDeltaTime / distance;
			float stretch = Vector3.Distance(lineEnd.transform.position, lineMiddle.transform.position) - distance;
			// If the end is farther from the middle than the line length, it is pushed up and
			// toward the middle in proportion to the excess. Past an excess of 100, it snaps back
			// to where it was at the start of this step.
			if (stretch > 0f)
			{
				velocity += Vector3.up * Mathf.Clamp01(lineMiddle.transform.position.y - lineEnd.transform.position.y);
				lineEnd.transform.position += (Vector3.up * stretch + toMiddle) * Mathf.Clamp(stretch, 0f, float.MaxValue) * Time.fixedDeltaTime;
				if (stretch > 100f)
				{
					lineEnd.transform.position = lineMiddle.transform.position - toMiddle;
				}
			}
		}
	}

	public override void UpdateLineUp()
	{
		distance = Mathf.Clamp(distance - (Time.deltaTime * scene.rodMovement.MetersPerSecond * 3f), DEFAULT_DISTANCE, float.MaxValue);
		lineMiddle.transform.position = lineStart.transform.position;
	}

	protected void LateUpdate()
	{
		if (!hasLineStart)
		{
			return;
		}

		// The first two points are both the rod tip, so the four-vertex renderer draws the
		// tip-to-middle and middle-to-end segments.
		lineRenderer.SetPosition(0, lineStart.transform.position);
		lineRenderer.SetPosition(1, lineStart.transform.position);
		lineRenderer.SetPosition(2, lineMiddle.transform.position);
		lineRenderer.SetPosition(3, lineEnd.transform.position);
		lineEndVisual.transform.localPosition = Vector3.zero;
	}

	public override void ZoomToJig(float delay = 2.2f)
	{
		StartCoroutine(WaitForJigUp(delay));
	}

	/// <summary>
	/// Clearing goingDown makes UpdateInTransition reel in; once distance is back at 5, the scene
	/// is told it has zoomed to the jig.
	/// </summary>
	private IEnumerator WaitForJigUp(float delay)
	{
		isBusy = true;
		goingDown = false;
		while (distance > DEFAULT_DISTANCE)
		{
			yield return null;
		}

		isBusy = false;
		scene.ZoomedToJig();
	}
}
