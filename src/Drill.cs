/*
 * The ice drill a fisherman carries. Its width (1 small, 2 medium, 3 large, as the light, medium and
 * heavy drills of the shop) is the size of the holes it drills, and with the ice thickness it sets how
 * long drilling lasts. The character animator moves it through its states: Idle on the back, Drilling,
 * Fishing (set down on the ice beside the hole) and End while it is taken back, then Idle again.
 */
using UnityEngine;
using System.Collections;

public class Drill : MonoBehaviour
{
    public enum DrillingState
    {
        Idle,
        Drilling,
        Fishing,
        End
    }

    public DrillingState myState = DrillingState.Idle;
    public Vector3 putDownPosition = new Vector3(0.4f, -0.5f, 0.3f);
    public float putDownDelay = 1f;
    public float takeBackTime = 1.5f;

    private Transform parent;
    private Vector3 startPosition;
    private Quaternion startRotation;
    private GameObject model;

    public Player Player { get; set; }
    public int DrillWidth { get; private set; } = 1;

    /// <summary>
    /// Seconds one hole takes: 1.5 s per step of ice (low ice counts as two) and 2 s per step of width.
    /// </summary>
    public float DrillTime
    {
        get { return 1.5f * (2 + (int)Configure.Instance.CurrentLevel.iceThickness) + 2 * DrillWidth; }
    }

    void Awake()
    {
        parent = transform.parent;
        startPosition = transform.localPosition;
        startRotation = transform.localRotation;
    }

    /// <summary>
    /// Drill items 1-5 are light, medium, heavy, medium and heavy; the model is the item's low-poly prefab.
    /// </summary>
    public void EquipDrill(int index)
    {
        DrillWidth = Mathf.Clamp(index > 3 ? index - 2 : index, 1, 3);
        if (model)
            Destroy(model);
        GameObject prefab = Resources.Load(ItemManager.Instance.GetItemPath(ItemManager.DRILL, index) + "_lowPoly") as GameObject;
        if (prefab)
        {
            model = Instantiate(prefab);
            model.transform.SetParent(transform, false);
        }
    }

    public void StartDrilling(float normalizedTime)
    {
        myState = DrillingState.Drilling;
        StopAllCoroutines();
        StartCoroutine(Spinning(DrillTime * (1f - normalizedTime)));
    }

    /// <summary>
    /// Called when the drilling ends, timeSeconds into the end animation; the drill is set down after putDownDelay.
    /// </summary>
    public void EndDrilling(float timeSeconds)
    {
        myState = DrillingState.Fishing;
        StopAllCoroutines();
        StartCoroutine(PutDown(Mathf.Max(0f, putDownDelay - timeSeconds)));
    }

    public void EndFishing(Player player, float normalizedTime)
    {
        Player = player;
        myState = DrillingState.End;
        StopAllCoroutines();
        StartCoroutine(TakeBack(takeBackTime * (1f - normalizedTime)));
    }

    public void SkipToFishingState()
    {
        myState = DrillingState.Fishing;
        StopAllCoroutines();
        StartCoroutine(PutDown(0f));
    }

    private IEnumerator Spinning(float time)
    {
        while (time > 0f && myState == DrillingState.Drilling)
        {
            time -= Time.deltaTime;
            transform.Rotate(Vector3.up, 720f * Time.deltaTime, Space.Self);
            yield return null;
        }
    }

    private IEnumerator PutDown(float delay)
    {
        if (delay > 0f)
            yield return new WaitForSeconds(delay);
        Transform root = Player ? Player.transform : transform.root;
        transform.SetParent(root, true);
        yield return StartCoroutine(Move(putDownPosition, Quaternion.Euler(90f, 0f, 0f), 0.5f));
    }

    private IEnumerator TakeBack(float time)
    {
        transform.SetParent(parent, true);
        yield return StartCoroutine(Move(startPosition, startRotation, time));
        myState = DrillingState.Idle;
    }

    private IEnumerator Move(Vector3 position, Quaternion rotation, float time)
    {
        Vector3 fromPosition = transform.localPosition;
        Quaternion fromRotation = transform.localRotation;
        for (float t = 0f; t < time; t += Time.deltaTime)
        {
            transform.localPosition = Vector3.Lerp(fromPosition, position, t / time);
            transform.localRotation = Quaternion.Lerp(fromRotation, rotation, t / time);
            yield return null;
        }
        transform.localPosition = position;
        transform.localRotation = rotation;
    }
}
