using System.Collections;
using UnityEngine;

public class LineControllerVR : LineControllerBase
{
	public const float DEFAULT_DISTANCE = 5f;
	private bool goingDown;
	private bool inHole;
	private float distance = 5f;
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
			if (lineEnd.transform.position.y < -scene.playerLogic.HookDepth * 5f)
			{
				scene.SetRodState(PlayerFishingLogic.RodState.Down);
			}
			else if (lineEnd.transform.position.y < iceRimHeight && checkHoleCollision)
			{
				checkHoleCollision = false;
				float num = Vector2.Distance(new Vector2(holeCenter.x, holeCenter.z), new Vector2(lineEnd.transform.position.x, lineEnd.transform.position.z));
				if (num > iceRimRadius)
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
				distance += Time.deltaTime * scene.rodMovement.MetersPerSecond * 4f;
			}
		}
		else
		{
			if (inHole)
			{
				inHole = lineEnd.transform.position.y < iceRimHeight;
			}

			distance = Mathf.Clamp(distance - (Time.deltaTime * scene.rodMovement.MetersPerSecond * 2.5f), 5f, float.MaxValue);
			scene.rodMovement.PlayClip();
			if (distance <= 5f && !scene.IsBusy)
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

	private void KeepLineInHole()
	{
		float num;
		lineDown.x = lineStart.transform.position.x;
		lineDown.z = lineStart.transform.position.z;
		num = iceRimHeight;
		num = (num - lineEnd.transform.position.y) / (lineStart.transform.position.y - lineEnd.transform.position.y);
		Vector3 vector = Vector3.Lerp(lineEnd.transform.position, lineStart.transform.position, num);
		vector.y = scene.water.transform.position.y;
		Vector3 vector2 = Vector3.Lerp(lineMiddle.transform.position, vector, Time.deltaTime * 10f * (1f - slush.SlushPercent));
		if (Vector3.Distance(vector2, scene.water.transform.position) > iceRimRadius)
		{
			vector2 = scene.water.transform.position + (lineMiddle.transform.position - scene.water.transform.position).normalized * iceRimRadius;
		}
		vector2.y = scene.water.transform.position.y;
		lineMiddle.transform.position = vector2;
		num = (holeCenter.y - lineMiddle.transform.position.y) / (lineStart.transform.position.y - lineMiddle.transform.position.y);
		vector2 = Vector3.Lerp(lineMiddle.transform.position, lineStart.transform.position, num);
		if (Vector3.Distance(vector2, holeCenter) > iceRimRadius)
		{
			vector2 = holeCenter + (lineMiddle_high.transform.position - holeCenter).normalized * iceRimRadius;
		}

		lineMiddle_high.transform.position = vector2;
		Vector3 vector3 = Vector3.Lerp(lineEnd.transform.position, lineMiddle.transform.position, Time.deltaTime * 2f);
		vector3.y = lineEnd.transform.position.y;
		lineEnd.transform.position = vector3;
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
			Vector3 a = lineMiddle.transform.position - lineEnd.transform.position;
			Quaternion to = Quaternion.LookRotation(a, Vector3.forward);
			float num = Time.fixedDeltaTime * 20f;
			lineEnd.transform.rotation = Quaternion.Lerp(lineEnd.transform.rotation, to, num);
			lineEndVisual.transform.rotation = Quaternion.Lerp(lineEnd.transform.rotation, to, num);
			Vector3 a2 = Physics.gravity * 0.3f;
			Vector3 b = a / distance * scene.vrController.transform.lossyScale.y;
			a2 += b;
			velocity += a2;
			velocity *= 1f - Time.fixedDeltaTime * 0.0002f;
			if ((bool)scene.fish)
			{
				velocity *= 1f - Time.fixedDeltaTime * 10f;
			}

			lineEnd.transform.position += velocity * Time.fixedDeltaTime / distance;
			float num3 = Vector3.Distance(lineEnd.transform.position, lineMiddle.transform.position) - distance;
			if (num3 > 0f)
			{
				velocity += Vector3.up * Mathf.Clamp01(lineMiddle.transform.position.y - lineEnd.transform.position.y);
				lineEnd.transform.position += (Vector3.up * num3 + a) * Mathf.Clamp(num3, 0f, float.MaxValue) * Time.fixedDeltaTime;
				if (num3 > 100f)
				{
					lineEnd.transform.position = lineMiddle.transform.position - a;
				}
			}
		}
	}

	public override void UpdateLineUp()
	{
		distance = Mathf.Clamp(distance - (Time.deltaTime * scene.rodMovement.MetersPerSecond * 3f), 5f, float.MaxValue);
		lineMiddle.transform.position = lineStart.transform.position;
	}

	protected void LateUpdate()
	{
		if (!hasLineStart)
		{
			return;
		}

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

	private IEnumerator WaitForJigUp(float delay)
	{
		isBusy = true;
		goingDown = false;
		while (distance > 5f)
		{
			yield return null;
		}

		isBusy = false;
		scene.ZoomedToJig();
	}
}
