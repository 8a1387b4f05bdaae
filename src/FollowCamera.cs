using UnityEngine;
using System.Collections;
using System;

public class FollowCamera : MonoBehaviour {
    
    private UpdateMethod camUpdate;

    private Camera gameCam;
    private Zoom camZoom;
    private Transform target;
    private Transform targetPosition;
    [Range(0,360)]
    public float startRotation;
	[HideInInspector]
	public float height;
	[HideInInspector]
	public float zoffset;

	private float fov_rts;

    [Header("3rd person")]
    public float fov_3rd;
    public Vector3 offset;
    public float camSpeed = 5;
    public float thirdPersonPitch = 25;
    
    private float resetTimer;
    private Vector3 curPos;
    private Vector3 prevPos;

    private bool rts_follow;
    
    private Vector3 prevMouse;
    private Vector3 currentMouse;

    private Transform cameraRig;
    private int vrCameraLevel = 1;

    [SerializeField]
    [Space(10f)]
    private float rigSizeSmall = 0.625f;
    [SerializeField]
    private float rigSizeMedium = 4f;
    [SerializeField]
    private float rigSizeLarge = 10f;

    public static event System.Action onTeleport = () => { };

    private void Awake() {
        targetPosition = new GameObject("Cam target position").transform;
        camZoom = GetComponent<Zoom>();
        gameCam = GetComponent<Camera>();
        fov_rts = gameCam.fieldOfView;
        zoffset = 500.0f / fov_rts;
        camUpdate = RTSView;
    }

    private void Start() {
        gameCam.depthTextureMode = DepthTextureMode.None;
    }

    public void SetTarget(Transform target) {
        if (!target) {
            return;
        }
        this.target = target;
        if (Configure.Instance.RTSCamera) {
            SetRTS();
        } else {
            Set3rdPerson();
        }
        if (Configure.Instance.VR) {
            if (!cameraRig) {
                cameraRig = SteamVR_Render.Top().origin;
            }
            target.GetComponent<UserPlayer>().followCam = this;
            TeleportNear(target.position);
        } else {
            targetPosition.Rotate(Vector3.up, startRotation);
            targetPosition.position = target.position + Vector3.up * height;
            transform.position = targetPosition.position;
            transform.LookAt(target);
        }
    }

    private void TeleportNear(Player player, Player.PlayerState state) {
        TeleportNear(player.transform.position);
    }

    public void TeleportNear(Vector3 targetPos) {
        Transform steamHead = SteamVR_Render.Top().head;
        if (!steamHead) {
            return;
        }
        float heightOffset = targetPos.y - 0.5f;
        if (!cameraRig) {
            cameraRig = SteamVR_Render.Top().origin;
        }
        cameraRig.transform.rotation = Quaternion.identity;

        Vector3 pos1 = steamHead.transform.forward;
        pos1.y = 0;
        float ang1 = Vector3.Angle(pos1, Vector3.forward);
        if (pos1.x < 0) {
            ang1 = -ang1;
        }

        Vector3 pos2 = target.forward;
        pos2.y = 0;
        float ang2 = Vector3.Angle(pos2, Vector3.forward);
        if (pos2.x < 0) {
            ang2 = -ang2;
        }

        cameraRig.transform.Rotate(0, ang2 - ang1, 0);

        targetPos -= steamHead.forward * cameraRig.lossyScale.y;
        targetPos += cameraRig.transform.position - steamHead.position;
        targetPos.y = heightOffset;
        cameraRig.transform.position = targetPos;
        onTeleport();
    }

    public void TeleportTo(Vector3 targetPos) {
        Transform steamHead = SteamVR_Render.Top().head;
        if (!steamHead) {
            return;
        }
        TeleportTo(targetPos, steamHead.forward);
    }

