/*
 * Contract for showing and hiding a tutorial, where the hide normalizedTime defaults to 0.
 */
using UnityEngine;

public interface ITutorial
{
    void ShowTutorial();
    void HideTutorial(float normalizedTime = 0);
}
