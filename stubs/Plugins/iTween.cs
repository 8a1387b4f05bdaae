// Stand-in for the iTween tweening asset: MoveTo/MoveAdd really move a transform over time (linear) and then call "oncomplete".
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

public class iTween : MonoBehaviour
{
    Vector3 from, to, amount;
    bool add, local, started;
    float time, delay, elapsed;
    GameObject completeTarget;
    string complete;
    object completeParams;

    public static Hashtable Hash(params object[] args)
    {
        var h = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i].ToString().ToLowerInvariant()] = args[i + 1];
        return h;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        var t = Launch(target, args);
        object p = args["position"];
        t.to = p is Transform tr ? (t.local ? tr.localPosition : tr.position) : (Vector3)p;
    }

    public static void MoveAdd(GameObject target, Vector3 amount, float time) { MoveAdd(target, Hash("amount", amount, "time", time)); }

    public static void MoveAdd(GameObject target, Hashtable args)
    {
        var t = Launch(target, args);
        t.add = true;
        t.amount = (Vector3)args["amount"];
    }

    static iTween Launch(GameObject target, Hashtable args)
    {
        var t = target.AddComponent<iTween>();
        t.time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
        t.delay = args.ContainsKey("delay") ? Math.Max(0f, Convert.ToSingle(args["delay"])) : 0f;
        t.local = args.ContainsKey("islocal") && (bool)args["islocal"];
        t.complete = args["oncomplete"] as string;
        t.completeTarget = args["oncompletetarget"] as GameObject;
        t.completeParams = args["oncompleteparams"];
        return t;
    }

    public void Update()
    {
        if (!started)
        {
            if (delay > 0f) { delay -= Time.deltaTime; if (delay > 0f) return; }
            started = true;
            foreach (var other in GetComponents<iTween>())
                if (other != this && other.started && other.enabled) { other.enabled = false; Destroy(other); }
            from = local ? transform.localPosition : transform.position;
            if (add) to = from + (local ? amount : transform.rotation * amount);
        }
        elapsed += Time.deltaTime;
        float k = time <= 0f ? 1f : Mathf.Clamp01(elapsed / time);
        Vector3 p = Vector3.Lerp(from, to, k);
        if (local) transform.localPosition = p; else transform.position = p;
        if (k < 1f) return;
        enabled = false;
        Destroy(this);
        var target = (object)completeTarget == null ? gameObject : completeTarget;
        if (target != null && !string.IsNullOrEmpty(complete)) Call(target, complete, completeParams);
    }

    static void Call(GameObject target, string method, object arg)
    {
        const BindingFlags f = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        foreach (var mb in target.GetComponents<MonoBehaviour>())
            for (var ty = mb.GetType(); ty != null && ty != typeof(MonoBehaviour); ty = ty.BaseType)
            {
                MethodInfo m = null;
                foreach (var c in ty.GetMethods(f | BindingFlags.DeclaredOnly))
                    if (c.Name == method && c.GetParameters().Length <= 1) { m = c; break; }
                if (m == null) continue;
                object r = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (r is IEnumerator e) mb.StartCoroutine(e);
                break;
            }
    }
}

public static class iTweenExtensions
{
    public static void MoveTo(this GameObject go, Vector3 position, float time, float delay) { iTween.MoveTo(go, iTween.Hash("position", position, "time", time, "delay", delay)); }
    public static void MoveAdd(this GameObject go, Vector3 amount, float time, float delay) { iTween.MoveAdd(go, iTween.Hash("amount", amount, "time", time, "delay", delay)); }
}