    public void TeleportTo(Vector3 targetPos, Vector3 lookDirection) {
        Transform steamHead = SteamVR_Render.Top().head;
        if (!steamHead) {
            return;
        }
        float heightOffset = targetPos.y - 0.5f;
        if (!cameraRig) {
            cameraRig = SteamVR_Render.Top().origin;
        }
        cameraRig.transform.rotation = Quaternion.identity;

        Vector3 pos1 = steamHead.transform.forward;
        pos1.y = 0;
        float ang1 = Vector3.Angle(pos1, Vector3.forward);
        if (pos1.x < 0) {
            ang1 = -ang1;
        }

        lookDirection.y = 0;
        float ang2 = Vector3.Angle(lookDirection, Vector3.forward);
        if (lookDirection.x < 0) {
            ang2 = -ang2;
        }

        cameraRig.transform.Rotate(0, ang2 - ang1, 0);

        targetPos += cameraRig.transform.position - steamHead.position;
        targetPos.y = heightOffset;
        cameraRig.transform.position = targetPos;
        onTeleport();
    }

    public void VRZoom(int direction) {
        if (!Configure.Instance.VR) {
            return;
        }
        SetVRZoom(vrCameraLevel + direction);
    }

    public void SetVRZoom(int zoomLevel, bool teleport = true) {
        vrCameraLevel = Mathf.Clamp(zoomLevel, 0, 2);
        float size = 1;
        switch (vrCameraLevel) {
            case 0:
                size = rigSizeSmall;
                break;
            case 1:
                size = rigSizeMedium;
                break;
            case 2:
                size = rigSizeLarge;
                break;
        }
        if (!cameraRig) {
            cameraRig = SteamVR_Render.Top().origin;
        }

        cameraRig.localScale = Vector3.one * size;
        if (!teleport || !target) {
            return;
        }
        if (gameObject.activeInHierarchy && target) {
            TeleportNear(target.position);
        } else {
            cameraRig.position = new Vector3(cameraRig.position.x, Terrain.activeTerrain.SampleHeight(cameraRig.position), cameraRig.position.z);
        }
    }

    private void OnEnable() {
        KeyBindings.Instance.GetKey("cameratoggle").onTriggered += ToggleCameraMode;
        Configure.Instance.onRTSCameraEnable += CameraChangedFromSettings;
    }

    private void OnDisable() {
        KeyBindings.Instance.GetKey("cameratoggle").onTriggered -= ToggleCameraMode;
        Configure.Instance.onRTSCameraEnable -= CameraChangedFromSettings;
    }

    private void Update() {
        if (!target) {
            return;
        }
        if (Configure.Instance.VR) {
            return;
        }

        if (!changingView) {
            var mouseDelta = MouseDelta();
            camUpdate(mouseDelta);
        }
    }

    private void UpdateVR() {
        if (!cameraRig) {
            cameraRig = SteamVR_Render.Top().origin;
        }
        if (Vector3.Distance(transform.position, target.position) > 2 * (7.5f + transform.lossyScale.y)) {
            TeleportNear(target.position);
        }
    }

