/*
 * Shows a fish-fight arrow whose material colour moves along a fail gradient while the player has
 * time to react. ShowArrow freezes the arrow animation at its first frame and fades the colour
 * from the gradient's start to its end over timeToFail seconds. PlayAnimation unfreezes the
 * animator and, if a fade was started, runs the colour back toward the start. Update writes the
 * colour with the public alpha to the material every frame, and Hide zeroes that alpha.
 */
using UnityEngine;

public class VRFishFightIndicator : MonoBehaviour
{
    [SerializeField]
    private MeshRenderer meshRenderer;

    [SerializeField]
    private Animator myAnimator;

    [SerializeField]
    private Gradient failGradient;

    [SerializeField]
    private Material material;

    private Color gradientColor;
    private Coroutine gradientCoroutine;
    public float alpha;
    private float gradientTimer;

    private void Awake()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
        Hide();
    }

    public void ShowArrow(float timeToFail)
    {
        gameObject.SetActive(true);

        if (gradientCoroutine != null)
        {
            StopCoroutine(gradientCoroutine);
        }
        SetColor(0f);
        gradientCoroutine = StartCoroutine(GradientFade(timeToFail));

        meshRenderer.enabled = true;
        myAnimator.enabled = true;
        myAnimator.Play("FishfightArrow", 0, 0f);
        // Speed 0 holds the arrow on its first frame until PlayAnimation sets it to 1.
        myAnimator.speed = 0f;
    }

    public void PlaySound(string clip = "")
    {
        if (string.IsNullOrEmpty(clip))
        {
            return;
        }
        UISoundEffects.Instance.PlayOneShot(clip, true);
    }

    public void PlayAnimation()
    {
        gameObject.SetActive(true);
        if (gradientCoroutine != null)
        {
            StopCoroutine(gradientCoroutine);
            gradientCoroutine = StartCoroutine(GradientSuccess());
        }

        myAnimator.enabled = true;
        myAnimator.speed = 1f;
    }

    private void Update()
    {
        gradientColor.a = alpha;
        material.color = gradientColor;
    }

    private void SetColor(float normalizedTime)
    {
        gradientColor = failGradient.Evaluate(normalizedTime);
        // The gradient's own alpha is replaced by the alpha field when Update writes the material.
        SetAlpha(alpha);
    }

    private void SetAlpha(float alpha)
    {
        this.alpha = Mathf.Clamp01(alpha);
    }

    private System.Collections.IEnumerator GradientFade(float timeToFail)
    {
        gradientTimer = 0f;
        // Avoids dividing by zero by jumping straight to the fail colour.
        if (timeToFail == 0f)
        {
            SetColor(1f);
            yield break;
        }

        while (gradientTimer < 1f)
        {
            // Example: a timeToFail of 4 at 60 frames per second adds about 0.0042 per frame and
            // reaches 1 after 4 seconds.
            gradientTimer = Mathf.Clamp01(gradientTimer + Time.deltaTime / timeToFail);
            SetColor(gradientTimer);
            yield return null;
        }
    }

    private System.Collections.IEnumerator GradientSuccess()
    {
        while (gradientTimer > 0)
        {
            // Runs back at 2.5 per second, so from the full fail colour it takes 0.4 seconds.
            gradientTimer = Mathf.Clamp01(gradientTimer - Time.deltaTime * 2.5f);
            SetColor(gradientTimer);
            yield return null;
        }
    }

    public void Hide()
    {
        myAnimator.enabled = false;
        SetAlpha(0f);
    }
}
