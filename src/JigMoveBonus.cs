/*
 * Base for lure-motion scoring: it tracks decaying rod-movement accumulation and the time since
 * the last move, which subclasses turn into a bite bonus.
 */
using UnityEngine;

public abstract class JigMoveBonus
{
	protected float TimeSinceMove {
		get {
			return Time.time - lastMoveTime;
		}
	}

	public float rodMoveAccumulation;
	public float lastMoveTime;

	public abstract float GetMoveBonus();

	public virtual void Update()
	{
		// Accumulation shrinks each frame, with extra decay that grows with idle time; the result
		// is floored at -0.1.
		rodMoveAccumulation *= 1f - Time.deltaTime;
		float decay = 0.1f * Time.deltaTime * TimeSinceMove;
		rodMoveAccumulation = Mathf.Clamp(rodMoveAccumulation - decay, -0.1f, float.MaxValue);
	}
}
