/*
 * Path walker for animals that uses legacy Animation clips instead of an Animator. It creates its
 * own footprint mesh object at start and scales the run clip's playback speed with the agent's
 * velocity. The animal switches from idle to run while moving and back to idle once stopped near
 * its destination.
 */
using UnityEngine;

public class ScaredAnimalPath : CharacterPath 
{
	private Animation anim;
	public AnimationClip idleAnim;
	public AnimationClip runAnim;
	protected AnimalFootprints footprints;
	public Material footprintMaterial;
	public float footPrintSize;

    public float animSpeedMultiplier;

	protected override void Start ()
	{
		base.Start ();

		GameObject o = new GameObject("Footprints");
		footprints = o.AddComponent<AnimalFootprints>();
		footprints.InitMesh (footprintMaterial, footPrintSize);

		anim = GetComponent<Animation> ();
		if(playAtStart)
			anim.clip = idleAnim;
		else
			anim.clip = runAnim;
		anim.Play ();

	}
	
	protected override void Update () 
	{
		float a = navigation.velocity.magnitude * animSpeedMultiplier;
		// Playback speed is velocity times the multiplier, so a standing agent freezes the run
		// clip.
		anim [runAnim.name].speed = a;
		if (Input.GetKeyDown (toggleRunning))
			running = !running;

		if(running)
		{
            if (anim.IsPlaying(idleAnim.name))
            {
                anim.Play(runAnim.name);
            }

            if (!navigation.hasPath)
                navigation.SetDestination (path[pathIndex]);

            if(navigation.remainingDistance <= 0.001f)
            {
                pathIndex ++;
                if (loopPath && pathIndex == path.Length)
                {
                    pathIndex = 0;
                }
                if (pathIndex >= path.Length)
                {
                    if (loopPath)
                    {
                        pathIndex = 0;
                    }
                    else
                    {
                        running = false;
                        pathIndex = 0;
                    }
                }
            }
        }
        else if (anim.IsPlaying(runAnim.name) && navigation.remainingDistance < 0.1f)
        {
            anim.Play(idleAnim.name);
        }
    }

    /// <summary>
    /// Stamps a print at the current position, facing forward, on the separate footprint object.
    /// </summary>
    protected virtual void DrawPrint()
	{
		footprints.Draw(transform.position, transform.forward);
	}
}
