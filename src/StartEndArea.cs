/*
 * The start and finish zone of a level, on the level object. Players start on a ring inside StartRadius
 * around its position, and a player standing within EndRadius of it when the competition ends has
 * finished. The disc of an optional StartAreaGenerator child marks it on the ice.
 */
using UnityEngine;

public class StartEndArea : MonoBehaviour
{
    public Transform center;
    public StartAreaGenerator startArea;
    public float StartRadius = 3f;
    public float EndRadius = 6f;

    public Vector3 position
    {
        get { return center ? center.position : transform.position; }
    }

    void Start()
    {
        if (startArea)
            startArea.Generate(EndRadius);
    }

    public bool EndAreaContains(Vector3 point)
    {
        Vector3 offset = point - position;
        offset.y = 0f;
        return offset.magnitude <= EndRadius;
    }

    /// <summary>
    /// One position for a single player at the centre; otherwise evenly spread on a ring of half StartRadius.
    /// </summary>
    public Vector3[] GetStartingPositions(int count)
    {
        Vector3[] positions = new Vector3[Mathf.Max(count, 1)];
        float radius = count > 1 ? StartRadius * 0.5f : 0f;
        for (int i = 0; i < positions.Length; i++)
        {
            positions[i] = position + Quaternion.AngleAxis(360f * i / positions.Length, Vector3.up) * Vector3.forward * radius;
        }
        return positions;
    }
}
