/*
 * Drives a single snow particle system from the online sky weather. While enabled, it follows the
 * manager's sky-change event and maps each sky type to an emission rate. Start halves the rates
 * and caps once and applies the current sky. SetCameraTransform attaches the effect to a camera
 * using the local pose recorded in Start.
 */
using UnityEngine;

public class SnowingController : MonoBehaviour {
    private static SnowingController instance;
    public static SnowingController Instance {
        get { return instance; }
        private set { instance = value; }
    }

    private ParticleSystem particles;

    public int snowEmitRate = 50;
    public int heavySnowEmitRate = 200;

    public int maxHeavySnowParticles = 1000;

    private Vector3 startPos;
    private Quaternion startRot;

    private void Awake() {
        // A later copy destroys its whole GameObject, so the first instance stays the singleton.
        if(instance != null) {
            Destroy(this.gameObject);
            return;
        }
        instance = this;
    }

    private void OnEnable() {
        particles = GetComponent<ParticleSystem>();
        if(!particles) {
            Destroy(this);
            return;
        }

        OnlineGameManager.onSkyChange += OnWeatherChange;
    }

    private void Start() {
        // The full cap is applied even when there is no manager. In that case the particles are
        // just cleared.
        particles.maxParticles = maxHeavySnowParticles;

        if(!OnlineGameManager.Instance) {
            particles.Clear();
            return;
        }

        WeatherType currentSky = OnlineGameManager.Instance.Sky;
        // Clear skies wipe particles already present so no snow lingers.
        if(currentSky == WeatherType.Sunny || currentSky == WeatherType.Cloudy || currentSky == WeatherType.HalfCloudy) {
            particles.Clear();
        }
        // Recorded as the offset and rotation SetCameraTransform uses. Without a manager they stay
        // zero and identity.
        startPos = transform.localPosition;
        startRot = transform.localRotation;

        // Halves each value once at Start. Defaults of 50, 200 and 1000 become 25, 100 and 500.
        snowEmitRate /= 2;
        heavySnowEmitRate /= 2;
        maxHeavySnowParticles /= 2;
        particles.maxParticles = maxHeavySnowParticles;

        OnWeatherChange((short)currentSky);
    }

    private void OnDisable() {
        OnlineGameManager.onSkyChange -= OnWeatherChange;
    }

    /// <summary>
    /// The MinMaxCurve is a struct copy, so it must be assigned back at the end. Clear skies only
    /// turn emission off and leave the rate alone. Unlisted values change nothing.
    /// </summary>
    private void OnWeatherChange(short weather) {
        ParticleSystem.EmissionModule emission = particles.emission;
        ParticleSystem.MinMaxCurve rate = emission.rate;
        switch((WeatherType)weather) {
            case WeatherType.Sunny:
            case WeatherType.HalfCloudy:
            case WeatherType.Cloudy:
                emission.enabled = false;
                break;
            case WeatherType.Snowing:
                rate.constantMax = snowEmitRate;
                rate.constantMin = snowEmitRate;
                emission.enabled = true;
                break;
            case WeatherType.HeavySnow:
                rate.constantMax = heavySnowEmitRate;
                rate.constantMin = heavySnowEmitRate;
                emission.enabled = true;
                break;
        }
        emission.rate = rate;
    }

    /// <summary>
    /// The snow takes the camera's layer. It is placed at the camera position plus the stored
    /// offset, which is not rotated with the camera, and turned by the camera rotation times the
    /// stored rotation.
    /// </summary>
    public void SetCameraTransform(Transform camera, bool detachFromCamera = false) {
        gameObject.layer = camera.gameObject.layer;
        transform.parent = camera;
        transform.position = camera.position + startPos;
        transform.rotation = camera.rotation * startRot;
        if(detachFromCamera) {
            // Reparenting keeps the world pose, so the snow stays where it was placed but no
            // longer follows the camera.
            transform.parent = transform.parent.parent;
        }
    }
}
