/*
 * Walks a character through a list of world-space waypoints with a NavMeshAgent, feeding the
 * agent's speed to the animator. A key toggles walking. Each reached waypoint advances the index,
 * and at the end the path either restarts or walking stops. Footstep callbacks leave footprints on
 * shallow ground, and gizmos draw the route in the editor.
 */
using UnityEngine;

public class CharacterPath : MonoBehaviour {

	[SerializeField]
	public Vector3[] path;
	public KeyCode toggleRunning;
	public bool playAtStart = true;
    public bool loopPath = false;//Does path start again after finish or does it start turning around

	protected NavMeshAgent navigation;
	protected bool running;
	protected int pathIndex = 0;
	protected Animator animator;

	protected virtual void Start () 
	{
		animator = GetComponent<Animator> ();
		navigation = GetComponent<NavMeshAgent> ();

		if(playAtStart)
			running = true;
	}
	
	protected virtual void Update () 
	{
		animator.SetFloat ("Speed", navigation.velocity.magnitude);
        animator.SetFloat("WalkSpeed", navigation.velocity.magnitude);
		if (Input.GetKeyDown (toggleRunning))
			running = !running;

		if(running)
		{
			// A destination is issued only while the agent has no path, so the current waypoint is
			// not requested again every frame.
			if(!navigation.hasPath)
				navigation.SetDestination (path[pathIndex]);

			if(navigation.remainingDistance <= 0.001f)
			{
				pathIndex ++;
                // After the last waypoint the index wraps to 0 when looping. Otherwise walking
                // stops and the index returns to 0.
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
	}

    private void OnRightFootDown(int soundEnabled)
    {
        // Prints are drawn only where water depth is 1 or less, 0.1 units to the side of the
        // matching foot, along the facing direction.
        if (WaterDepth.GetWaterDepth(transform.position) <= 1)
        {
            FootprintGenerator.Draw(transform.position + transform.right * 0.1f, transform.forward);
        }
    }
    private void OnLeftFootDown(int soundEnabled)
    {
        if (WaterDepth.GetWaterDepth(transform.position) <= 1)
        {
            FootprintGenerator.Draw(transform.position + transform.right * -0.1f, transform.forward);
        }
    }
    private void OnDrawGizmos()
	{
		if (path != null && path.Length > 1)
		{
			for (int i = 0; i < path.Length - 1; i++) 
			{
				// The green colour set at the first waypoint stays in effect for every line. A
				// path with a single point draws nothing.
				if(i == 0)
				{
					Gizmos.color = Color.green;
					Gizmos.DrawSphere(path[i], 0.5f);
				}
				Gizmos.DrawLine(path[i], path[i + 1]);
			}
		}
	}

}
