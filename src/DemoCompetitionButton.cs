/*
 * Builds a competition from inspector settings, and on click makes it current and loads its map
 * through the loading scene. The button also slides in from the left after a delay set by its
 * place among its siblings.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class DemoCompetitionButton : MonoBehaviour
{
    [Header("CompetitionSettings")]
    [SerializeField]
    private string map;

    [SerializeField]
    private int time;
    [SerializeField]
    private TimeOfDay timeOfDay;
    [SerializeField]
    private CompetitionType competitionType;
    [SerializeField]
    private Season season;

    [Space(15)]
    [SerializeField]
    private Button button;

    private void Start()
    {
        Competition comp = new Competition(map, timeOfDay, competitionType, season, time, false);

        button.onClick.AddListener(
            () =>
            {
                Game.CurrentCompetition = comp;
                Configure.Instance.ActiveLevel = map;
                LoadingScene.Load();

                NorvaDex.ScreenManager.Instance.ReplaceScene(Configure.Instance.ActiveLevel);
            });

        // Give animation data
        Animator animator = GetComponent<Animator>();
        // Jumps to the end of HideToLeft so the button starts in its hidden pose.
        animator.Play("HideToLeft", 0, 1);
        StartCoroutine(Wait(animator, transform.GetSiblingIndex()));
    }

    private IEnumerator Wait(Animator transitionAnimator, int siblingIndex)
    {
        WaitForSeconds wait = new WaitForSeconds(.05f);

        // Waits siblingIndex + 1 steps of 0.05 s, so the third child (index 2) waits 0.15 s and
        // siblings appear one after another.
        while(siblingIndex >= 0)
        {
            --siblingIndex;
            yield return wait;
        }

        transitionAnimator.Play("ShowFromLeft");
    }
}
