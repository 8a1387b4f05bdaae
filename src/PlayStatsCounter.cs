/*
 * Counts the local player's play statistics during a competition: the distance walked on the level, in
 * metres, and the holes drilled. UserPlayer adds them to AchievementManager when the competition is quit.
 */
using UnityEngine;

public class PlayStatsCounter : MonoBehaviour
{
    private Transform player;
    private Vector3 lastPosition;

    public float DistanceWalked { get; private set; }
    public int Holes { get; set; }

    public void SetPlayer(UserPlayer player)
    {
        this.player = player.transform;
        lastPosition = this.player.position;
    }

    void Update()
    {
        if (!player)
            return;
        Vector3 step = player.position - lastPosition;
        step.y = 0f;
        DistanceWalked += step.magnitude * Player.WORLD_UNIT_SCALE;
        lastPosition = player.position;
    }
}
