/*
 * Names for the AI fishermen. Names are handed out at random and not repeated until Reset; the user's own
 * name is never handed out. When a list runs out, names repeat with a number after them.
 */
using System.Collections.Generic;
using UnityEngine;

public class AINames
{
    private static readonly string[] maleNames = {
        "Antti", "Jussi", "Mikko", "Pekka", "Matti", "Heikki", "Juha", "Kari", "Timo", "Jari",
        "Olli", "Ville", "Erkki", "Tapio", "Lauri", "Sven", "Lars", "Ivan", "Oleg", "Pavel",
        "Jan", "Karl", "Erik", "Tom", "Jack", "Bill", "Frank", "Hans", "Pierre", "Marco"
    };
    private static readonly string[] femaleNames = {
        "Aino", "Liisa", "Sanna", "Tiina", "Kaisa", "Anna", "Maria", "Helmi", "Elina", "Riikka",
        "Ingrid", "Astrid", "Olga", "Irina", "Eva", "Kate", "Emma", "Sara", "Linda", "Nina"
    };

    private static AINames instance;
    public static AINames Instance { get { return instance ?? (instance = new AINames()); } }

    private readonly List<string> used = new List<string>();

    public void Reset()
    {
        used.Clear();
        used.Add(UserPlayerConfigure.UserName);
    }

    public string GetMaleName()
    {
        return GetName(maleNames);
    }

    public string GetFemaleName()
    {
        return GetName(femaleNames);
    }

    /// <summary>
    /// Count different names after a Reset, about three quarters of them male.
    /// </summary>
    public string[] GetNames(int count)
    {
        Reset();
        string[] names = new string[Mathf.Max(count, 0)];
        for (int i = 0; i < names.Length; i++)
            names[i] = Random.value < 0.75f ? GetMaleName() : GetFemaleName();
        return names;
    }

    private string GetName(string[] names)
    {
        List<string> free = new List<string>();
        foreach (string name in names)
            if (!used.Contains(name))
                free.Add(name);
        string result = free.Count > 0 ? free[Random.Range(0, free.Count)] : null;
        for (int n = 2; result == null; n++)
        {
            string name = names[Random.Range(0, names.Length)] + " " + n;
            if (!used.Contains(name))
                result = name;
        }
        used.Add(result);
        return result;
    }
}
