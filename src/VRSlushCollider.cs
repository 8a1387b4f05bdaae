/*
 * Active only in VR; counts one slush scoop when an object with a SlushScoop leaves this trigger
 * after one has entered. A scoop plays its audio, hides its tutorial, removes 0.2 slush from the
 * scene and plays every listed particle system.
 */
using UnityEngine;

public class VRSlushCollider : MonoBehaviour
{
    [SerializeField]
    private FishingScene scene;

    [SerializeField]
    private ParticleSystem[] particles;

    private bool scooping;

    private void Awake()
    {
        gameObject.SetActive(Configure.Instance.VR);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.transform.GetComponent<SlushScoop>())
        {
            scooping = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // The flag does not record which collider entered, so any SlushScoop that exits completes
        // the scoop.
        if (scooping)
        {
            SlushScoop slushScoop = other.transform.GetComponent<SlushScoop>();
            if (!slushScoop)
            {
                return;
            }
            slushScoop.PlayAudio();
            slushScoop.HideTutorial(0f);
            scooping = false;
            scene.SceneSlush.RemoveSlush(0.2f);

            for (int i = 0; i < particles.Length; i++)
            {
                particles[i].gameObject.SetActive(true);
                particles[i].Play();
            }
        }
    }
}
