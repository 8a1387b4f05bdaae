/*
 * Draws the hook's depth on a vertical UI bar. Metres map linearly to negative anchored y: 0 is
 * the top, and -(bar height minus hook height) is maxDepth. Each Update moves the hook toward an
 * override depth, toward the target while lowered, or up to rest when pulled up, and the fishing
 * line's bottom edge follows the hook.
 */
using UnityEngine;
using UnityEngine.UI;

public class DepthMeter : MonoBehaviour {

	[SerializeField]
	private Image depthIndicator;
	[SerializeField]
	private Image lakeFloor;
	[SerializeField]
	private Text depthLabel;
	[SerializeField]
	private RectTransform fishingLine;
	[SerializeField]
	private RectTransform targetDepthLine;

	[SerializeField]
	private float topPadding = 0.1f;
	[SerializeField]
	private float bottomPadding = 0.1f;
	[SerializeField]
	private float moveSpeed = 1f;

	private RectTransform myTransform;
	private RectTransform depthTrans;

	private float targetDepth = 1f;
	private float hookDepth;
	private float hookImgHeight;

	private float maxDepth;
	private float currentDepth;

	//for VR controllers
	public bool overrideHookDepth;
	private float overrideDepth;
	private bool hookDown;

	//for VR vibration like wiggle
	private float wiggleOffset;

	private void Awake() {
		myTransform = GetComponent<RectTransform>();
		depthTrans = depthIndicator.rectTransform;
		hookImgHeight = depthTrans.rect.height;

		depthTrans.offsetMin = new Vector2(depthTrans.offsetMin.x, -hookImgHeight);
		depthTrans.offsetMax = new Vector2(depthTrans.offsetMax.x, 0f);

		SetDepths();
	}
	
	private void Update() {
		float distToMove = moveSpeed;
		// Converts moveSpeed from metres to UI units per frame: speed 1, bar 300, hook 20 and
		// maxDepth 15 give about 18.7 units per second.
		distToMove *= Time.deltaTime * (myTransform.rect.height - hookImgHeight) / maxDepth;

		targetDepthLine.anchoredPosition = Vector2.up * targetDepth;

		float distanceToGo = 0f;

		if (overrideHookDepth) {
			distanceToGo = overrideDepth - hookDepth;
			
		} else if (hookDown) {
			distanceToGo = targetDepth - hookDepth;
		} else {
			distanceToGo = hookImgHeight - hookDepth;
		}
		// The step is clamped to the per-frame distance, so the hook never overshoots its goal.
		hookDepth = hookDepth + Mathf.Clamp(distanceToGo, -distToMove, distToMove);

		//wiggle decay
		wiggleOffset = Mathf.Clamp(wiggleOffset * (1 - Time.deltaTime * 3f), 0f, myTransform.rect.height);

		depthTrans.anchoredPosition = Vector2.up * (hookDepth + wiggleOffset);

		fishingLine.offsetMin = new Vector2(fishingLine.offsetMin.x, depthTrans.anchoredPosition.y);
	}

	public void OverrideHookDepth(float depth) {

		overrideDepth = DepthToUI(depth);
		overrideHookDepth = true;
	}

	public void SetDepths() {
		if (Configure.Instance.CurrentLevel.MaxDepth > 0f) {
			maxDepth = Configure.Instance.CurrentLevel.MaxDepth;
			currentDepth = Configure.Instance.PlayerLocationDepth;
		} else {
			maxDepth = 15f;
			currentDepth = 8f;
		}

		// targetDepth is non-negative only at its initial 1 or exactly at the surface. In that
		// case it jumps to the lake floor; otherwise the existing target is kept and clamped to
		// the new floor.
		if (targetDepth >= 0f) {
			targetDepth = DepthToUI(currentDepth);
		}
		targetDepth = Mathf.Clamp(targetDepth, DepthToUI(currentDepth), 0f);

		depthLabel.text = Formatter.Distance(maxDepth);
		float lakeFloorY = DepthToUI(currentDepth);
		lakeFloor.rectTransform.localPosition = new Vector3(0f, lakeFloorY, 0f);
	}
	
	public void PullUp(float pullUpTime) {
		hookDown = false;
		
		if (pullUpTime <= 0f) {
			pullUpTime = 1f;
		}
		// This is the remaining line in metres, divided by pullUpTime so the hook reaches the top
		// in about that time. A hook at -140 with bar 300, hook 20 and maxDepth 15 has 7.5 m left,
		// which at 2 s gives 3.75.
		float movementLeft = UIToDepth(Mathf.Clamp(hookDepth, -myTransform.rect.height, -depthTrans.sizeDelta.y));

		float moveSpeed = movementLeft / pullUpTime;
		if (moveSpeed > 0f) {
			this.moveSpeed = moveSpeed;
		}
	}

	public void SetMoveSpeed(float speed) {
		if (speed > 0f) {
			this.moveSpeed = speed;
		}
	}

	public void PullUp() {
		hookDown = false;
	}

	public float PutDown(float reelSpeed) {
		hookDown = true;
		moveSpeed = reelSpeed;

		return UIToDepth(targetDepth);

	}

	public float MoveTargetDepth(float amount) {
		targetDepth = Mathf.Clamp(targetDepth + amount, DepthToUI(currentDepth), 0f);
		return UIToDepth(targetDepth);
	}

	public float ClickTargetDepth(float pos, float canvasScale) {
		pos *= canvasScale;
		pos -= myTransform.rect.height + myTransform.position.y * canvasScale;

		targetDepth = Mathf.Clamp(pos, DepthToUI(currentDepth), 0f);
		return UIToDepth(targetDepth);
	}

	public void SetTargetDepth(float depth) {
		targetDepth = DepthToUI(depth);
	}


	public void SetOffset(float delta) {
		delta *= 2f;
		// Keeps the larger of twice delta and the current wiggle, so a call can raise the wiggle
		// but never lower it.
		wiggleOffset = Mathf.Clamp(delta, wiggleOffset, float.MaxValue);
	}

	private float DepthToUI(float depthInMeters) {
		//layer goes from myTransform.height - hook.rect.height downwards
		//hook is depth 0

		return Mathf.Clamp(-depthInMeters / maxDepth * (myTransform.rect.height - depthTrans.rect.height), float.MinValue, 0f);
	}

	private float UIToDepth(float uiCoordY) {
		return -uiCoordY / (myTransform.rect.height - depthTrans.rect.height) * maxDepth;
	}
}
