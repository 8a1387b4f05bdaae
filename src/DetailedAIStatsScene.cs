/*
 * Declares an empty GameScreen subclass that adds no behaviour of its own.
 */
using UnityEngine;
using NorvaDex;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DetailedAIStatsScene : GameScreen {
}
