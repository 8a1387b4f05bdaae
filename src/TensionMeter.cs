/*
 * Abstract base for tension displays. It stores the last tension, shows and hides the meter
 * through the Animator, and on Show may reveal a tutorial object a limited number of times.
 * Subclasses turn tension into a bar with the shaping helpers Scale and Squared, and Cubed is also
 * provided.
 */
using UnityEngine;

public abstract class TensionMeter : MonoBehaviour {
    public float Tension { get; protected set; }
    public Animator animator;
    [SerializeField]
    private GameObject tutorial;

    public void OnEnable()
    {
        // Jumps to the end of "Hide" on each enable, so the meter starts hidden without animating.
        animator.Play("Hide", 0, 1);
    }


    /// <summary>
    /// Static, so across every meter the tutorial appears at most once per run.
    /// </summary>
    static bool tutorialShownThisPlaySession = false;

    protected virtual void Start()
    {
        NorvaDex.Translate.Children(gameObject);
    }

    public virtual void SetTension(float amount) {
        Tension = amount;
    }
    
    public virtual void Show(float normalizedTime = 0) {
        if (tutorial)
        {
            int tutorialShownCount = PlayerPrefs.GetInt("TensionMeterTutorialShown", 0);
            // The stored count starts at 0 and must be 5 or less, so the tutorial can appear on
            // six Show calls in total across runs.
            bool showTutorial = Configure.Instance.Tutorials && tutorialShownCount <= 5 && !tutorialShownThisPlaySession;
            tutorial.SetActive(showTutorial);
            if(showTutorial)
            {
                tutorialShownThisPlaySession = true;
                PlayerPrefs.SetInt("TensionMeterTutorialShown", ++tutorialShownCount);
                PlayerPrefs.Save();
            }
        }
        animator.Play("Show", 0, normalizedTime);
    }

	public virtual void Hide(float normalizedTime = 0) {
        // Hides only from the "Show" state, so calling it while the meter is already hidden does
        // nothing.
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("Show"))
            animator.Play("Hide", 0, normalizedTime);
	}

	/// <summary>
	/// Gives sign × (1 − (1 − |a|)²) for a between -1 and 1. For example, 0.5 gives 0.75, -0.5
	/// gives -0.75, and 0 gives 0.
	/// </summary>
	protected float Squared(float amount) {
		float sign = Mathf.Sign(amount);
		float val = sign - amount;
		val *= val * sign;
		val = sign - val;
		return(val);
	}

	/// <summary>
	/// For example, 0.5 gives (1 − 0.125)³ ≈ 0.670 and -0.5 gives (1 + 0.125)³ ≈ 1.424.
	/// </summary>
	protected float Cubed(float amount) {
		float sign = Mathf.Sign(amount) * (1 - Mathf.Abs(amount));
		amount = 1 - sign * sign * sign;
		return (amount * amount * amount);
	}

	/// <summary>
	/// Leaves 0, 1 and -1 unchanged and pushes values in between outward. For example, 0.5 becomes
	/// 0.5625.
	/// </summary>
	protected float Scale(float amount) {
		amount += amount * (1 - Mathf.Abs(amount))/4;
		return amount;
	}
}