    private void LateUpdate() {
        if (Configure.Instance.VR || !target) {
            return;
        }
        transform.LookAt(target);
        if (!Configure.Instance.RTSCamera)
        {
            float aa = 1;
            if (changingView) {
                aa = changeViewTimer;
            }
            transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.Euler(thirdPersonPitch, transform.localRotation.eulerAngles.y, 0), aa);
        } else if (changingView) {
            transform.localRotation = Quaternion.Lerp(Quaternion.Euler(thirdPersonPitch, transform.localRotation.eulerAngles.y, 0), Quaternion.LookRotation(target.position - transform.position), changeViewTimer);
        }
    }

    private float MouseDelta() {
        float delta = 0;

        if (Input.GetMouseButtonDown(1)) {
            currentMouse = Input.mousePosition;
            prevMouse = currentMouse;
        }

        if (Input.GetMouseButton(1)) {
            currentMouse = Input.mousePosition;
            delta = currentMouse.x - prevMouse.x;
            delta = delta / Screen.width * 200;
            targetPosition.Rotate(Vector3.up, delta);
            prevMouse = currentMouse;
        }
        if (Input.GetKey(KeyCode.LeftArrow)) {
            delta += Time.deltaTime * 180.0f;
        }
        if (Input.GetKey(KeyCode.RightArrow)) {
            delta -= Time.deltaTime * 180.0f;
        }
        return delta;
    }

    private void CameraChangedFromSettings(bool enabled) {
        if (!target || Configure.Instance.VR) {
            return;
        }

        if (enabled) {
            SetRTS();
        } else {
            Set3rdPerson();
        }
    }
    
    private void ToggleCameraMode() {
        if (changingView || Configure.Instance.VR) {
            return;
        }
        Configure.Instance.RTSCamera = !Configure.Instance.RTSCamera;
        StartCoroutine(LerpPosition());
    }

    private float changeViewTimer;
    private bool changingView;
    private IEnumerator LerpPosition() {
        changeViewTimer = 0;
        changingView = true;
        Vector3 start = transform.position;
        while (changeViewTimer < 1) {
            changeViewTimer += Time.deltaTime * 2;

            if (Configure.Instance.RTSCamera) {
                targetPosition.position = target.position;
                targetPosition.position += Vector3.up * height - targetPosition.forward * zoffset;
            } else {
                targetPosition.position = target.position;
                targetPosition.position += targetPosition.TransformDirection(offset);
            }
            transform.position = Vector3.Lerp(start, targetPosition.position, -2 * changeViewTimer * changeViewTimer * changeViewTimer + 3 * changeViewTimer * changeViewTimer);
            yield return null;
        }
        changingView = false;
    }

    private void Set3rdPerson() {
        if (Configure.Instance.VR) {
            return;
        }
        EffectToggle.Refresh();
        switch (QualitySettings.shadowCascades) {
            case 2:
                QualitySettings.shadowCascade2Split = 0.5f;
                break;
            case 4:
                QualitySettings.shadowCascade4Split = new Vector3(0.05f, 0.13f, 0.4f);
                break;
        }

        resetTimer = 0;
        StartCoroutine(SetFov(fov_3rd, 1.5f));
        camUpdate = ThirdPersonView;
        target.GetComponent<UserPlayer>().ToggleCameraMode(false);
    }

    private void SetRTS() {
        if (Configure.Instance.VR) {
            return;
        }
        EffectToggle.Refresh();
        switch (QualitySettings.shadowCascades) {
            case 2:
                QualitySettings.shadowCascade2Split = 0.5f;
                break;
            case 4:
                QualitySettings.shadowCascade4Split = new Vector3(0.1f, 0.2f, 0.35f);
                break;
        }
        
		camUpdate = RTSView;
        target.GetComponent<UserPlayer>().ToggleCameraMode(true);
    }

    private delegate void UpdateMethod(float mouseDelta);

    private void ThirdPersonView(float mouseDelta) {

        curPos = target.position;

        targetPosition.position = target.position;
        targetPosition.Rotate(Vector3.up, mouseDelta);
        targetPosition.position += targetPosition.TransformDirection(offset);
        transform.position = Vector3.Lerp(transform.position, targetPosition.position, Time.deltaTime * camSpeed);

        if (curPos != prevPos && !Input.GetMouseButton(1)) {
            float angle = Vector3.Angle(transform.forward, targetPosition.forward);
            angle *= resetTimer;
            targetPosition.rotation = Quaternion.RotateTowards(targetPosition.rotation, target.rotation, Time.deltaTime * camSpeed * angle);
            resetTimer = resetTimer + Time.deltaTime * 0.01f;
            resetTimer *= 1.1f;
        } else {
            resetTimer = 0.0f;
        }
        prevPos = curPos;
    }

	private void RTSView(float mouseDelta) {
       
        camZoom.RTS_Update();

        targetPosition.position = target.position;
        targetPosition.Rotate(Vector3.up, mouseDelta);
        targetPosition.position += Vector3.up * height - targetPosition.forward * zoffset;
        transform.position = Vector3.Lerp(transform.position, targetPosition.position, Time.deltaTime * camSpeed);
    }

    private IEnumerator SetFov(float amount, float time) {
        float timer = 0;
        if (time <= 0) {
            timer = 1;
        }
        while (timer < 1) {
            timer = timer + Time.deltaTime / time;
            gameCam.fieldOfView = Mathf.Lerp(gameCam.fieldOfView, amount, timer);
            yield return null;
        }
        gameCam.fieldOfView = amount;
    }

}
