/*
 * Keypad keys change game speed: plus doubles Time.timeScale, minus halves it, 1 resets it and 0
 * pauses. Escape resets speed and returns to the main menu.
 */
using UnityEngine;

public class TrailerInput : MonoBehaviour
{
	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Time.timeScale = 1f;
			NorvaDex.ScreenManager.Instance.ReplaceScene("MainMenuScene");
		}

		if (Input.GetKeyDown(KeyCode.KeypadPlus))
		{
			Time.timeScale *= 2f;
		}

		if (Input.GetKeyDown(KeyCode.KeypadMinus))
		{
			Time.timeScale /= 2f;
		}

		if (Input.GetKeyDown(KeyCode.Keypad1))
		{
			Time.timeScale = 1;
		}

		if (Input.GetKeyDown(KeyCode.Keypad0))
		{
			Time.timeScale = 0;
		}
	}
}
