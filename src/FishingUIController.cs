/*
 * Component whose Start and Update methods are empty, so it does nothing.
 */
using NorvaDex;
using UnityEngine;

public class FishingUIController:MonoBehaviour
{
	private void Start()
	{
	}
	private void Update()
	{
	}
}
