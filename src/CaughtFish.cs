/*
 * Holds one caught fish's species, size and scale as a plain value that is copied on assignment.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public struct CaughtFish
{

	public float Size;
	public float Scale;
	public Fishes Type;

	public CaughtFish(Fishes type, float size, float scale)
	{
		Type = type;
		Size = size;
		Scale = scale;
	}
}
