/*
 * Moves a wandering animal with a NavMeshAgent and legacy Animation clips. A coroutine started on
 * enable picks random nearby destinations at walking speed. When a player or AI player enters the
 * trigger, a flee coroutine runs away at full speed until the threat is gone or far enough away.
 * The idle loop waits as long as runScared is set, and both loops step every half second. On a
 * dedicated configuration the object deactivates itself in Awake.
 */
using System.Collections;
using UnityEngine;

public abstract class ScaredAnimal : MonoBehaviour {
    protected NavMeshAgent navigation;
    protected Animation anim;
    protected Animator animator;

    protected Vector3 startPosition;
    protected Vector3 targetPos;

    protected bool runScared;

    protected WaitForSeconds idleWaiting = new WaitForSeconds(0.5f);

    public AnimationClip idle; public AnimationClip walk; public AnimationClip run;
    string idleClipName;
    string walkClipName;
    string runClipName;

    protected float maxDistanceFromStart = 50;
    public float safeDistance = 25;

    Coroutine running;
    Coroutine idleRunning;

    public float fullSpeed = 8;
    public float slowSpeed = 2;

    protected virtual void Awake() {
        if (Configure.Instance.Dedicated) {
            gameObject.SetActive(false);
            return;
        }

        anim = GetComponent<Animation>();
        navigation = GetComponent<NavMeshAgent>();

        startPosition = transform.position;
        
        idleClipName = idle.name;
        walkClipName = walk.name;
        runClipName = run.name;
    }

    protected virtual void DrawPrint() {}

    //Child classes should implement their own Start
    protected virtual void Start() { }

    protected virtual void OnEnable() {
        idleRunning = StartCoroutine(IdleMovement());
    }

    protected virtual void OnDisable() {
        if (idleRunning != null) {
            StopCoroutine(idleRunning);
            idleRunning = null;
        }
    }

    protected virtual void OnTriggerEnter(Collider other) {
        if (other.tag.Equals("Player") || other.tag.Equals("AIPlayer")) {
            runScared = true;
            // Only one flee coroutine runs at a time; a new trigger restarts fleeing from the
            // latest threat.
            if(running != null) {
                StopCoroutine(running);
            }
            navigation.ResetPath();
            running = StartCoroutine(RunScared(other.transform));
        }
    }

    protected virtual IEnumerator RunScared(Transform scaryTransform) {
        Vector3 terrainSize = Terrain.activeTerrain.terrainData.size;

        // The flee target lies safeDistance beyond the animal, on the line away from the threat,
        // clamped to the terrain's x and z extent. For example, a threat 10 units west of an
        // animal at x 100 gives a target at x 125.
        targetPos = transform.position + (transform.position - scaryTransform.position).normalized * safeDistance;
        targetPos = new Vector3(
            Mathf.Clamp(targetPos.x, 0, terrainSize.x),
            transform.position.y,
            Mathf.Clamp(targetPos.z, 0, terrainSize.z)
        );
        // startPosition moves to the flee point, so later flee targets are pulled back to it when
        // they drift more than maxDistanceFromStart away.
        startPosition = targetPos;

        navigation.speed = fullSpeed;

        anim.CrossFade(runClipName, 0.1f);
        while (runScared) {

            targetPos += new Vector3(Random.value - 0.5f, 0, Random.value - 0.5f) * 3 + navigation.velocity;

            if (Vector3.Distance(targetPos, startPosition) > maxDistanceFromStart)
            {
                targetPos = startPosition;
            }

            if(navigation.velocity.magnitude < 0.01f) {
                anim.CrossFade(idleClipName, 0.1f);
            } else {
                anim.CrossFade(runClipName, 0.1f);
            }

            // A new destination is set only when the agent is within 5 units of its current one.
            if(navigation.remainingDistance > 5) {
                yield return idleWaiting;
                continue;
            }
            navigation.SetDestination(targetPos);
            
            // Fleeing ends once the threat is destroyed or more than safeDistance away, checked
            // every half second.
            if(scaryTransform == null || Vector3.Distance(scaryTransform.position, transform.position) > safeDistance) {
                runScared = false;
            }
            yield return idleWaiting;
        }
    }

    protected virtual IEnumerator IdleMovement() {
        while (true) {

            while (runScared) {
                yield return idleWaiting;
            }

            navigation.speed = slowSpeed;
            // An 8% chance on each half-second step picks a new destination up to 50 units away on
            // each axis, offset one unit forward.
            if (Random.Range(0f, 1f) < 0.08f) {
                navigation.SetDestination(transform.position + transform.forward + new Vector3(Random.value - 0.5f, 0, Random.value - 0.5f) * 100);
                anim.CrossFade(walkClipName, 0.1f);
            }
            if(navigation.remainingDistance < 0.01f) {
                anim.CrossFade(idleClipName, 0.1f);
            } else {
                anim.CrossFade(walkClipName, 0.1f);
            }
            yield return idleWaiting;
        }

    }
}
